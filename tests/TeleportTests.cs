/*
 * Checks arc teleportation from the left hand, which is tilted 45° about x, over a 40×40 ground
 * box whose top lies at y = 0. Holding button Three draws the arc as volumetric line segments and
 * places a valid or invalid marker; Marker and ShownLines find these clones by name. Pressing the
 * trigger on a valid arc fades out, moves the character at full fade and fades back in.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using VolumetricLines;
using Xunit;

public class TeleportTests : Game
{
    readonly Rig rig;

    public TeleportTests()
    {
        rig = new Rig();
        GameObject terrain = Make("Ground", rig.scene);
        // By the wall test, an arc ending on a collider without this tag gives an invalid marker.
        terrain.tag = "Terrain";
        // The box is centred at y = −0.5 with height 1, so its top is at y = 0, where the landing
        // is checked.
        terrain.transform.position = new Vector3(0f, -0.5f, 10f);
        terrain.AddComponent<BoxCollider>().size = new Vector3(40f, 1f, 40f);
        rig.left.transform.rotation = Quaternion.AngleAxis(45f, Vector3.right);
    }

    static GameObject Marker(string name) => Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).SingleOrDefault(g => g.name == name + "(Clone)");

    static VolumetricLineBehavior[] ShownLines() => Object.FindObjectsOfType<VolumetricLineBehavior>().Where(l => l.name == "Line(Clone)" && l.GetComponent<MeshRenderer>().enabled).ToArray();

    [Fact]
    public void HoldingXDrawsAValidArcAndTheTriggerFadesAndMovesThePlayerToTheMarker()
    {
        rig.Activate();
        Host.Step(0.02f);
        OVRInput.Set(OVRInput.Button.Three, true);
        Run(0.04f);
        GameObject marker = Marker("MarkerValid");
        Vector3 landing = marker.transform.position;
        Assert.Equal(0f, landing.y, 3);
        // The 45° arc is expected to land about 11.11 units ahead on z.
        Assert.Equal(11.11f, landing.z, 1);
        Assert.Equal(60, ShownLines().Length);
        Assert.All(ShownLines(), l => Assert.Equal(rig.valid, l.LineColor));

        OVRInput.Set(OVRInput.Axis1D.PrimaryIndexTrigger, 1f);
        Run(1f);
        // At 1 s the fade is about half done and the character is still at (0, 1, 0). By 2.02 s it
        // stands on the marker at full fade.
        Assert.InRange(rig.fade.currentAlpha, 0.4f, 0.6f);
        Assert.Equal(new Vector3(0f, 1f, 0f), rig.character.transform.position);
        Run(1.02f);
        Assert.Equal(landing, rig.character.transform.position);
        Assert.InRange(rig.fade.currentAlpha, 0.98f, 1f);
        OVRInput.Set(OVRInput.Button.Three, false);
        // Releasing Three and waiting 2.6 s clears the fade, and the character stays at the
        // landing point.
        Run(2.6f);
        Assert.Equal(0f, rig.fade.currentAlpha);
        Assert.Equal(landing, rig.character.transform.position);
    }

    [Fact]
    public void AnArcEndingOnAnythingButTerrainIsInvalidAndTheTriggerDoesNothing()
    {
        GameObject wall = Make("Wall", rig.scene);
        wall.transform.position = new Vector3(0f, 1f, 3f);
        wall.AddComponent<BoxCollider>().size = new Vector3(10f, 10f, 0.2f);
        rig.Activate();
        Host.Step(0.02f);
        OVRInput.Set(OVRInput.Button.Three, true);
        Run(0.04f);
        Assert.Null(Marker("MarkerValid"));
        // The invalid marker is expected on the wall's front face: 3 − 0.2 / 2 = 2.9.
        Assert.Equal(2.9f, Marker("MarkerInvalid").transform.position.z, 3);
        Assert.All(ShownLines(), l => Assert.Equal(rig.invalid, l.LineColor));

        OVRInput.Set(OVRInput.Axis1D.PrimaryIndexTrigger, 1f);
        Run(2.5f);
        // A trigger press on an invalid arc causes no fade and no move.
        Assert.Equal(0f, rig.fade.currentAlpha);
        Assert.Equal(new Vector3(0f, 1f, 0f), rig.character.transform.position);
    }

    [Fact]
    public void DebugModeDrawsEveryFrameAndTeleportsOnce()
    {
        TeleportationCustom teleport = rig.left.teleportationManager;
        // Debug mode draws the arc without button input. Setting teleport causes one jump, and the
        // flag is reset to false afterwards.
        teleport.debugMode = true;
        rig.Activate();
        Run(0.04f);
        Vector3 landing = Marker("MarkerValid").transform.position;
        Assert.Equal(60, ShownLines().Length);
        teleport.teleport = true;
        Run(2.02f);
        Assert.False(teleport.teleport);
        Assert.Equal(landing, rig.character.transform.position);
    }
}
