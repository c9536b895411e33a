/*
 * Lights a torch when a collider tagged Torch enters this trigger: plays this object's sound,
 * vibrates the hand holding the torch, and turns on the torch's child light, particles and audio,
 * recording the lighting for IsTorchLighted.
 */
using UnityEngine;

public class TorchLightning : MonoBehaviour
{
    private HandType grabbingHandType;
    /// <summary>
    /// Once set to true, this is never reset here.
    /// </summary>
    private bool torchLighted = false;
    private AudioSource audio;

    private void Start()
    {
        audio = GetComponent<AudioSource>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if(other.CompareTag("Torch"))
        {
            Light torch = other.GetComponentInChildren<Light>();
            // An unlit torch is one whose light is disabled, so re-entering with a burning torch
            // does nothing.
            if(!torch.enabled)
            {
                audio.Play();

                grabbingHandType = other.GetComponent<GrabbableObject>().GetGrabbingHand();
                StartCoroutine(HapticManager.PlayVibration(grabbingHandType, 0.5f, 0.6f, 0.6f));

                torch.enabled = true;
                other.GetComponentInChildren<ParticleSystem>().Play();
                other.GetComponentInChildren<AudioSource>().Play();
                torchLighted = true;
            }
        }
    }

    public bool IsTorchLighted()
    {
        return torchLighted;
    }
}
