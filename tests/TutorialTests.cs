/*
 * Checks the order of the gardening tutorial's tips on a PlantingCorner. The scene is held
 * inactive while the TutorialManager gets its grabbables, a pitcher that starts empty with a
 * closed tap, twelve tip objects and two signposts. Activation then starts the tutorial. Then runs
 * one action, steps once and compares the comma-joined names of the active tips.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class TutorialTests : Game
{
    [Fact]
    public void EachGardeningStepSwapsItsTipInOrderUntilTheHarvest()
    {
        PlantingCorner corner = PlantingCorner.Build();
        // Deactivating the scene keeps the manager from initialising before every reference below
        // is set.
        corner.scene.SetActive(false);
        var tutorial = Make("Tutorial", corner.scene).AddComponent<TutorialManager>();
        tutorial.camera = Make("Camera", corner.scene).transform;
        tutorial.bucket = corner.bucket;
        GrabbableObject Grabbable(string name) => Make(name, corner.scene).AddComponent<GrabbableObject>();
        tutorial.shovel = Grabbable("Shovel");
        tutorial.grabbableCrystal = Grabbable("Crystal");
        tutorial.distanceGrabbableCrystal = Grabbable("FarCrystal");
        tutorial.container = Grabbable("Container");
        tutorial.pitcher = Grabbable("Pitcher");
        var pitcher = tutorial.pitcher.gameObject.AddComponent<PitcherBehavior>();
        pitcher.StartEmpty = true;
        pitcher.layersOfWater = new[] { Make("Layer", tutorial.pitcher.gameObject) };
        Make("Tap", tutorial.pitcher.gameObject).AddComponent<WaterTap>().tapIsOpen = false;
        string[] names = { "grab", "distanceGrab", "container", "shovel", "breakSoil", "dig", "seed", "coverSeed", "pitcher", "fillPitcher", "waterSeed", "harvest" };
        GameObject[] tips = names.Select(n => Make(n, corner.scene)).ToArray();
        foreach (GameObject tip in tips)
        {
            Make("Billboard", tip).AddComponent<VerticalBillboard>();
            // Each tip is assigned to the public field named "tooltip_" plus its name. GetField
            // returns null for a missing name, so SetValue would then throw.
            typeof(TutorialManager).GetField("tooltip_" + tip.name).SetValue(tutorial, tip);
        }
        tutorial.signpostGarden = Make("GardenSignpost", corner.scene);
        tutorial.signpostEnd = Make("EndSignpost", corner.scene);
        corner.scene.SetActive(true);
        Host.Step(0.02f);
        string Shown() => string.Join(",", tips.Where(t => t.activeSelf).Select(t => t.name));
        // The four grabbing tips start together. Each clears when its object is grabbed, and the
        // shovel brings breakSoil.
        Assert.Equal("grab,distanceGrab,container,shovel", Shown());
        Assert.Equal(tutorial.camera, tips[4].GetComponentInChildren<VerticalBillboard>(true).lookAtTarget);

        void Then(System.Action act, string shown)
        {
            act();
            Host.Step(0.02f);
            Assert.Equal(shown, Shown());
        }
        Then(() => tutorial.container.IsGrabbed(true), "grab,distanceGrab,shovel");
        Then(() => tutorial.grabbableCrystal.IsGrabbed(true), "distanceGrab,shovel");
        Then(() => tutorial.distanceGrabbableCrystal.IsGrabbed(true), "shovel");
        Then(() => tutorial.shovel.IsGrabbed(true), "breakSoil");
        Collider[] soil = corner.SoilPieces();
        SoilBreakingManager top = corner.bucket.GetComponentInChildren<SoilBreakingManager>();
        // Dig stays shown while soil is dropped in and while nine pieces leave. The tenth exit
        // moves on to seed.
        Then(() => top.gameObject.SetActive(false), "dig");
        Then(() => soil.ToList().ForEach(corner.Drop), "dig");
        Then(() => soil.Take(9).ToList().ForEach(s => Send(corner.bucketManager, "OnTriggerExit", s)), "dig");
        Then(() => Send(corner.bucketManager, "OnTriggerExit", soil[9]), "seed");
        Then(() => corner.Drop(corner.seed.GetComponent<Collider>()), "coverSeed");
        // Ten soil pieces cover the seed and bring up the pitcher tip.
        Then(() => soil.Take(10).ToList().ForEach(corner.Drop), "pitcher");
        Then(() => tutorial.pitcher.IsGrabbed(true), "fillPitcher");
        Then(() => pitcher.RefillLayer(), "waterSeed");
        // Ten water drops hide every tip, while the garden signpost stays shown.
        Then(() => Enumerable.Range(0, 10).ToList().ForEach(i => corner.Drop(corner.NewWaterDrop())), "");
        Assert.True(tutorial.signpostGarden.activeSelf);
        // After plantSpawnDelay only harvest shows, and the end signpost replaces the garden one.
        Run(corner.bucketManager.plantSpawnDelay);
        Assert.Equal("harvest", Shown());
        Assert.False(tutorial.signpostGarden.activeSelf);
        Assert.True(tutorial.signpostEnd.activeSelf);
    }
}
