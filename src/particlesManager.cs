using UnityEngine;

/// <summary>
/// Keeps a separate particle object following this object until destroyParticles is called.
/// </summary>
public class particlesManager : MonoBehaviour
{
    public GameObject particles;
    bool particlesEnabled = true;
    public HandController handR;
    public HandController handL;
  

    private HandController grabbingHand;

    // destroys the object representing the particles
    public void destroyParticles()
    {
        // The flag is cleared first so that Update stops moving the destroyed particles.
        particlesEnabled = false;
        Destroy(particles);
    }

    // deactivates the gem stone 
    public void destroyGemStone()
    {
        
        GrabbableObject grab = gameObject.GetComponent<GrabbableObject>();
        // Finds which hand holds this object so that only that hand releases it; none does when it
        // was thrown.
        grabbingHand = null;
        if (handR.GetGrabbedObject() == grab)
        {
            grabbingHand = handR;
        }
        else if (handL.GetGrabbedObject() == grab)
        {
            grabbingHand = handL;
        }
        if (grabbingHand != null)
        {
            grabbingHand.ReleaseObject(false);
        }
       
        // Removed from both hands' candidate lists so neither can target the deactivated stone.
        handL.removeFromGrabbableCandidates(grab);
        handR.removeFromGrabbableCandidates(grab);
        this.gameObject.active = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (particlesEnabled)
        {
            particles.transform.position = this.transform.position;
        }
    }
}
