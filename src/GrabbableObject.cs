/*
 * Counts how many hands are near or aiming at this object and whether one holds it, and turns a
 * highlight on or off from that. Normal objects toggle the Outline component. Menu options swap
 * backgroundOption's material between its starting material and selectedMaterial. AddHandNear and
 * RemoveHandNear only flag a change, and Update applies it once per frame.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
[RequireComponent (typeof (Outline))]
public class GrabbableObject : MonoBehaviour
{
    void Awake(){
        audioGrabbing = GetComponent<AudioSource>();
        audioGrabbing.playOnAwake = false;
        outline = GetComponent<Outline>();

        // menuSettings is read here, so it must be set before Awake. The material captured here is
        // the one restored when the highlight turns off.
        if (menuSettings){
            originMaterial = backgroundOption.GetComponent<Renderer>().material;
        }
    }

    [Tooltip("If the object has a non-convex mesh renderer and needs it's mesh collider to be non-convex when grabbing this object, typically useful for the showel")]
    public bool needNotConvexMeshWhenGrabbed = false;

    private int handNear = 0; 
    // number of hands near this object, used to decide whether the outline is shown

    private bool isGrabbed = false;
    private AudioSource audioGrabbing;
    private HandType grabbingHandType;

    private Outline outline;
    private bool needForUpdateOutline;

    [Header("Only for menu options")]
    public bool menuSettings;
    public GameObject backgroundOption;
    private Material originMaterial;
    public Material selectedMaterial;

    void Update(){
        if (needForUpdateOutline)
        {
            UpdateOutline();
            needForUpdateOutline = false;
        }
    }

    public void AddHandNear(){
        handNear ++;
        needForUpdateOutline = true;
    }
    public void RemoveHandNear(){
        handNear --;
        needForUpdateOutline = true;
    }

    public void UpdateOutline(){
        // A count of 0 hides the highlight, 1 shows it unless the object is grabbed, and 2 shows
        // it. Any other count leaves the highlight as it was.
        if (handNear == 0){
            SetOutline(false);
        }
        else if (handNear == 1)
        {
           if (isGrabbed){
                SetOutline(false);
           }
            else {
                SetOutline(true);
            }
        }
        else if (handNear == 2){
            SetOutline(true);
        }
    }

    private void SetOutline(bool active){
        if (!active){
            if (!menuSettings){
                outline.enabled = false;
            }
            else {
                backgroundOption.GetComponent<Renderer>().material = originMaterial;
            }
        }
        else 
        {
            if (!menuSettings){
                outline.enabled = true;
            }
            else {
                backgroundOption.GetComponent<Renderer>().material = selectedMaterial;
            }
        }
    }

    public void PlayGrabSound(){
        audioGrabbing.Play();
    }

    public bool IsGrabbed() {
        return isGrabbed;
    }
    /// <summary>
    /// This setter overload shares the getter's name, and the hand defaults to LeftHand when
    /// omitted.
    /// </summary>
    public void IsGrabbed(bool b, HandType grabbingHand = HandType.LeftHand){
        isGrabbed = b;
        grabbingHandType = grabbingHand;
    }
    public HandType GetGrabbingHand(){
        return grabbingHandType;
    }
}
