using UnityEngine;

public class EyeSnap : MonoBehaviour
{
    /// <summary>
    /// Static, so every socket shares it; each socket's Start sets it back to 0, as statics outlive
    /// a scene load. Two placed eyes wake the golem.
    /// </summary>
    static int eyesPlaced = 0;
    bool eyePlaced = false;

    AudioSource audioSource;

    HandType grabbingHandType;

    public static int GetEyesPlaced()
    {
        return eyesPlaced;
    }

    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        eyesPlaced = 0;
    }

    private void OnTriggerEnter(Collider other)
    {
        // Each socket accepts one eye only.
        if (other.CompareTag("GolemEye") && !eyePlaced)
        {
            grabbingHandType = other.GetComponent<GrabbableObject>().GetGrabbingHand();
            // Only a hand holding the eye vibrates; a thrown eye has none.
            if (other.GetComponent<GrabbableObject>().IsGrabbed())
            {
                StartCoroutine(HapticManager.PlayVibration(grabbingHandType, 0.25f, 0.6f, 0.6f));
            }

            other.GetComponent<particlesManager>().destroyParticles();
            other.GetComponent<particlesManager>().destroyGemStone();

            audioSource.Play();

            transform.GetComponentInChildren<MeshRenderer>().enabled = true;
            eyesPlaced++;
            eyePlaced = true;
        }
    }

    private void Update()
    {
        // Checked by every socket, and each calls Awakening once before disabling itself.
        if (eyesPlaced == 2)
        {
            transform.parent.GetComponentInChildren<GolemEvents>().Awakening();
            enabled = false;
        }
    }
}
