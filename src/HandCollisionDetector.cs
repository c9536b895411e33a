/*
 * Reports trigger entries by either of two given colliders to an ArmSwingDetector, passing the
 * collider and this detector; other colliders are ignored. Initialize must run first to set both
 * colliders and the detector.
 */
using UnityEngine;

public class HandCollisionDetector : MonoBehaviour
{
    Collider colliderFront;
    Collider colliderBack;
    ArmSwingDetector armSwingManager;
    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other == colliderFront)
        {
            armSwingManager.Inform(colliderFront, this);
        }
        else if (other == colliderBack)
        {
            armSwingManager.Inform(colliderBack, this);
        }
    }
    public void Initialize(Collider collider_front, Collider collider_back, 
        ArmSwingDetector swingDetector)
    {
        colliderFront = collider_front;
        colliderBack = collider_back;
        armSwingManager = swingDetector;
    }
}
