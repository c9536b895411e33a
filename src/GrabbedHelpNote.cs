using UnityEngine;

public class GrabbedHelpNote : MonoBehaviour
{
    /*
     *  A class to display a note next to an object when/until you grasp it.
     */
    public enum Condition { AppearWhenGrabbed, DisappearWhenGrabbed}

    public Condition condition;
    public GrabbableObject objectToGrab;
    bool objectGrabbedPreviousFrame;
    GameObject helpNote;
    bool noteDisplayed;
    [Tooltip("Only if AppearWhenGrabbed")]
    public float noteDuration = 5f;
    float timeNote;

    // Start is called before the first frame update
    void Start()
    {
        // The note is the first child, so this object needs at least one child.
        helpNote = transform.GetChild(0).gameObject;
        // Shown until the grab for DisappearWhenGrabbed, hidden until it otherwise.
        helpNote.SetActive(condition == Condition.DisappearWhenGrabbed);
    }

    // Update is called once per frame
    void Update()
    {
        if (condition == Condition.AppearWhenGrabbed){
            if (!noteDisplayed)
            {
                // The note shows only on the frame a grab starts. Holding the object does not show
                // it again.
                if (objectToGrab.IsGrabbed() && !objectGrabbedPreviousFrame)
                {
                    helpNote.SetActive(true);
                    noteDisplayed = true;
                    timeNote = 0.0f;
                }
            }
            else if (helpNote.active)
            {
                // timeNote restarts at the grab and grows every frame, so the note hides on
                // release or after noteDuration seconds.
                if (!objectToGrab.IsGrabbed() || timeNote > noteDuration)
                {
                    helpNote.SetActive(false);
                    noteDisplayed = false;
                }
            }
        }

        if (condition == Condition.DisappearWhenGrabbed)
        {
            if (objectToGrab.IsGrabbed())
            {
                helpNote.SetActive(false);
            }
        }

        timeNote += Time.deltaTime;
        objectGrabbedPreviousFrame = objectToGrab.IsGrabbed();
    }

    public void StopNotes()
    {
        helpNote.SetActive(false);
        // Clearing the flag lets the next grab show the note again.
        noteDisplayed = false;
    }
}
