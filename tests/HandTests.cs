/*
 * Exercises HandController, GrabbableObject and the distance-grab ray on a bare rig: choosing the
 * nearest touched grabbable, throwing with hand motion, hand-to-hand takeover, ray pulls, and the
 * debug flags that replace controller input. Touch is simulated by sending OnTriggerEnter to a
 * hand. Rig.Squeeze(hand, 1, 0) is the grip alone and (1, 1) a full grab.
 */
using StandIn;
using UnityEngine;
using Xunit;

public class HandTests : Game
{
    readonly Rig rig;

    public HandTests()
    {
        rig = new Rig();
    }

    static void Touch(HandController hand, GrabbableObject grabbable) => Send(hand, "OnTriggerEnter", grabbable.GetComponent<Collider>());

    [Fact]
    public void TheCloserGrabbableIsGrabbedThrownAndTakenOverByTheOtherHand()
    {
        GrabbableObject near = rig.Grabbable("Near", new Vector3(0.05f, 1f, 0f));
        GrabbableObject far = rig.Grabbable("Far", new Vector3(0.2f, 1f, 0f));
        rig.right.distanceGrabEnabled = false;
        rig.Activate();
        // Far is touched first, yet the outline goes to near: the closer grabbable wins, not the
        // latest touched.
        Touch(rig.left, far);
        Touch(rig.left, near);
        Run(0.06f);
        Assert.True(near.GetComponent<Outline>().enabled);
        Assert.False(far.GetComponent<Outline>().enabled);

        Rig.Squeeze(HandType.LeftHand, 1f, 1f);
        Host.Step(0.02f);
        Assert.Equal(near, rig.left.GetGrabbedObject());
        Assert.True(near.IsGrabbed());
        Assert.True(near.GetComponent<AudioSource>().isPlaying);
        Assert.Equal((0.6f, 0.6f), OVRInput.GetControllerVibration(OVRInput.Controller.LTouch));
        Assert.Equal((0f, 0f), OVRInput.GetControllerVibration(OVRInput.Controller.RTouch));
        Rigidbody body = near.GetComponent<Rigidbody>();
        Assert.True(body.isKinematic && !body.useGravity);
        // A controller grab parents the piece to the hand's parent, not to the hand; only the
        // debug fakeGrab parents it to the hand itself.
        Assert.Equal(rig.left.transform.parent, near.transform.parent);

        rig.left.transform.position += new Vector3(0.1f, 0f, 0f);
        Host.Step(0.02f);
        // The hand moves 0.1 along x in the last frame before release, so the thrown piece leaves
        // at 0.1 / 0.02 = 5 units per second.
        rig.left.transform.position += new Vector3(0.1f, 0f, 0f);
        Rig.Squeeze(HandType.LeftHand, 0f, 0f);
        Host.Step(0.02f);
        Assert.Null(rig.left.GetGrabbedObject());
        Assert.False(near.IsGrabbed());
        Assert.True(!body.isKinematic && body.useGravity && near.transform.parent == null);
        Assert.Equal(new Vector3(5f, 0f, 0f), body.velocity);
        Assert.True(rig.left.audioThrowing.isPlaying);

        // The left hand regrabs near, and the right hand's touch alone does not take it; only the
        // right squeeze empties the left hand and makes the right one vibrate.
        rig.left.transform.position = new Vector3(0f, 1f, 0f);
        Rig.Squeeze(HandType.LeftHand, 1f, 1f);
        Touch(rig.right, near);
        Run(0.04f);
        Assert.Equal(near, rig.left.GetGrabbedObject());
        Rig.Squeeze(HandType.RightHand, 1f, 1f);
        Host.Step(0.02f);
        Assert.Null(rig.left.GetGrabbedObject());
        Assert.Equal(near, rig.right.GetGrabbedObject());
        Assert.Equal(HandType.RightHand, near.GetGrabbingHand());
        Assert.Equal((0.6f, 0.6f), OVRInput.GetControllerVibration(OVRInput.Controller.RTouch));
    }

    [Fact]
    public void TheGripAloneCastsTheRayThatPullsAGrabbedObjectUntilItReachesTheHand()
    {
        GrabbableObject crystal = rig.Grabbable("Crystal", new Vector3(0f, 1f, 3f));
        rig.Activate();
        DistanceGrabRaycastManager ray = rig.Ray(rig.left);
        Host.Step(0.02f);
        Assert.False(ray.IsActivated());

        // Grip without trigger raises the ray; within three frames it shows, targets the crystal 3
        // units ahead and outlines it, with the line expected to end at 2.9 along z.
        Rig.Squeeze(HandType.LeftHand, 1f, 0f);
        Run(0.06f);
        Assert.True(ray.IsActivated() && ray.GetComponent<MeshRenderer>().enabled);
        Assert.Equal(crystal, ray.GetTargetedGrabbable());
        Assert.True(crystal.GetComponent<Outline>().enabled);
        Assert.Equal(new Vector3(0f, 0f, 2.9f), ray.GetComponentInChildren<VolumetricLines.VolumetricLineBehavior>().EndPos);

        Rig.Squeeze(HandType.LeftHand, 1f, 1f);
        Host.Step(0.02f);
        Assert.Equal(crystal, rig.left.GetGrabbedObject());
        float before = crystal.transform.position.z;
        // Over 0.1 s the grabbed crystal must come closer but stay beyond z = 1.
        Run(0.1f);
        float pulled = crystal.transform.position.z;
        Assert.True(pulled < before && pulled > 1f);

        // Touching the hand ends the pull: the ray turns off and the crystal stays where it
        // arrived.
        Touch(rig.left, crystal);
        Host.Step(0.02f);
        Assert.False(ray.IsActivated());
        float reached = crystal.transform.position.z;
        Run(0.1f);
        Assert.Equal(reached, crystal.transform.position.z);
    }

    [Fact]
    public void ReleasingStopsThePull()
    {
        GrabbableObject crystal = rig.Grabbable("Crystal", new Vector3(0f, 1f, 3f));
        rig.Activate();
        Rig.Squeeze(HandType.LeftHand, 1f, 0f);
        Run(0.06f);
        Rig.Squeeze(HandType.LeftHand, 1f, 1f);
        Run(0.06f);
        // Letting go mid-pull empties the hand, turns the ray off and leaves the crystal where it
        // was.
        Rig.Squeeze(HandType.LeftHand, 0f, 0f);
        Host.Step(0.02f);
        Assert.Null(rig.left.GetGrabbedObject());
        Assert.False(rig.Ray(rig.left).IsActivated());
        Vector3 released = crystal.transform.position;
        Run(0.1f);
        Assert.Equal(released, crystal.transform.position);
    }

    [Fact]
    public void DebugFlagsStandInForTheControllerAndParentToTheHand()
    {
        GrabbableObject near = rig.Grabbable("Near", new Vector3(0.05f, 1f, 0f));
        GrabbableObject far = rig.Grabbable("Far", new Vector3(0f, 1f, 3f));
        // grabbingDebug is set before activation; fakeDistanceGrab and fakeGrab are switched
        // afterwards, between frames.
        rig.left.grabbingDebug = true;
        rig.Activate();
        rig.left.fakeDistanceGrab = true;
        Run(0.06f);
        // With fakeDistanceGrab alone the ray targets the far crystal without any controller
        // input.
        Assert.Equal(far, rig.Ray(rig.left).GetTargetedGrabbable());
        rig.left.fakeDistanceGrab = false;
        Touch(rig.left, near);
        Run(0.04f);
        rig.left.fakeGrab = true;
        Host.Step(0.02f);
        Assert.Equal(near, rig.left.GetGrabbedObject());
        Assert.Equal(rig.left.transform, near.transform.parent);
        rig.left.fakeGrab = false;
        Host.Step(0.02f);
        // Clearing fakeGrab releases the piece on the next frame.
        Assert.Null(rig.left.GetGrabbedObject());
    }
}
