/*
 * Walks the player through the tutorial puzzles with floating help notes, as a one-way state
 * machine checked every frame. Update tests the current step's condition against other components
 * (the fire and torch managers, the static melted-ice counters on MeltingIce, the eye and fruit
 * counters). When the condition is met, it hides that step's notes and moves on. Golem notes are
 * shown later by DisplayNoteDelayed coroutines. delayedFirstNote holds the first note of each
 * golem step so that the step's first action can cancel it, and StopAllCoroutines clears the rest
 * when the step ends. Awake runs first, so every billboard faces the camera and the golem notes
 * start hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HelpNotes : MonoBehaviour
{
    /// <summary>
    /// The steps in the order Update goes through them; state starts at wait_for_fire_lighting, the
    /// enum's zero value, and never moves back.
    /// </summary>
    private enum State
    {
        wait_for_fire_lighting,
        wait_for_torch_lighting,
        wait_for_ice_melting,
        wait_for_golem_eyes,
        wait_for_golem_feed,
        end
    }
    public Transform camera;

    [Header("Fire pit")]
    public GameObject tooltip_fire;
    /// <summary>
    /// Polled every frame during the first step; IsFireStarted returning true ends that step.
    /// </summary>
    public SilexDetection fire_manager;
    public GrabbedHelpNote tooltip_silex1;
    public GrabbedHelpNote tooltip_silex2;
    public GrabbedHelpNote tooltip_silex3;

    [Header("Torch")]
    public GameObject tooltip_torch;
    /// <summary>
    /// Polled every frame during the torch step; IsTorchLighted returning true ends it.
    /// </summary>
    public TorchLightning torchManager;

    [Header("Ice to melt")]
    public GameObject tooltip_cavern_ice;
    public GameObject tooltip_ice_wall; 

    [Header("Golem")]
    public GameObject tooltip_golem_eyes_1;
    public GameObject tooltip_golem_eyes_2;
    public GameObject tooltip_golem_feed_1;
    public GameObject tooltip_golem_feed_2;

    [Header("Golem gem eyes")]
    public GameObject tooltip_gem_eyes_1;
    public GameObject tooltip_gem_eyes_2; 

    private State state;
    /// <summary>
    /// The delayed first note of the golem step under way (eyes, then feeding). The step's first
    /// action stops it, so it cannot show a note that the action has hidden.
    /// </summary>
    private Coroutine delayedFirstNote;
    /// <summary>
    /// Only the golem notes start hidden; the state machine shows them later. Every note's
    /// billboard is aimed at the player camera, so each must have a VerticalBillboard child; the
    /// hidden ones are searched with their inactive children.
    /// </summary>
    private void Awake()
    {
        tooltip_fire.SetActive(true);
        tooltip_fire.GetComponentInChildren<VerticalBillboard>().lookAtTarget = camera;

        tooltip_silex1.enabled = true;
        tooltip_silex2.enabled = true;
        tooltip_silex3.enabled = true;
        tooltip_silex1.GetComponentInChildren<VerticalBillboard>().lookAtTarget = camera;
        tooltip_silex2.GetComponentInChildren<VerticalBillboard>().lookAtTarget = camera;
        tooltip_silex3.GetComponentInChildren<VerticalBillboard>().lookAtTarget = camera;

        tooltip_torch.SetActive(true);
        tooltip_torch.GetComponentInChildren<VerticalBillboard>().lookAtTarget = camera;

        tooltip_cavern_ice.SetActive(true);
        tooltip_cavern_ice.GetComponentInChildren<VerticalBillboard>().lookAtTarget = camera; 
        tooltip_ice_wall.SetActive(true);
        tooltip_ice_wall.GetComponentInChildren<VerticalBillboard>().lookAtTarget = camera;

        tooltip_golem_eyes_1.SetActive(false);
        tooltip_golem_eyes_2.SetActive(false);
        tooltip_golem_feed_1.SetActive(false); 
        tooltip_golem_feed_2.SetActive(false);
        tooltip_golem_eyes_1.GetComponentInChildren<VerticalBillboard>(true).lookAtTarget = camera;
        tooltip_golem_eyes_2.GetComponentInChildren<VerticalBillboard>(true).lookAtTarget = camera;
        tooltip_golem_feed_1.GetComponentInChildren<VerticalBillboard>(true).lookAtTarget = camera;
        tooltip_golem_feed_2.GetComponentInChildren<VerticalBillboard>(true).lookAtTarget = camera;

        tooltip_gem_eyes_1.SetActive(true);
        tooltip_gem_eyes_2.SetActive(true);
        tooltip_gem_eyes_1.GetComponentInChildren<VerticalBillboard>().lookAtTarget = camera;
        tooltip_gem_eyes_2.GetComponentInChildren<VerticalBillboard>().lookAtTarget = camera;

    }

    // Update is called once per frame
    void Update()
    {
        switch(state)
        {
            case State.wait_for_fire_lighting:
                if (fire_manager.IsFireStarted())
                {
                    // The fire note and all three flint notes go away together; each
                    // GrabbedHelpNote gets StopNotes before its object is deactivated.
                    tooltip_fire.SetActive(false);
                    tooltip_silex1.StopNotes();
                    tooltip_silex2.StopNotes();
                    tooltip_silex3.StopNotes();
                    tooltip_silex1.gameObject.SetActive(false);
                    tooltip_silex2.gameObject.SetActive(false);
                    tooltip_silex3.gameObject.SetActive(false);
                    state = State.wait_for_torch_lighting;
                }
                break;
            case State.wait_for_torch_lighting:
               if(torchManager.IsTorchLighted())
                {
                    tooltip_torch.SetActive(false);
                    state = State.wait_for_ice_melting; 
                }
                break;
            case State.wait_for_ice_melting:
                // Needs at least two melted golem ice blocks: a count of 1 changes nothing, and 2
                // hides the note. Testing the note's active flag makes this run once, so only one
                // 4 s eyes note is started.
                if(MeltingIce.GetMeltedGolemIce() > 1 && tooltip_cavern_ice.active)
                {
                    tooltip_cavern_ice.SetActive(false);
                    delayedFirstNote = StartCoroutine(DisplayNoteDelayed(4, tooltip_golem_eyes_1)); 
                }
                // Gem ice works the same way with its own counter but has no follow-up note, and
                // the two groups may be melted in either order.
                if(MeltingIce.GetMeltedGemIce() > 1 && tooltip_ice_wall.active)
                {
                    tooltip_ice_wall.SetActive(false);
                }
                // The step ends only once both ice notes are hidden, whichever group melted last.
                if(!tooltip_ice_wall.active && !tooltip_cavern_ice.active)
                {
                    state = State.wait_for_golem_eyes; 
                }
                break;
            case State.wait_for_golem_eyes:
                // GetEyesPlaced is read every frame, so this branch repeats for as long as exactly
                // one eye is in place.
                if(EyeSnap.GetEyesPlaced() == 1)
                {
                    if (delayedFirstNote != null)
                    {
                        StopCoroutine(delayedFirstNote);
                    }
                    tooltip_golem_eyes_1.SetActive(false);
                    // Each repeat starts another 3 s wait for the same note, so it shows 3 s after
                    // the first frame with one eye; later waits only activate it again.
                    StartCoroutine(DisplayNoteDelayed(3, tooltip_golem_eyes_2));
                }
                else if (EyeSnap.GetEyesPlaced() == 2)
                {
                    // Drops the second eye notes still waiting to show, started on every frame
                    // with one eye.
                    StopAllCoroutines();
                    tooltip_golem_eyes_2.SetActive(false);
                    tooltip_gem_eyes_1.SetActive(false);
                    tooltip_gem_eyes_2.SetActive(false);
                    // The feeding note comes 15 s after the second eye. It is kept in
                    // delayedFirstNote so that the first fruit eaten can cancel it.
                    delayedFirstNote = StartCoroutine(DisplayNoteDelayed(15, tooltip_golem_feed_1)); 
                    state = State.wait_for_golem_feed; 
                }
                break;  
            case State.wait_for_golem_feed:
                // A fruit eaten while the golem is not yet fed swaps the first feeding note for
                // the second, shown after 3 s; like the one-eye branch, this repeats each frame
                // while true.
                if(!MouthGolem.IsGolemFed() && MouthGolem.GetFruitsEaten() > 0)
                {
                    if (delayedFirstNote != null)
                    {
                        StopCoroutine(delayedFirstNote);
                    }
                    tooltip_golem_feed_1.SetActive(false);
                    StartCoroutine(DisplayNoteDelayed(3, tooltip_golem_feed_2));

                }
                // Tested in the same frame after the branch above; once fed, pending notes are
                // dropped, the last note is hidden and the machine stops in end.
                if(MouthGolem.IsGolemFed())
                {
                    StopAllCoroutines();
                    tooltip_golem_feed_2.SetActive(false);
                    state = State.end; 
                }
                break;
            // end does nothing, so the notes stay as they were left.
            default:
                break;
        }
    }


    /// <summary>
    /// Waits delay seconds of scaled game time and then shows the note; if the coroutine is stopped
    /// during the wait, the note never appears.
    /// </summary>
    IEnumerator DisplayNoteDelayed(float delay, GameObject note)
    {
        yield return new WaitForSeconds(delay);
        note.SetActive(true);
    }
}
