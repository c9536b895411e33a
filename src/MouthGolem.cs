using UnityEngine;

public class MouthGolem : MonoBehaviour
{
    /// <summary>
    /// The count and mouthFull are static: every mouth shares them, and each mouth's Start sets them
    /// back, as statics outlive a scene load.
    /// </summary>
    static int fruitPlaced = 0;

    public int fruitsNeeded = 3;

    public static bool mouthFull = false;

    AudioSource audioSource;

    public HandController handR;
    public HandController handL;
    private HandController grabbingHand;
    private HandType grabbingHandType;

    // Start is called before the first frame update
    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        fruitPlaced = 0;
        mouthFull = false;
    }

    private void OnTriggerEnter(Collider other)
    {
        // Only fruit or flowers are eaten, and only until the mouth is full.
        if (other.CompareTag("fruit") || other.CompareTag("flower"))
        {
            if (!mouthFull)
            {
                GrabbableObject grabbedObject = other.gameObject.GetComponent<GrabbableObject>();

                // Finds which hand holds the object so it can be released and that hand vibrated;
                // none does when it was thrown in.
                grabbingHand = null;
                if (handR.GetGrabbedObject() == grabbedObject)
                {
                    grabbingHand = handR;
                    grabbingHandType = HandType.RightHand;
                }
                else if (handL.GetGrabbedObject() == grabbedObject)
                {
                    grabbingHand = handL;
                    grabbingHandType = HandType.LeftHand;
                }

                // The object is released and dropped from both hands' candidate lists before it is
                // deactivated, so no hand keeps a reference to it.
                if (grabbingHand != null)
                {
                    grabbingHand.ReleaseObject(false);
                }
                handL.removeFromGrabbableCandidates(grabbedObject);
                handR.removeFromGrabbableCandidates(grabbedObject);
                other.gameObject.SetActive(false);
                audioSource.Play();
                if (grabbingHand != null)
                {
                    StartCoroutine(HapticManager.PlayVibration(grabbingHandType, 0.25f, 0.6f, 0.6f));
                }

                fruitPlaced++;
                // An equality test. With fruitsNeeded 3, the third fruit fills the mouth, and
                // later ones are refused by the mouthFull check.
                if (fruitPlaced == fruitsNeeded)
                {
                    mouthFull = true;
                }
            }
        }
    }

    void Update()
    {
        // Fed is called once, then this component stops updating.
        if (mouthFull)
        {
            transform.parent.GetComponentInChildren<GolemEvents>().Fed();
            enabled = false;
        }
    }

    public static int GetFruitsEaten()
    {
        return fruitPlaced;
    }

    public static bool IsGolemFed()
    {
        return mouthFull;
    }
}
