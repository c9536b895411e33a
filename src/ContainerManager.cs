using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This script is used to fill containers such as the bucket and the shovel based on their angles. It enables different firt person actions of pouring and scopping.
/// </summary>
public class ContainerManager : MonoBehaviour
{
    // Set to true if used for shovel
    public float angularThreshold = 1f;
    public bool isShovel;

    // Helpers to process the handling of filling up
    private float anglePreviousFrame = 180;
    /// <summary>
    /// Starts at 180 (upright, not critical), so the first frame only triggers an action if the
    /// container is already tilted.
    /// </summary>
    private float angle = 180;
    
    // Used to handle fill up and fill out
    private List<Collider> objectsInside;

    /// <summary>
    /// Start is called before the first frame update
    /// </summary>
    private void Start()
    {
        // Bucket is a physical game object hence treated differently than a triggerable game object
        // Physical game objects
        objectsInside = new List<Collider>();
    }

    /// <summary>
    /// Update is called once per frame
    /// </summary>
    void Update()
    {
        // Calculate angle between the transform and the vertical upward direction (world space) and store it
        angle = Vector3.Angle(transform.up, -Vector3.up);
        // Change the way we calculate the angle in case we use the shovel
        if(isShovel)
        {
            // The shovel measures its forward axis against world down instead of its up axis, and
            // uses a wider limit in IsAngleCritic.
            this.angle = Vector3.Angle(transform.forward, -Vector3.up);
        }

        // As soon as the angle respects the given angle threshold, it will detect whether the order is to fill up, out or none of these 2
        if(IsAngleCritic(angle) != IsAngleCritic(anglePreviousFrame))
        {
            // Actions fire only on the frame the angle crosses the limit. Tilting past it releases
            // the contents, and coming back grabs whatever is inside.
            if (IsAngleCritic(angle))
            {
                IsGettingReleased();
            }
            else
            {
                IsGettingGrabbed();
            }
        }
        // In case we use the shovel, a threshold has to be defined between angle at previous frame and the current one to trigger the action correctly
        else if(isShovel && !IsAngleCritic(angle) && (anglePreviousFrame - angle > angularThreshold))
        {
            // While not tilted, a drop of more than angularThreshold degrees in one frame grabs
            // again. For example, 150 to 148.5 with a threshold of 1 does it, so objects swept up
            // mid-motion get attached.
            IsGettingGrabbed();
        }

        anglePreviousFrame = angle;
    }

    /// <summary>
    /// Check angle input for fill up or out action to be triggered
    /// </summary>
    /// <param name="angle"> The angle to be tested </param>
    /// <returns> A bool value representing the state of the angle </returns>
    private bool IsAngleCritic(float angle)
    {
        if(isShovel)
        {
            // The angle is 180 when upright and 0 when upside down, so the shovel counts as tilted
            // below 120 degrees and the bucket below 90.
            return angle < 120;
        }
        return angle < 90;         
    }

    /// <summary>
    /// Only colliders with a GrabbableObject are tracked, and the Contains check keeps the list
    /// free of duplicates.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        // Add all new triggerable game object inside this one's scope
        if (other.GetComponent<GrabbableObject>() != null && !objectsInside.Contains(other))
            objectsInside.Add(other);
    }

    /// <summary>
    /// OnTriggerStay adds the same colliders again, so an object still overlapping after an exit
    /// event is tracked once more. The list is never cleared on release.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        // Remove triggerable game object from container
        if (objectsInside.Contains(other))
            objectsInside.Remove(other);
    }

    // This also needs to add the same elements if we were to not stop while going out of the bucket (smooth movement has to take in account triggers at each time)
    private void OnTriggerStay(Collider other)
    {
        // Add all new triggerable game objects inside this one's scope
        if (other.GetComponent<GrabbableObject>() != null && !objectsInside.Contains(other))
            objectsInside.Add(other);
    }

    /// <summary>
    /// Trigger all the effects to make the io free to move and dissociate it from the container
    /// </summary>
    public void IsGettingReleased()
    {
        // For all tgame object in the bucket apply the fill out process
        foreach(Collider io in objectsInside)
        {
            // Free any object inside of it
            io.gameObject.GetComponent<Rigidbody>().useGravity = true;
            // Every tracked object needs a Rigidbody on the same GameObject, or this line throws.
            io.gameObject.GetComponent<Rigidbody>().isKinematic = false;
            // Clean up the parent hierarchy
            io.gameObject.transform.parent = null;
        }

        // Children already parented to the shovel are released too, even if their trigger contact
        // has ended. GetComponentsInChildren includes the shovel itself, hence the check below.
        if(isShovel)
        {
            // Also release the elements already scopped
            GrabbableObject[] grabbaleObjects = GetComponentsInChildren<GrabbableObject>();
            // Go through each element stored in the shovel
            foreach (GrabbableObject go in grabbaleObjects)
            {
                // Avoid auto-releasing the shovel itself if tagged as grabbable (Shouldn't happen though)
                if (go.gameObject != this.gameObject)
                {
                    go.gameObject.GetComponent<Rigidbody>().useGravity = true;
                    go.gameObject.GetComponent<Rigidbody>().isKinematic = false;
                    go.gameObject.transform.parent = null;
                }
            }
        }   
    }

    /// <summary>
    /// Trigger all the effects to make the io stay associate to the container and treat it like a child
    /// </summary>
    public void IsGettingGrabbed()
    {
        // For all tgame object in the bucket apply the fill up process
        foreach (Collider io in objectsInside)
        {
            // Anchor the object inside it to avoid spilling (deactivate physics)
            // Create hierarchy
            io.gameObject.GetComponent<Rigidbody>().useGravity = false;
            // Kinematic with no gravity and parented to the container, so the object follows it
            // without physics.
            io.gameObject.GetComponent<Rigidbody>().isKinematic = true;
            io.gameObject.transform.parent = transform;
        }
    }
}
