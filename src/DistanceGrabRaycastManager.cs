/*
 * Casts a forward ray from this object every frame to find a GrabbableObject within rayMaxRange
 * and stretches a volumetric line to the hit point. It can also pull a chosen object toward this
 * transform. ActivateRaycast and DeactivateRaycast switch targeting and the mesh renderer on or
 * off together, and deactivating also ends any pull. Start hides the renderer unless
 * ToggleMenuSettings ran before it, in which case the ray is activated at once.
 */
using UnityEngine;

public class DistanceGrabRaycastManager : MonoBehaviour
{
    public float rayMaxRange = 5f;

    private bool menuSettings;
    private Ray ray;
    private RaycastHit hit;
    private VolumetricLines.VolumetricLineBehavior distanceGrabRay;

    private bool isHittingGrabbable;
    private GrabbableObject grabbable;

    private bool produceRaycast;

    [Header("Magnetic effect when distance grabbing")]
    public float maxSpeed = 5f;
    public float minSpeed = 2f;
    private bool bringObjectToHand;
    private GrabbableObject objectToBring;
    private float distanceToHand;

    void Start()
    {
        distanceGrabRay = GetComponentInChildren<VolumetricLines.VolumetricLineBehavior>();
        if (!menuSettings)
        {
            GetComponent<MeshRenderer>().enabled = false;
            return;
        }
        ActivateRaycast();
    }

    void Update(){
        // The ray is rebuilt every frame from the current pose, and the targeting and pull
        // branches share it.
        ray = new Ray(transform.position, transform.forward);
        
        if (produceRaycast)
        {
            if(Physics.Raycast(ray, out hit, rayMaxRange))
            {
                if(hit.transform.GetComponent<GrabbableObject>() != null)
                {
                    grabbable = hit.transform.gameObject.GetComponent<GrabbableObject>();
                    
                    isHittingGrabbable = true;
                    // Dividing by the lossy z scale turns the world hit distance into this
                    // transform's local units, e.g. a hit at 2 with scale 0.5 gives an EndPos z of
                    // 4.
                    distanceGrabRay.EndPos = new Vector3(0f, 0f, hit.distance/transform.lossyScale.z);
                }
                else 
                {
                    isHittingGrabbable = false;
                    grabbable = null;

                    distanceGrabRay.EndPos = new Vector3(0f, 0f, rayMaxRange/transform.lossyScale.z);
                }
            }
            else 
            {
                isHittingGrabbable = false;
                grabbable = null;
                distanceGrabRay.EndPos = new Vector3(0f, 0f, rayMaxRange/transform.lossyScale.z);
            }
        }

        if (bringObjectToHand)
        {
            if(Physics.Raycast(ray, out hit, rayMaxRange))
            {
                // distanceToHand is updated only when the ray hits the object being pulled.
                // Otherwise the last value is kept, which is 0 before any hit.
                if(hit.transform.GetComponent<GrabbableObject>() == objectToBring)
                {
                    distanceToHand = hit.distance;
                }
            }
            distanceGrabRay.EndPos = new Vector3(0f, 0f, distanceToHand/transform.lossyScale.z);

            // Speed grows linearly from minSpeed at distance 0 to maxSpeed at rayMaxRange. With
            // the defaults and a range of 5, a distance of 2.5 gives 2.5*3/5+2 = 3.5.
            float speed = distanceToHand*(maxSpeed - minSpeed)/rayMaxRange + minSpeed;
            float step = speed*Time.deltaTime;
            // This moves the object by the fraction step of its remaining offset. With speed 3.5
            // and a 0.02 s frame, it closes 7% of the gap, so the object slows as it nears.
            objectToBring.transform.position += (transform.position - objectToBring.transform.position)*step ;
            print("speed = " + speed.ToString());
        }
    }

    public void BringObjectToHand(GrabbableObject obj)
    {
        print("bring object to hand call in raycast manager");
        bringObjectToHand = true;
        objectToBring = obj;
    }

    public void StopBringObjectToHand()
    {
        print("stop bring object to hand in raycast manager");
        bringObjectToHand = false;
        objectToBring = null;
    }

    public void ToggleMenuSettings(){
        menuSettings = true;
    }

    public void DeactivateRaycast(){
        GetComponent<MeshRenderer>().enabled = false;
        produceRaycast = false;

        isHittingGrabbable = false;
        grabbable = null;

        StopBringObjectToHand();
    }

    public void ActivateRaycast() {
        print("activating raycast");
        GetComponent<MeshRenderer>().enabled = true;
        isHittingGrabbable = false;
        produceRaycast = true;
        grabbable = null;
    }

    public bool IsActivated(){
        return produceRaycast;
    }

    public bool IsHittingGrabbable(){
        return isHittingGrabbable;
    }

    public GrabbableObject GetTargetedGrabbable(){
        return grabbable;
    }
    
}
