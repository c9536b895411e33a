/*
 * Detects a strike by an object tagged Silex: each strike vibrates the hand that holds the other
 * object, and either starts the fire or plays the strike sound. The fire starts only when
 * SilexDetection has marked this object as close to the fire and its own speed, measured in
 * Update, is above speedThreshold.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SilexCollision : MonoBehaviour
{
    public float speedThreshold;
    public SilexDetection fire;
    AudioSource audio;

    private Vector3 newPose;
    private Vector3 oldPose;
    private Vector3 velocity;
    
    private bool iscloseToFire = false;
    

    public void IsCloseToFire(bool b)
    {
        iscloseToFire = b;
    }
    // Start is called before the first frame update
    void Start()
    {
        audio = GetComponentInChildren<AudioSource>();
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Silex"))
        {
            print(velocity.magnitude);
            // start vibration
            HandType grabbingHand = collision.gameObject.GetComponent<GrabbableObject>().GetGrabbingHand();
            StartCoroutine(HapticManager.PlayVibration(grabbingHand, 0.3f, 0.6f, 0.6f));

            if (iscloseToFire && velocity.magnitude > speedThreshold)
            {
                // This stronger vibration runs together with the one started just above, as a
                // second coroutine.
                StartCoroutine(HapticManager.PlayVibration(grabbingHand, 0.7f, 0.6f, 0.6f));
                fire.StartFire();
            }
            else
            {                
                audio.Play();
            }
        }  
    }

    // Update is called once per frame
    void Update()
    {
        newPose = transform.position;
        // Speed comes from the change in position over the frame time: moving 0.05 m in 0.02 s
        // gives 2.5 m/s. oldPose starts at the world origin, so the first frame measures from
        // there.
        velocity = (newPose - oldPose) / Time.deltaTime;
        oldPose = newPose;
    }
}
