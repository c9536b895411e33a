using UnityEngine;


/// <summary>
/// Joint between both hands to apply specific actions on arm swinging
/// </summary>
public class ArmSwingDetector : MonoBehaviour
{
    // Handle necessary gameObjects
    public HandCollisionDetector L_Hand;                    // Left hand
    public HandCollisionDetector R_Hand;                    // Right hand
    public Collider colliderFront;                          // Front swing collider
    public Collider colliderBack;                           // Back swing collider
    private Collider[] lastCollisionHands;                  // Each hand last collision with any front/back collider
    public float timeThreshold = 2f;                        // Time threshold between 2 hands collisions
    private float[] timeCollisionsHands;                    // Time recorded between each hand
    private bool[] swingHands;                              // Wether each hand has swinged or not
    private bool armsSwinging;                              // Both arms swinging

    [Header("Debug")]
    public bool fakeSwingArm;
    public bool lookingForArmSwinging = false;

    /// <summary>
    /// Both hands must be assigned before Awake, and detection stays off until
    /// EnableArmSwingDetection is called.
    /// </summary>
    void Awake()
    {
        // Hands neeeds to be initialized
        L_Hand.Initialize(colliderFront, colliderBack, this);
        R_Hand.Initialize(colliderFront, colliderBack, this);

        // Arrays are only 2 cells long (2 hands)
        lastCollisionHands = new Collider[2];
        timeCollisionsHands = new float[2];
        swingHands = new bool[2];

        // Disable arm swing detection
        DisableArmSwingDetection();
    }

    private void Update()
    {
        // Timers keep running between contacts, so a hand that stops moving loses its swing after
        // timeThreshold seconds even without a new contact.
        if (lookingForArmSwinging)
        {
            // Timer goes up as soon as it's time to look for arm swinging
            timeCollisionsHands[0] += Time.deltaTime;
            timeCollisionsHands[1] += Time.deltaTime;

            // If any timer go past threshold without a swing detected, we remove the swing detected for corresponding hand
            if (timeCollisionsHands[0] > timeThreshold)
            {
                swingHands[0] = false;
            }

            if (timeCollisionsHands[1] > timeThreshold)
            {
                swingHands[1] = false;
            }

            // If both hands have swinged correctly, we can confirm
            armsSwinging = swingHands[0] && swingHands[1];

            // This is just for debug
            if (fakeSwingArm)
            {
                armsSwinging = true;
            }
        }
        else
        {
            armsSwinging = false;
        }
    }

    // Methods called to inform the detector of an event between hand and a collider
    public void Inform(Collider collider, HandCollisionDetector hand)
    {
        // Slot 0 holds the right hand and slot 1 the left; any hand other than L_Hand falls into
        // slot 0.
        int i = 0;

        if (hand == L_Hand)
        {
            i = 1;
        }

        // Only a change of collider (front to back or back to front) counts as a swing, so
        // touching the same collider again only resets the timer. With timeThreshold 2, going
        // front to back in 0.8 s marks a swing; taking 2.5 s clears it.
        if (collider != lastCollisionHands[i])
        {
            // If the time between the 2 hands is respecting the time threshold
            if(timeCollisionsHands[i] < timeThreshold)
            {
                // It means arms are swinging on the hand corresponding to i
                swingHands[i] = true;
            }
            else
            {
                // If not, no swing for this hand
                swingHands[i] = false;
            }
        }
        // Memorize the last collider touched by the hand
        lastCollisionHands[i] = collider;
        // Time counter reset
        timeCollisionsHands[i] = 0;
    }

    // Getter for arm swinging state
    public bool IsArmSwinging()
    {
        return armsSwinging;
    }

    #region Arm swing detection methods

    // Called to enable arm swing detection
    public void EnableArmSwingDetection()
    {
        colliderFront.gameObject.SetActive(true);
        colliderBack.gameObject.SetActive(true);
        L_Hand.enabled = true;
        R_Hand.enabled = true;
        // Cleared so a stale true is not reported before the next Update recomputes it.
        armsSwinging = false;
        lookingForArmSwinging = true;
    }

    // Called to disable arm swing detection
    public void DisableArmSwingDetection()
    {
        print("in DisableArmSwingDetection ");
        colliderFront.gameObject.SetActive(false);
        colliderBack.gameObject.SetActive(false);
        L_Hand.enabled = false;
        R_Hand.enabled = false;
        lookingForArmSwinging = false;

        Reinitialize();
    }

    /// <summary>
    /// After this, the last colliders are null and the timers are 0, so each hand's first contact
    /// counts as a swing at once.
    /// </summary>
    private void Reinitialize()
    {
        armsSwinging = false;
        lastCollisionHands = new Collider[2];
        timeCollisionsHands = new float[2];
        swingHands = new bool[2];
    }

    #endregion

}
