/*
 * Builds a small inactive scene holding a blue, water-tagged drop template, then drives pitcher,
 * refiller and drop components through stepped frames and simulated messages. The tests check drop
 * counts, hidden water layers, audio, controller vibration and soil color. Pitcher sets every
 * field before activating the scene, so its components wake with their settings.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class WaterTests : Game
{
    readonly GameObject scene;
    readonly GameObject drop;

    public WaterTests()
    {
        // The root starts inactive so that components added below do not wake until their fields
        // are set.
        scene = new GameObject("Scene");
        scene.SetActive(false);
        GameObject prefabs = Make("Prefabs", scene);
        // An inactive parent keeps the template out of Drops(), because FindObjectsOfType skips
        // inactive objects, while Instantiate copies still come out active.
        prefabs.SetActive(false);
        drop = Make("Drop", prefabs);
        drop.tag = "water";
        drop.AddComponent<MeshRenderer>().sharedMaterial = Paint(0f, 0f, 1f);
        drop.AddComponent<BoxCollider>();
        drop.AddComponent<WaterCollision>();
    }

    PitcherBehavior Pitcher(bool startEmpty)
    {
        GameObject pitcher = Make("Pitcher", scene);
        pitcher.tag = "pitcher";
        pitcher.AddComponent<Rigidbody>();
        pitcher.AddComponent<BoxCollider>();
        pitcher.AddComponent<GrabbableObject>();
        var behaviour = pitcher.AddComponent<PitcherBehavior>();
        behaviour.StartEmpty = startEmpty;
        // At two drops per layer, six drops empty all three layers.
        behaviour.waterPerLayer = 2;
        behaviour.layersOfWater = Enumerable.Range(0, 3).Select(i => Make("Layer" + i, pitcher)).ToArray();
        var tap = Make("Tap", pitcher).AddComponent<WaterTap>();
        tap.spawnPoint = tap.transform;
        tap.waterPrefab = drop;
        // Activation comes last so the behaviour and tap already have StartEmpty, the layers and
        // the prefab when they wake.
        scene.SetActive(true);
        return behaviour;
    }

    static int Drops() => Object.FindObjectsOfType<WaterCollision>().Length;

    /// <summary>
    /// Emptied or unfilled layers are the inactive ones.
    /// </summary>
    static int Hidden(PitcherBehavior pitcher) => pitcher.layersOfWater.Count(l => !l.activeSelf);

    [Fact]
    public void AGrabbedPitcherTiltedDownPoursALayerPerWaterPerLayerDropsUntilEmpty()
    {
        PitcherBehavior pitcher = Pitcher(false);
        WaterTap tap = pitcher.GetComponentInChildren<WaterTap>();
        Run(0.1f, 0.05f);
        Assert.Equal(0, Drops());
        pitcher.transform.rotation = Quaternion.AngleAxis(80f, Vector3.right);
        pitcher.GetComponent<GrabbableObject>().IsGrabbed(true, HandType.LeftHand);
        Run(0.5f, 0.05f);
        // Three drops at two per layer empty only one full layer, so currentWaterLayer has moved
        // to 1.
        Assert.Equal(3, Drops());
        Assert.True(tap.GetComponent<AudioSource>().isPlaying && tap.GetComponent<AudioSource>().loop);
        Assert.Equal(1, Hidden(pitcher));
        Assert.Equal(1, pitcher.currentWaterLayer);

        pitcher.transform.rotation = Quaternion.identity;
        Run(0.5f, 0.05f);
        Assert.Equal(3, Drops());
        Assert.False(tap.GetComponent<AudioSource>().isPlaying);
        // Tilting the pitcher while it is released checks that pouring also needs the grab.
        pitcher.transform.rotation = Quaternion.AngleAxis(90f, Vector3.right);
        pitcher.GetComponent<GrabbableObject>().IsGrabbed(false);
        Run(0.5f, 0.05f);
        Assert.Equal(3, Drops());

        pitcher.GetComponent<GrabbableObject>().IsGrabbed(true, HandType.LeftHand);
        Run(1.5f, 0.05f);
        // Three more drops bring the total to six, which empties all three layers and stops both
        // the pitcher and the tap.
        Assert.Equal(6, Drops());
        Assert.Equal(3, Hidden(pitcher));
        Assert.False(pitcher.enabled || tap.tapIsOpen);
    }

    [Fact]
    public void TheRefillerFillsAnEmptyPitcherALayerEveryHalfSecondUntilFull()
    {
        PitcherBehavior pitcher = Pitcher(true);
        var refiller = Make("Fountain", scene).AddComponent<WaterRefiller>();
        Host.Step(0.05f);
        Assert.Equal(3, Hidden(pitcher));
        Assert.False(pitcher.enabled);
        pitcher.GetComponent<GrabbableObject>().IsGrabbed(true, HandType.LeftHand);
        Collider inside = pitcher.GetComponent<Collider>();
        AudioSource sound = refiller.GetComponent<AudioSource>();

        Send(refiller, "OnTriggerStay", inside);
        // Filling shows the highest index first, leaving two layers hidden.
        Assert.True(pitcher.enabled && pitcher.layersOfWater[2].activeSelf);
        Assert.Equal(2, Hidden(pitcher));
        Assert.True(sound.isPlaying && sound.loop);
        Assert.Equal((0.6f, 0.6f), OVRInput.GetControllerVibration(OVRInput.Controller.LTouch));
        // Twenty steps of 0.05 give about one second of stay messages.
        for (int i = 0; i < 20; i++)
        {
            Host.Step(0.05f);
            Send(refiller, "OnTriggerStay", inside);
        }
        Assert.True(pitcher.IsFull());
        Assert.True(sound.isPlaying);
        // Sound is still playing right after the pitcher is full and stops later. The vibration
        // lasts until the pitcher leaves the trigger.
        for (int i = 0; i < 10; i++)
        {
            Host.Step(0.05f);
            Send(refiller, "OnTriggerStay", inside);
        }
        Assert.False(sound.isPlaying);
        Assert.Equal((0.6f, 0.6f), OVRInput.GetControllerVibration(OVRInput.Controller.LTouch));
        Send(refiller, "OnTriggerExit", inside);
        Assert.Equal((0f, 0f), OVRInput.GetControllerVibration(OVRInput.Controller.LTouch));
    }

    [Fact]
    public void ADropDarkensSoilOnceAndFadesButNotOnWater()
    {
        // No pitcher is built here, so the root is activated directly.
        scene.SetActive(true);
        GameObject soil = Make("Soil", scene);
        soil.tag = "soil";
        soil.AddComponent<MeshRenderer>().sharedMaterial = Paint(0.5f, 0.4f, 0.3f);
        Collision onSoil = new Collision(soil.AddComponent<BoxCollider>(), Vector3.zero);
        GameObject onWater = Object.Instantiate(drop);
        GameObject falling = Object.Instantiate(drop);
        Host.Step(0.05f);

        Send(falling.transform, "OnCollisionEnter", onSoil);
        Color darker = soil.GetComponent<Renderer>().sharedMaterial.color;
        // Red shrinks from 0.5 by a factor between 0.9 and 0.99, and green must scale by the same
        // factor. For example, 0.95 gives 0.475 and 0.38.
        float kept = darker.r / 0.5f;
        Assert.InRange(kept, 0.9f, 0.99f);
        Assert.Equal(0.4f * kept, darker.g, 4);
        // A second hit from the same drop leaves the color unchanged.
        Send(falling.transform, "OnCollisionEnter", onSoil);
        Assert.Equal(darker, soil.GetComponent<Renderer>().sharedMaterial.color);
        // A drop that hits another water drop stays active.
        Send(onWater.transform, "OnCollisionEnter", new Collision(falling.GetComponent<Collider>(), Vector3.zero));

        // The drop that hit the soil fades to about half alpha, then is deactivated.
        Run(0.5f, 0.05f);
        Assert.InRange(falling.GetComponent<Renderer>().sharedMaterial.color.a, 0.4f, 0.6f);
        Run(0.6f, 0.05f);
        Assert.False(falling.activeSelf);
        Assert.True(onWater.activeSelf);
    }
}
