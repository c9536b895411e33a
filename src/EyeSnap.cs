using UnityEngine;

public class EyeSnap : MonoBehaviour
{
    /// <summary>
    /// Static, so every socket shares it and this class never resets it. Two placed eyes wake the
    /// golem.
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
    }

    private void OnTriggerEnter(Collider other)
    {
        // Each socket accepts one eye only.
        if (other.CompareTag("GolemEye") && !eyePlaced)
        {
            grabbingHandType = other.GetComponent<GrabbableObject>().GetGrabbingHand();
            StartCoroutine(HapticManager.PlayVibration(grabbingHandType, 0.25f, 0.6f, 0.6f));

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
