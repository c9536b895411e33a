/*
 * While a collider tagged "pitcher" stays inside this trigger, a coroutine adds one layer to its
 * PitcherBehavior unless the pitcher is full, then waits half a second before allowing another
 * refill. During a refill it starts a looping sound and a vibration on the hand grabbing the
 * pitcher. Leaving the trigger stops both. The canRefill flag limits how often refill coroutines
 * start, and hapticTriggered pairs each vibration start with one stop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class WaterRefiller : MonoBehaviour
{
    bool canRefill = true;
    AudioSource audioSource;
    private bool hapticTriggered;

    // Start is called before the first frame update
    void Start()
    {
        audioSource = GetComponent<AudioSource>();
    }

    /// <summary>
    /// This runs on every physics step while the pitcher overlaps, so canRefill is what sets the
    /// refill rate.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        if (other.CompareTag("pitcher") && canRefill == true)
        {
            StartCoroutine(RefillLayer(other.gameObject));
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("pitcher"))
        {
            audioSource.Stop();
            // This stops the vibration only if a refill started one.
            if (hapticTriggered)
            {
                HapticManager.StopVibration(other.GetComponent<GrabbableObject>().GetGrabbingHand());
                hapticTriggered = false;
            }
        }
    }

    IEnumerator RefillLayer(GameObject pitcher)
    {
        // The flag is cleared before the wait, so OnTriggerStay calls during the 0.5 s do not
        // start overlapping coroutines. This gives at most one layer per half second.
        canRefill = false;

        var pitcherBehavior = pitcher.GetComponent<PitcherBehavior>();
        if (!pitcherBehavior.IsFull())
        {
            pitcherBehavior.RefillLayer();

            if (!hapticTriggered)
            {
                HapticManager.StartVibration(pitcher.GetComponent<GrabbableObject>().GetGrabbingHand(), 0.6f, 0.6f);
                hapticTriggered = true;
            }

            if (!audioSource.isPlaying)
            {
                audioSource.loop = true;
                audioSource.Play();
            }
        }
        else
        {
            if (audioSource.isPlaying == true)
            {
                audioSource.Stop();
            }
        }


        yield return new WaitForSeconds(0.5f);

        canRefill = true;
    }
}
