/*
 * Shows its first child as a help note only while an object tagged Player is inside this trigger;
 * Start hides the note first.
 */
using UnityEngine;

public class PlayerDetector : MonoBehaviour
{
    GameObject helpNote;
    // Start is called before the first frame update
    void Start()
    {
        helpNote = transform.GetChild(0).gameObject;
        helpNote.SetActive(false);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            helpNote.SetActive(true);
        }

    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            helpNote.SetActive(false);
        }
    }

}
