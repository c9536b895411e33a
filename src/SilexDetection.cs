/*
 * Marks a fire spot: its trigger tells entering and leaving Silex objects whether they are close
 * to the fire, and StartFire runs the lighting sequence. The sequence plays the start sound and
 * particles, then after 1.5 s turns on the light and the fire sound and reports the fire as
 * started.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SilexDetection : MonoBehaviour
{
    Light light;
    ParticleSystem particles;
    AudioSource audioFire;
    AudioSource audioFireStart;

    bool fireStarted = false;
    bool fireStarting = false;
    // Start is called before the first frame update
    void Start()
    {
        // The light and particle system are the first ones found under the parent; the fire sound
        // must sit on the particle system's object and the start sound on this object.
        light = transform.parent.GetComponentInChildren<Light>();
        particles = transform.parent.GetComponentInChildren<ParticleSystem>();
        audioFire = particles.gameObject.GetComponent<AudioSource>();
        audioFireStart = GetComponent<AudioSource>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Silex"))
        {
            // The SilexCollision may be on the entering collider's object or one of its children.
            other.GetComponentInChildren<SilexCollision>().IsCloseToFire(true);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Silex"))
        {
            other.GetComponentInChildren<SilexCollision>().IsCloseToFire(false);
        }
    }

    public void StartFire()
    {
        // The sequence runs once: strikes while the fire is starting or lit start nothing.
        if (fireStarting)
        {
            return;
        }
        fireStarting = true;
        StartCoroutine(FireStarting());
    }

    private IEnumerator FireStarting()
    {
        audioFireStart.Play();
        particles.Play();
        // fireStarted is set only after this delay, so IsFireStarted stays false for the first 1.5
        // s even though the sequence is already running.
        yield return new WaitForSeconds(1.5f);
        light.enabled = true;
        audioFire.Play();
        fireStarted = true;
    }

    public bool IsFireStarted()
    {
        return fireStarted;
    }
    
}
