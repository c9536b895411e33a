using System.Collections.Generic;
using UnityEngine;

#region Handle Enum
public enum HandType
{
    LeftHand,
    RightHand
}
#endregion

/*
- Grasping an object by collision (closest object grasped)
- Detection of a grasping pose
- Grasping by casting a ray 
- Throwing an object when released
*/
[RequireComponent(typeof(AudioSource))]
public class HandController : MonoBehaviour
{

    [Header("Hand Properties")]
    public HandType handType;
    public HandController otherHandController;
    public TeleportationCustom teleportationManager;
    private GrabbableObject grabbedObject;

    private MenuController menuController;


    [Header("Classic Grasp")]
    
    private List<GrabbableObject> grabbableCandidates;    
    private GrabbableObject bestGrabbable;
    private GrabbableObject previousBestGrabbable;
    public float speedMinForWoushSound = 1;



    [Header("Distance Grab")]
    private DistanceGrabRaycastManager distanceGrabRaycast;
    public bool distanceGrabEnabled;
    private GrabbableObject grabbable_FromDistance;
    private GrabbableObject previousGrabbable_FromDistance;
    


    [Header("Throwing")]
    public AudioSource audioThrowing;


    [Header("Debug tools, to test without VR headset")]
    public bool grabbingDebug;
    public bool fakeGrab;
    public bool fakeDistanceGrab;



    


    void Awake(){
        grabbableCandidates = new List<GrabbableObject>();
        
        if (distanceGrabEnabled){
            distanceGrabRaycast = GetComponentInChildren<DistanceGrabRaycastManager>();
            distanceGrabRaycast.DeactivateRaycast();
        } 
    }

    void Start()
    {
        if (GetComponent<MenuController>() != null) {
            menuController = GetComponent<MenuController>();
        }
    }

    // PART WHERE WE HANDLE THE COLLISION WITH GRABBABLE OBJECTS

    private void OnTriggerEnter(Collider other)
    {
        GrabbableObject grabbable = other.GetComponent<GrabbableObject>();
        if (grabbable != null && !grabbableCandidates.Contains(grabbable))
        {
            grabbableCandidates.Add(grabbable);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        GrabbableObject grabbable = other.GetComponent<GrabbableObject>();

        if (grabbableCandidates.Contains(grabbable)){
            grabbableCandidates.Remove(grabbable);
        }
    }


    private void OnTriggerStay(Collider other)
    {
        GrabbableObject grabbable = other.GetComponent<GrabbableObject>();
        if (grabbable != null && !grabbableCandidates.Contains(grabbable))
        {
            grabbableCandidates.Add(grabbable);
        }
    }

    public void removeFromGrabbableCandidates(GrabbableObject obj)
    {
        if (grabbableCandidates.Contains(obj)){
            grabbableCandidates.Remove(obj);
            print("removing object from grabbables candidates : " + obj.name);
            print(" so this should be false : " + grabbableCandidates.Contains(obj).ToString());
            print("grabbableCandidates.Count " + grabbableCandidates.Count.ToString());
        }
    }


    Vector3 newPose;
    Vector3 oldPose;
    Vector3 velocity;

 
    // PART HANDLING TWO DIFFERENTS GRASPING 
    // METHOD : CLASSIC GRASP AND DISTANCE GRAB
    void Update(){    

        newPose = transform.position;
        // Hand velocity from the last frame's position change, used as the throw velocity on
        // release; the first frame measures from the origin.
        velocity = (newPose - oldPose)/Time.deltaTime;
        oldPose = newPose;


        if (grabbedObject == null) {
            
            bestGrabbable = FindBestGrabbable();
            
            // Add/Remove only fire when the target changes, keeping GrabbableObject's hand count
            // balanced.
            if (previousBestGrabbable != bestGrabbable){
                if (previousBestGrabbable != null){
                    previousBestGrabbable.RemoveHandNear();
                }
                if (bestGrabbable !=null){
                    bestGrabbable.AddHandNear();
                }
            }

            
            // PART OF THE CODE FOR DISTANCE GRABBING TECHNIQUE
            if (distanceGrabEnabled){
                // Reads the ray target from the manager's own Update, which may be one frame old
                // depending on script order.
                grabbable_FromDistance = distanceGrabRaycast.GetTargetedGrabbable();

                if (previousGrabbable_FromDistance != grabbable_FromDistance){
                    if (previousGrabbable_FromDistance != null){
                        previousGrabbable_FromDistance.RemoveHandNear();
                    }
                    if (grabbable_FromDistance !=null){
                        grabbable_FromDistance.AddHandNear();
                    }
                }
            }
        }
        

        // STATE MACHINE MODELING THE DIFFERENT POSE COMBINATION THAT AN AVATAR OR A HAND CAN HAVE 
        handle_controller_behavior();

        // Runs every frame, not only on pose changes. Without distance grab the hand has no ray
        // manager, so the ray checks below and in release and the grabbing queries are skipped.
        if (IsDistanceGrabbing() && grabbableCandidates.Count != 0) 
        // if grab with distance is activated and the hand is partially open, 
        // but later on, the hand will wants to get in grabbing pose near an object 
        // then we deactivate raycast for a better user experience 
        {
            distanceGrabRaycast.DeactivateRaycast();
        }

        // Stored after the state machine so the next frame compares against this frame's targets.
        previousBestGrabbable = bestGrabbable;
        previousGrabbable_FromDistance = grabbable_FromDistance;
    }
    
    protected void handle_controller_behavior()
    {
        DetermineHandPose();

        // Grab logic only runs on the frame a pose changes; teleportation suppresses it while
        // still recording the pose so it does not fire afterwards.
        if(!HandPosedChanged() || teleportationManager.IsTeleportationTriggered()) {
            StoreHandPose();
            return;
        }

        // if in grabbing pose
        if (hand_closed)
        {
            // classic grab 
            if (!is_hand_closed_previous_frame 
                && bestGrabbable != null 
                && !bestGrabbable.menuSettings // to prevent people to grab menu options
            )
            {
                // An object can only have one holder, so the other hand releases it first.
                if (otherHandController.grabbedObject == bestGrabbable)
                {
                    otherHandController.ReleaseObject();
                }
                GrabObject(bestGrabbable);
            }
            // distance grab 
            else if (!is_hand_closed_previous_frame 
                && grabbable_FromDistance != null 
                && !grabbable_FromDistance.menuSettings // to prevent people to grab menu options
                && distanceGrabRaycast.IsActivated()
            )
            {
                if (otherHandController.grabbedObject == grabbable_FromDistance)
                {
                    otherHandController.ReleaseObject();
                }
                GrabObject(grabbable_FromDistance);
                // After the grab the manager moves the object toward the hand each frame until the
                // ray is turned off.
                distanceGrabRaycast.BringObjectToHand(grabbable_FromDistance);
            }
            // interaction with menu options - special features
            else if (!is_hand_closed_previous_frame 
                && grabbable_FromDistance != null 
                && menuController != null 
                && grabbable_FromDistance.menuSettings 
                && distanceGrabRaycast.IsActivated()
            )
            {
                print("is selecting a menu option");
                menuController.TriggerSelectOption(grabbable_FromDistance);
            }

        }
        else if (grabbedObject != null)
        {
            ReleaseObject();
        }

        
        // for distance grabbing technique 

        if (distanceGrabEnabled  &&  hand_partially_closed && !is_hand_trigger_pressed_previous_frame && grabbableCandidates.Count == 0 && !distanceGrabRaycast.IsActivated()) 
        {
            distanceGrabRaycast.ActivateRaycast();
        }

        if (IsDistanceGrabbing()) 
        {
            if (hand_closed && grabbedObject == null)
            {
                distanceGrabRaycast.DeactivateRaycast();
            }
            else if (!hand_partially_closed)
            {
                // With the grip released and a held object, the ray stays on so the pull
                // continues.
                if (!hand_closed || grabbedObject == null) 
                {
                    distanceGrabRaycast.DeactivateRaycast();
                }
            }
        }

        StoreHandPose();
    }

    GrabbableObject FindBestGrabbable() 
    //Attributes the "best" grabbable object to this grabbable object,which is the closest one
    {
        // No candidates means no target, which drives the outline removal in Update.
        if (grabbableCandidates.Count == 0) return null;

        float best_distance = Vector3.Distance(transform.position, grabbableCandidates[0].transform.position);
        GrabbableObject best_grabbable = grabbableCandidates[0];

        foreach (GrabbableObject candidate in grabbableCandidates) {
            float new_distance = Vector3.Distance(transform.position, candidate.transform.position);

            if (new_distance < best_distance) {
                best_distance = new_distance;
                best_grabbable = candidate;
            }
        }

        return best_grabbable;
    }

    public void ReleaseObject(bool canThrow = true)
    {
        print("releasing");
        // The parent is cleared before physics is restored so the body moves freely.
        grabbedObject.transform.parent = null;

        grabbedObject.IsGrabbed(false, HandType.LeftHand);
        grabbedObject.UpdateOutline();

        Rigidbody body = grabbedObject.GetComponent<Rigidbody>();
        body.useGravity = true;
        body.isKinematic = false;

        // Containers keep their trigger collider flag on release.
        if (grabbedObject.GetComponent<ContainerManager>() == null){
            grabbedObject.GetComponent<Collider>().isTrigger = false;
        }

        MeshCollider col = grabbedObject.GetComponent<MeshCollider>();
        if (grabbedObject.needNotConvexMeshWhenGrabbed && col != null){
            // Returns the mesh collider to convex, undoing the switch made in GrabObject.
            col.convex = true;
        }

        if (canThrow)
        { 
            if (handType == HandType.LeftHand) {
                body.velocity = velocity;

            } else {
                body.velocity = velocity;
            }

            if (velocity.magnitude > speedMinForWoushSound){
                audioThrowing.Play();
            }
        }

        // Releasing always ends any distance pull.
        if (distanceGrabEnabled)
        {
            distanceGrabRaycast.DeactivateRaycast();
        }

        if (grabbedObject.GetComponent<ContainerManager>() != null)
        {
            grabbedObject.GetComponent<ContainerManager>().IsGettingReleased();
        }

        grabbedObject = null;
        // Resets the debug grab so the next debug frame does not regrab.
        fakeGrab = false;

    }


    void GrabObject(GrabbableObject grabbable) {

        print("grabbing");

        grabbedObject = grabbable;

        grabbable.PlayGrabSound();
        // Vibration runs as a coroutine on this hand, so disabling this object stops it before it
        // reaches the stop call.
        StartCoroutine(HapticManager.PlayVibration(handType, 0.25f, 0.6f, 0.6f));
        
        grabbable.IsGrabbed(true, handType);
        grabbable.UpdateOutline();


        if (grabbingDebug){
            grabbedObject.transform.parent = this.gameObject.transform;
        }
        else {
            // the fake parent of the hand was introduced, it helps bypassing the problem of not working grabbing system 
            // when the hand which is grabbing is teleportated in front of or hit by another object 
            grabbedObject.transform.parent = this.gameObject.transform.parent;
        }

        Rigidbody body = grabbedObject.GetComponent<Rigidbody>();
   
        body.useGravity = false;
        // Kinematic without gravity so the object follows its parent instead of falling.
        body.isKinematic = true;

        MeshCollider col = grabbedObject.GetComponent<MeshCollider>();
        if (grabbedObject.needNotConvexMeshWhenGrabbed && col != null){
            // we need the mesh has non-convex when grabbing this object.
            // Indeed, non-convex mesh in V2 are not supported, 
            // hence the object will be pass from non-convex to convex when V2 style of interaction are runned, 
            // which disturb the interaction feedback, so we need to take out this as long as hands grabs this object
            
            // usefull if the mesh renderer of the object is MeshRenderer (it means the mesh is non-convex).
            // it helps for example when transform the showel in kinematic based, and parenting it to the hand.
            // indeed, if we switch to non-convex after that, unity refuses it, 
            // switching from non-convex to convex in this case won't work, 
            // whereas it's correct to do convex -> non convex -> convex

            col.convex = false;
        }

        if (grabbedObject.GetComponent<ContainerManager>() != null)
        {
            grabbedObject.GetComponent<ContainerManager>().IsGettingGrabbed();
        }
    }


    
    private void DetermineHandPose()
    {
        hand_closed = inGrabbingPose();
        hand_partially_closed =  isHandPartiallyClosed();
        is_hand_trigger_pressed = isHandTriggerPressed();
    }

    private bool HandPosedChanged()
    {
        // A pose counts as changed when any of the three flags differs from the last stored frame.
        return (          hand_closed != is_hand_closed_previous_frame 
                       || hand_partially_closed != is_hand_partially_closed_previous_frame
                       || is_hand_trigger_pressed != is_hand_trigger_pressed_previous_frame
        );
    }

    private void StoreHandPose()
    {
        is_hand_trigger_pressed_previous_frame = is_hand_trigger_pressed;
        is_hand_closed_previous_frame = hand_closed;
        is_hand_partially_closed_previous_frame = hand_partially_closed;
    }


    bool is_hand_closed_previous_frame;
    bool is_hand_partially_closed_previous_frame;
    bool is_hand_trigger_pressed_previous_frame;
    
    bool hand_closed;
    bool hand_partially_closed;
    bool is_hand_trigger_pressed;
    

    bool isHandPartiallyClosed(){
        if (grabbingDebug) {
            // In debug mode, inspector flags stand in for controller input.
            return fakeDistanceGrab;
        }
        if (handType == HandType.LeftHand) {
            // Grip held with index released; a full grab pose needs both above half travel.
            return (OVRInput.Get(OVRInput.Axis1D.PrimaryHandTrigger) 
            > 0.5f) 
            &&  (OVRInput.Get(OVRInput.Axis1D.PrimaryIndexTrigger)
            < 0.5f);
        }
        return (OVRInput.Get(OVRInput.Axis1D.SecondaryHandTrigger) 
            > 0.5f) 
            &&  (OVRInput.Get(OVRInput.Axis1D.SecondaryIndexTrigger)
            < 0.5f);
    }

    bool isHandTriggerPressed(){
        if (handType == HandType.LeftHand) {
            return (OVRInput.Get(OVRInput.Axis1D.PrimaryHandTrigger) 
            > 0.5f);
        }
        return (OVRInput.Get(OVRInput.Axis1D.SecondaryHandTrigger)
            > 0.5f);
    }

    bool inGrabbingPose()
    {
        if (grabbingDebug) {
            return fakeGrab;
        }
        if (handType == HandType.LeftHand) {
            return (OVRInput.Get(OVRInput.Axis1D.PrimaryHandTrigger) 
            > 0.5f) 
            &&  (OVRInput.Get(OVRInput.Axis1D.PrimaryIndexTrigger)
            > 0.5f);
        }
        return (OVRInput.Get(OVRInput.Axis1D.SecondaryHandTrigger) 
            > 0.5f) 
            &&  (OVRInput.Get(OVRInput.Axis1D.SecondaryIndexTrigger) 
            > 0.5f);

    }


    public GrabbableObject GetGrabbedObject() {
        return grabbedObject;
    }

    private bool IsDistanceGrabbing(){
        return distanceGrabEnabled && distanceGrabRaycast.IsActivated();
    }

    public bool IsGrabbing() {
        // An active ray counts as grabbing even when nothing is held.
        return IsDistanceGrabbing() || grabbedObject != null;
    }
}
