/*
 * Drives a bucket and a shovel, each built as a grabbable trigger container, through tilting and
 * grabbing, and drives a planted soil block through two shovel hits. Contact is simulated by
 * sending OnTriggerEnter and OnCollisionEnter messages straight to components, and time moves only
 * through Host.Step and Run. Results are read from rigidbody flags, parenting, sound, vibration
 * and renderers.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class GardenTests : Game
{
    readonly Rig rig;

    public GardenTests()
    {
        rig = new Rig();
    }

    /// <summary>
    /// Places the container at (0.05, 1, 0) with a trigger collider; a shovel is also turned -90°
    /// about x, so its resting pose differs from a bucket's.
    /// </summary>
    ContainerManager Container(string name, bool shovel)
    {
        GrabbableObject grabbable = rig.Grabbable(name, new Vector3(0.05f, 1f, 0f));
        grabbable.GetComponent<Collider>().isTrigger = true;
        var container = grabbable.gameObject.AddComponent<ContainerManager>();
        container.isShovel = shovel;
        if (shovel)
        {
            container.transform.rotation = Quaternion.AngleAxis(-90f, Vector3.right);
        }
        return container;
    }

    static void Tilt(ContainerManager container, float degrees)
    {
        // Subtracts the shovel's 90° so the same angle means the same tilt from rest for both
        // kinds: 75° sets a shovel to -15° and a bucket to 75°. One frame lets the container
        // react.
        container.transform.rotation = Quaternion.AngleAxis(degrees - (container.isShovel ? 90f : 0f), Vector3.right);
        Host.Step(0.02f);
    }

    static bool Held(GrabbableObject piece, ContainerManager container)
    {
        Rigidbody body = piece.GetComponent<Rigidbody>();
        // Held means frozen inside the container: kinematic, gravity off and parented to it. Free
        // is the opposite state, with physics back on and no parent.
        return body.isKinematic && !body.useGravity && piece.transform.parent == container.transform;
    }

    static bool Free(GrabbableObject piece)
    {
        Rigidbody body = piece.GetComponent<Rigidbody>();
        return !body.isKinematic && body.useGravity && piece.transform.parent == null;
    }

    [Fact]
    public void ContainersPourPastTheirLimitAndHoldWhenUprightOrGrabbed()
    {
        GrabbableObject inBucket = rig.Grabbable("Soil", new Vector3(5f, 0f, 0f));
        GrabbableObject onShovel = rig.Grabbable("Soil", new Vector3(6f, 0f, 0f));
        ContainerManager bucket = Container("Bucket", false);
        ContainerManager shovel = Container("Shovel", true);
        rig.Activate();
        Host.Step(0.02f);
        Send(bucket, "OnTriggerEnter", inBucket.GetComponent<Collider>());
        Send(shovel, "OnTriggerEnter", onShovel.GetComponent<Collider>());

        // At 75° only the shovel spills; the bucket needs the 100° tilt below.
        Tilt(bucket, 75f);
        Tilt(shovel, 75f);
        Assert.True(Free(onShovel));
        Assert.False(Free(inBucket));
        Tilt(bucket, 100f);
        Assert.True(Free(inBucket));
        // Once both are righted, the test expects both pieces held again even though they had been
        // freed.
        Tilt(bucket, 0f);
        Tilt(shovel, 0f);
        Assert.True(Held(inBucket, bucket) && Held(onShovel, shovel));

        // With the bucket in the left hand's reach, a 100° tilt still spills, a full squeeze that
        // grabs the bucket holds the piece again, and letting go spills it once more.
        Send(rig.left, "OnTriggerEnter", bucket.GetComponent<Collider>());
        Tilt(bucket, 100f);
        Assert.True(Free(inBucket));
        Rig.Squeeze(HandType.LeftHand, 1f, 1f);
        Host.Step(0.02f);
        Assert.Equal(bucket.gameObject, rig.left.GetGrabbedObject().gameObject);
        Assert.True(Held(inBucket, bucket));
        Rig.Squeeze(HandType.LeftHand, 0f, 0f);
        Host.Step(0.02f);
        Assert.True(Free(inBucket));
        Assert.True(bucket.GetComponent<Collider>().isTrigger);
    }

    [Fact]
    public void AHardShovelHitBreaksTheFreshTopSoilAndAWeakOneOnlySounds()
    {
        PlantingCorner corner = PlantingCorner.Build();
        SoilBreakingManager breaker = corner.bucket.GetComponentInChildren<SoilBreakingManager>();
        GameObject template = corner.bucketManager.soilParent;
        // One frame lets the breaker replace the template with its own active clone of 12
        // kinematic pieces.
        Run(0.02f);
        GameObject soil = breaker.soilParent;
        Assert.NotEqual(template, soil);
        Assert.Equal("SoilTemplate(Clone)", soil.name);
        Assert.True(soil.activeSelf);
        Rigidbody[] pieces = soil.GetComponentsInChildren<Rigidbody>();
        Assert.Equal(12, pieces.Length);
        Assert.All(pieces, p => Assert.True(p.isKinematic));

        GrabbableObject shovel = rig.Grabbable("Shovel", Vector3.zero);
        shovel.tag = "shovel";
        rig.Activate();
        shovel.IsGrabbed(true, HandType.RightHand);
        AudioSource sound = breaker.audioSource;
        // A collision vector of length 5 only plays the hit sound at volumeOnHit; the block stays
        // rendered and its pieces kinematic. The length 11 hit below breaks it: volumeOnBreak,
        // vibration on the right controller because the shovel is in the right hand, renderer and
        // mesh collider off, pieces given to physics.
        Send(breaker, "OnCollisionEnter", new Collision(shovel.GetComponent<Collider>(), new Vector3(0f, -5f, 0f)));
        Assert.True(sound.isPlaying);
        Assert.Equal(breaker.volumeOnHit, sound.volume);
        Assert.True(breaker.GetComponent<MeshRenderer>().enabled);
        Assert.All(pieces, p => Assert.True(p.isKinematic));

        Send(breaker, "OnCollisionEnter", new Collision(shovel.GetComponent<Collider>(), new Vector3(0f, -11f, 0f)));
        Assert.Equal(breaker.volumeOnBreak, sound.volume);
        Assert.Equal((0.6f, 0.6f), OVRInput.GetControllerVibration(OVRInput.Controller.RTouch));
        Assert.False(breaker.GetComponent<MeshRenderer>().enabled || breaker.GetComponent<MeshCollider>().enabled);
        Assert.All(pieces, p => Assert.False(p.isKinematic));
        // The breaker object is expected active after about 0.26 s and gone by about 0.32 s.
        Run(0.26f);
        Assert.True(breaker.gameObject.activeSelf);
        Run(0.06f);
        Assert.False(breaker.gameObject.activeSelf);
    }
}
