/*
 * Checks arm-swing movement along a four-stone path. The constructor adds an ArmSwingDetector with
 * a hand trigger detector on each hand and front and back colliders. It builds a disabled
 * StonePath with stones at z = 1, 3, 5 and 7, marks the first and last with StonePathStart, and
 * activates the rig. Zone sends a trigger message from a stone with the character as collider.
 * SwingArms has both hands touch the front and then the back collider. ShownMarker returns the
 * index of the active marker, or −1.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class StonePathTests : Game
{
    readonly Rig rig;
    readonly StonePath path;
    readonly ArmSwingDetector swing;
    readonly HandCollisionDetector leftHand;
    readonly HandCollisionDetector rightHand;

    public StonePathTests()
    {
        rig = new Rig();
        swing = rig.player.AddComponent<ArmSwingDetector>();
        swing.L_Hand = leftHand = rig.left.gameObject.AddComponent<HandCollisionDetector>();
        swing.R_Hand = rightHand = rig.right.gameObject.AddComponent<HandCollisionDetector>();
        swing.colliderFront = Make("Front", rig.player).AddComponent<BoxCollider>();
        swing.colliderBack = Make("Back", rig.player).AddComponent<BoxCollider>();

        path = Make("StonePath", rig.scene).AddComponent<StonePath>();
        // The second test shows that leaving a start zone puts the path back in this disabled
        // state.
        path.enabled = false;
        path.player = rig.player.GetComponent<OVRPlayerController>();
        path.Lhand = rig.left.teleportationManager;
        path.Rhand = rig.right.teleportationManager;
        path.screenFade = rig.fade;
        path.stonePath = Enumerable.Range(0, 4).Select(i => Make("Stone" + i, path.gameObject)).ToArray();
        path.stonePathMarkers = Enumerable.Range(0, 4).Select(i => Make("Marker" + i, path.gameObject)).ToArray();
        for (int i = 0; i < 4; i++)
        {
            path.stonePath[i].transform.position = new Vector3(0f, 0f, 1f + 2f * i);
        }
        path.stonePath[0].AddComponent<StonePathStart>();
        path.stonePath[3].AddComponent<StonePathStart>();
        rig.Activate();
        Host.Step(0.02f);
    }

    void Zone(int stone, string message) => Send(path.stonePath[stone].transform, message, rig.character);

    void SwingArms()
    {
        foreach (HandCollisionDetector hand in new[] { leftHand, rightHand })
        {
            // Front then back for both hands is the pattern expected to make IsArmSwinging true.
            Send(hand, "OnTriggerEnter", swing.colliderFront);
            Send(hand, "OnTriggerEnter", swing.colliderBack);
        }
        Host.Step(0.02f);
    }

    int ShownMarker() => System.Array.FindIndex(path.stonePathMarkers, m => m.activeSelf);

    [Fact]
    public void SwingingTheArmsMovesThePlayerStoneByStoneAcrossThePath()
    {
        Zone(0, "OnTriggerEnter");
        Host.Step(0.02f);
        Assert.True(swing.lookingForArmSwinging && swing.colliderFront.gameObject.activeSelf);
        // Entering at stone 0 shows the marker of the next stone, index 1.
        Assert.Equal(1, ShownMarker());
        Assert.False(swing.IsArmSwinging());

        for (int stone = 1; stone <= 3; stone++)
        {
            SwingArms();
            Assert.True(swing.IsArmSwinging());
            Run(0.5f);
            // At 0.5 s the fade is past halfway, and by 0.8 s the player stands on the next stone.
            Assert.True(rig.fade.currentAlpha > 0.5f);
            Run(0.3f);
            Assert.Equal(path.stonePath[stone].transform.position, rig.character.transform.position);
            // Linear movement, rotation and both teleport managers stay off until the last stone,
            // index 3, is reached.
            bool free = stone == 3;
            Assert.Equal(free, rig.player.GetComponent<OVRPlayerController>().EnableLinearMovement);
            Assert.Equal(free, rig.player.GetComponent<OVRPlayerController>().EnableRotation);
            Assert.Equal(free, path.Lhand.enabled && path.Rhand.enabled);
            Run(1.5f);
        }
        Assert.Equal(3, path.GetPositionPlayer());
    }

    [Fact]
    public void WalkingOutOfAZoneResetsItAndAFakeSwingCountsOnlyWhileDetecting()
    {
        Zone(0, "OnTriggerEnter");
        Host.Step(0.02f);
        Zone(0, "OnTriggerExit");
        // A fake swing set while outside any zone does not count. The exit hides the marker and
        // disables the path, the detector and the front collider.
        swing.fakeSwingArm = true;
        Host.Step(0.02f);
        Assert.Equal(-1, ShownMarker());
        Assert.False(path.enabled || swing.enabled || swing.colliderFront.gameObject.activeSelf);
        Assert.False(swing.IsArmSwinging());

        Zone(0, "OnTriggerEnter");
        Host.Step(0.02f);
        // Re-entering the zone makes the pending fake swing count.
        Assert.True(swing.IsArmSwinging());
    }
}
