/*
 * Breaks a bucket's top soil when a shovel hits it hard enough. Awake freezes the loose soil
 * pieces. A shovel hit with an impulse above forceThreshold plays the loud sound, vibrates the
 * holding hand and hides and disables the top layer. It then unfreezes the pieces so they fall and
 * deactivates this object 0.3 s later. A weaker hit only plays the quieter sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoilBreakingManager : MonoBehaviour
{
    Collider topSoilCollider;

    [Header("Break soil requirement")]
    [Tooltip("Amount of force required")]
    public float forceThreshold = 10f;

    [Header("Audio feedback when soil breaks")]
    public AudioSource audioSource;
    public float volumeOnHit = 0.5f;
    public float volumeOnBreak = 1f;

    [Header("Soil template of this bucket")]
    [Tooltip("Used for soil management")]
    public GameObject soilParent;

    Rigidbody[] soilRigidbodies;  //bottom layer of the soil model with parts to make fall - rigidbodies need to be not kinematic and gravity ON

    private void Awake()
    {
        topSoilCollider = GetComponent<MeshCollider>();
        soilRigidbodies = soilParent.GetComponentsInChildren<Rigidbody>();

        foreach (Rigidbody r in soilRigidbodies)
        {
            r.isKinematic = true;
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        //only a shovel hit strong enough breaks the top soil
        if (collision.collider.tag == "shovel")
        {
            // Compares impulse, not force: with the default of 10, a hit of magnitude 12 breaks
            // the soil and one of 8 only makes a sound.
            if (collision.impulse.magnitude > forceThreshold)
            {
                audioSource.volume = volumeOnBreak;
                audioSource.Play();

                // The shovel must carry a GrabbableObject; the hand it reports gets the vibration.
                HandType hand = collision.gameObject.GetComponent<GrabbableObject>().GetGrabbingHand();
                StartCoroutine(HapticManager.PlayVibration(hand, 0.25f, 0.6f, 0.6f));

                transform.GetComponent<MeshRenderer>().enabled = false;
                transform.GetComponent<MeshCollider>().enabled = false;

                // Fetched again because soilParent may have been swapped for a fresh copy since
                // Awake.
                soilRigidbodies = soilParent.GetComponentsInChildren<Rigidbody>();

                foreach (Rigidbody r in soilRigidbodies)
                {
                    r.isKinematic = false;
                }

                StartCoroutine(WaitAndDisable(0.3f));
            }
            else
            {
                audioSource.volume = volumeOnHit;
                audioSource.Play();
            }
        }
    }

    IEnumerator WaitAndDisable(float waitingtime)
    {
        yield return new WaitForSeconds(waitingtime);
        gameObject.SetActive(false);
        yield return null;
    }
}
