/*
 * Lets a VR hand pick a menu option by pointing at it and pulling its index trigger, then fades
 * screen and music and loads a scene. Each frame, Update takes the grabbable targeted by the
 * hand's raycast, keeps it only if it has menuSettings, and tells options when the hand arrives or
 * leaves. A fresh trigger press or forceSelect calls TriggerSelectOption, which locks both hands.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;

public class MenuController : MonoBehaviour
{
    [Tooltip("True only for the main menu scene")]
    public bool menuInteractionsOnly = true;
    public HandType handType;
    public MenuController otherHandController;
    public AudioSource audioSelect;
    public AudioSource audioOverButton;
    private DistanceGrabRaycastManager pointingRaycast;
    private GrabbableObject button;
    private GrabbableObject previousButton;
    private bool is_hand_trigger_pressed_previous_frame;
    private bool is_hand_trigger_pressed;
    private bool canSelect = true; 

    public bool forceSelect = false;
    public FadeScreenManager fadeScreenManager;
    public FadeMusic fadeMusicManager;

    // Start is called before the first frame update
    void Start()
    {
        pointingRaycast = GetComponentInChildren<DistanceGrabRaycastManager>();
        if (menuInteractionsOnly)
        {
            pointingRaycast.ToggleMenuSettings();
        }
    }


    // Update is called once per frame
    void Update()
    {
        if (this.canSelect)
        {
            GrabbableObject opt = pointingRaycast.GetTargetedGrabbable();

            if (opt != null && opt.menuSettings)
            {
                button = opt;
            }
            else
            {
                button = null;
            }

            // Only a change of target plays the hover sound; the old option is told the hand left
            // before the new one is told it is near.
            if (previousButton != button)
            {
                if (previousButton != null)
                {
                    previousButton.RemoveHandNear();
                }

                if (button != null)
                {
                    audioOverButton.Play();
                    button.AddHandNear();
                }
            }

            if (button != null)
            {
                if (this.handType is HandType.LeftHand)
                {
                    // The left hand reads the primary trigger and the right the secondary; past
                    // half travel counts as pressed.
                    is_hand_trigger_pressed = (OVRInput.Get(OVRInput.Axis1D.PrimaryIndexTrigger) > 0.5f);
                }
                else
                {
                    is_hand_trigger_pressed = (OVRInput.Get(OVRInput.Axis1D.SecondaryIndexTrigger) > 0.5f);
                }

                
                // && binds tighter than ||, so forceSelect alone selects. Otherwise only the frame
                // where the trigger goes from released to pressed counts, so holding it for ten
                // frames selects once.
                if (forceSelect || is_hand_trigger_pressed && !is_hand_trigger_pressed_previous_frame)
                {
                    forceSelect = false; 
                    TriggerSelectOption(button);
                }
            }
            previousButton = button;
            is_hand_trigger_pressed_previous_frame = is_hand_trigger_pressed;

        }
    }

    public IEnumerator LoadScene(float waitingTime, string sceneName)
    {
        yield return new WaitForSeconds(waitingTime);
        SceneManager.LoadScene(sceneName);
    }

    public void TriggerSelectOption(GrabbableObject button)
    {
        // A closing hand calls this from HandController too, so the lock is checked here.
        if (!this.canSelect)
        {
            return;
        }
        audioSelect.Play();
        this.canSelect = false;
        // Locking the other hand too stops both hands from starting a load; nothing in this class
        // sets canSelect back to true.
        this.otherHandController.canSelect = false;

        // The option is picked by its GameObject name: any name containing "Tutorial" loads
        // TutorialEnvironment, and anything else loads MainEnvironment, after waiting the screen
        // fade's duration.
        if (button.name.Contains("Tutorial"))
        {
            fadeScreenManager.FadeOut();
            fadeMusicManager.FadeOut();
            StartCoroutine(LoadScene(fadeScreenManager.fadeScreenDuration, "TutorialEnvironment"));
        }
        else
        {
            fadeScreenManager.FadeOut();
            fadeMusicManager.FadeOut();
            StartCoroutine(LoadScene(fadeScreenManager.fadeScreenDuration, "MainEnvironment"));

        }
    }
}
