/*
 * Checks plant generation, starting sets, breeding and seed germination. The constructor builds an
 * inactive scene holding an inactive prefab container: Bush and Wheat plants, SmallApple and
 * SmallFlowers fruit, and a seed with SeedTools. SmallFlowers maps to SmallApple for crop plants.
 * Each test adds a generator, then activates the scene and steps once so the generator runs.
 * Plants returns the spawned plants, Grown lists fruit names under one anchor, and AssertGrown
 * checks placement, size, body colour, hidden anchors and fruit size and colour.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class PlantTests : Game
{
    readonly GameObject scene;
    readonly GameObject prefabs;
    readonly GameObject bush;
    readonly GameObject wheat;
    readonly GameObject flowers;
    readonly GameObject apple;
    readonly GameObject seed;

    public PlantTests()
    {
        scene = new GameObject("Scene");
        // The scene stays inactive so components get no Awake or Start until each test has set
        // their fields.
        scene.SetActive(false);
        prefabs = Make("Prefabs", scene);
        // An inactive prefab container keeps FindObjectsOfType from returning the prefabs, so
        // Plants and the other queries see only spawned clones.
        prefabs.SetActive(false);
        bush = Plant("Bush", PlantType.Bush);
        wheat = Plant("Wheat", PlantType.Crops);
        apple = Fruit("SmallApple", "fruit", 0.02f, 0.1f);
        apple.AddComponent<BoxCollider>();
        flowers = Fruit("SmallFlowers", "flower", 0.02f, 0.1f);
        // A crop plant is expected to grow SmallApple in place of SmallFlowers, as the Wheat
        // checks show.
        flowers.GetComponent<GeneralParametersFruit>().equivalentForCropPlant = apple;
        seed = Make("Seed", prefabs);
        seed.AddComponent<MeshRenderer>();
        seed.AddComponent<Rigidbody>();
        seed.AddComponent<BoxCollider>();
        seed.AddComponent<SeedTools>();
    }

    GameObject Plant(string name, PlantType type)
    {
        GameObject plant = Make(name, prefabs);
        plant.AddComponent<MeshRenderer>();
        var parameters = plant.AddComponent<GeneralParametersPlant>();
        parameters.plantType = type;
        // Body colours range from (0, 1, 0) to (0, 0.5, 0). AssertGrown accepts g ≥ 0.5 with r and
        // b ≤ 0.25, so any blend between the two passes.
        parameters.colorVariationFrom = Paint(0f, 1f, 0f);
        parameters.colorVariationTo = Paint(0f, 0.5f, 0f);
        // Every plant gets three anchors, tagged fruit, flower and Untagged, on layer 6. The
        // generator test shows which of these tags receive fruit.
        foreach (string tag in new[] { "fruit", "flower", "Untagged" })
        {
            GameObject anchor = Make(tag + "Anchor", plant);
            anchor.tag = tag;
            anchor.layer = 6;
            anchor.AddComponent<MeshRenderer>();
        }
        return plant;
    }

    GameObject Fruit(string name, string tag, float min, float max)
    {
        GameObject fruit = Make(name, prefabs);
        fruit.tag = tag;
        fruit.AddComponent<MeshRenderer>();
        var parameters = fruit.AddComponent<GeneralParametersFruit>();
        parameters.minSize = min;
        parameters.maxSize = max;
        // Fruit colours all have red at 1, which AssertGrown checks, and vary only in blue, from 0
        // to 0.5.
        parameters.colorVariationFrom = Paint(1f, 0f, 0f);
        parameters.colorVariationTo = Paint(1f, 0f, 0.5f);
        return fruit;
    }

    static GeneralParametersPlant[] Plants() => Object.FindObjectsOfType<GeneralParametersPlant>();

    /// <summary>
    /// Returns direct children in order; for plants built by Plant these are the three anchors.
    /// </summary>
    static Transform[] Anchors(GeneralParametersPlant plant) => Enumerable.Range(0, plant.transform.childCount).Select(plant.transform.GetChild).ToArray();

    static string[] Grown(GeneralParametersPlant plant, string anchor)
    {
        // First throws if no anchor has that name. Returned names carry the "(Clone)" suffix added
        // by instantiation.
        return Anchors(plant).First(a => a.name == anchor + "Anchor").GetComponentsInChildren<GeneralParametersFruit>().Select(f => f.name).ToArray();
    }

    static void AssertGrown(GeneralParametersPlant plant, Transform spawn)
    {
        Assert.Equal(spawn.position, plant.transform.position);
        // Scale x must lie within the plant's own plantMinSize to plantMaxSize range.
        Assert.InRange(plant.transform.localScale.x, plant.plantMinSize, plant.plantMaxSize);
        Color body = plant.GetComponent<Renderer>().sharedMaterial.color;
        Assert.True(body.g >= 0.5f && body.r <= 0.25f && body.b <= 0.25f, body.ToString());
        foreach (Transform anchor in Anchors(plant))
        {
            Assert.False(anchor.GetComponent<MeshRenderer>().enabled);
            foreach (GeneralParametersFruit fruit in anchor.GetComponentsInChildren<GeneralParametersFruit>())
            {
                // Although the prefab allows sizes 0.02 to 0.1, grown fruit is expected between
                // 0.02 and 0.05.
                Assert.InRange(fruit.transform.localScale.x, 0.02f, 0.05f);
                Assert.Equal(1f, fruit.GetComponent<Renderer>().sharedMaterial.color.r);
            }
        }
    }

    [Fact]
    public void TheGeneratorGrowsEachPlantTypeWithFlowersWhereTheTagsAllowAndCropsGetTheirEquivalent()
    {
        var generator = Make("Generator", scene).AddComponent<PlantGenerator>();
        GameObject twig = Plant("Twig", PlantType.Twig1);
        Material bark = Paint(0.3f, 0.2f, 0f);
        // Twig has two material slots. After growth, slot 0 keeps the bark colour and slot 1 is
        // expected to carry the plant's own material colour.
        twig.GetComponent<Renderer>().sharedMaterials = new[] { bark, Paint(1f, 1f, 1f) };
        generator.plantType = new[] { bush, wheat, twig };
        generator.fruitType = flowers;
        generator.spawnPositions = new[] { Make("Spawn0", scene).transform, Make("Spawn1", scene).transform, Make("Spawn2", scene).transform };
        // Moving Spawn1 to x = 3 shows that a plant lands on its own spawn point, not at the
        // origin.
        generator.spawnPositions[1].position = new Vector3(3f, 0f, 0f);
        scene.SetActive(true);
        Host.Step(0.02f);

        GeneralParametersPlant[] plants = Plants();
        // The order returned here is expected to match plantType, so plants[0] is Bush, plants[1]
        // is Wheat and plants[2] is Twig.
        Assert.Equal(new[] { "Bush(Clone)", "Wheat(Clone)", "Twig(Clone)" }, plants.Select(p => p.name));
        Material[] slots = plants[2].GetComponent<Renderer>().sharedMaterials;
        Assert.Equal(bark.color, slots[0].color);
        Assert.Equal(plants[2].material.color, slots[1].color);
        // Bush grows flowers on the flower and Untagged anchors and nothing on the fruit anchor.
        // Wheat, a crop, gets SmallApple on the same anchors.
        Assert.Empty(Grown(plants[0], "fruit"));
        Assert.Equal(new[] { "SmallFlowers(Clone)" }, Grown(plants[0], "flower"));
        Assert.Equal(new[] { "SmallFlowers(Clone)" }, Grown(plants[0], "Untagged"));
        Assert.Empty(Grown(plants[1], "fruit"));
        Assert.Equal(new[] { "SmallApple(Clone)" }, Grown(plants[1], "flower"));
        Assert.Equal(new[] { "SmallApple(Clone)" }, Grown(plants[1], "Untagged"));
        Transform raised = plants[1].GetComponentsInChildren<GeneralParametersFruit>()[0].transform;
        // A Wheat fruit sits at 0.45 of its own y scale in its parent's space, to 4 decimals: a
        // scale of 0.04 gives 0.018.
        Assert.Equal(0.45f * raised.localScale.y, raised.localPosition.y, 4);
        AssertGrown(plants[0], generator.spawnPositions[0]);
        AssertGrown(plants[1], generator.spawnPositions[1]);
    }

    [Fact]
    public void TheStartingSetDrawsPlantsAndFruitByShuffleAndGerminatesASeedOfEach()
    {
        var generator = Make("StartingSet", scene).AddComponent<PlantStartingSetGenerator>();
        // Three plants are drawn from two types. The checks expect plant 2 to repeat plant 0's
        // type and plant 1 to differ.
        generator.plantsToGenerate = 3;
        generator.seedPrefab = seed;
        generator.plantTypes = new[] { bush, wheat };
        generator.fruitsTypes = new[] { apple };
        generator.spawnPositions = Enumerable.Range(0, 3).Select(i => Make("Spawn" + i, scene).transform).ToArray();
        scene.SetActive(true);
        Host.Step(0.02f);

        GeneralParametersPlant[] plants = Plants();
        Assert.Equal(3, plants.Length);
        Assert.Equal(plants[0].name, plants[2].name);
        Assert.NotEqual(plants[0].name, plants[1].name);
        for (int i = 0; i < 3; i++)
        {
            SeedTools genes = plants[i].GetComponent<SeedTools>();
            // Each plant carries a disabled SeedTools naming its own prefab and the only fruit
            // type, apple.
            Assert.False(genes.enabled);
            Assert.Equal(plants[i].name, genes.PlantPrefab.name + "(Clone)");
            Assert.Equal(apple, genes.FruitPrefab);
            // Two fruit per plant, all of the single apple type.
            Assert.Equal(2, plants[i].GetComponentsInChildren<GeneralParametersFruit>().Length);
            AssertGrown(plants[i], generator.spawnPositions[i]);
        }
        // No SeedTools anywhere may remain enabled after germination.
        Assert.DoesNotContain(Object.FindObjectsOfType<SeedTools>(), s => s.enabled);
    }

    [Fact]
    public void BreedingTakesEachPrefabFromAParentAndRunsTheColourRangesFromSeed1ToSeed2()
    {
        // Eight reds run from 0/8 to 7/8. Parent 1 takes colours 0–3 and parent 2 takes colours
        // 4–7, so each range field in a child shows which parent it came from.
        Material[] colours = Enumerable.Range(0, 8).Select(i => Paint(i / 8f, 0f, 0f)).ToArray();
        SeedTools Parent(GameObject plant, GameObject fruit, int first)
        {
            var genes = Make("Parent", scene).AddComponent<SeedTools>();
            genes.PlantPrefab = plant;
            genes.FruitPrefab = fruit;
            genes.plantMaterialRangeFrom = colours[first];
            genes.plantMaterialRangeTo = colours[first + 1];
            genes.fruitMaterialRangeFrom = colours[first + 2];
            genes.fruitMaterialRangeTo = colours[first + 3];
            genes.enabled = false;
            return genes;
        }
        var breeder = Make("Breeder", scene).AddComponent<PlantBreeder>();
        breeder.seed1 = Parent(bush, apple, 0);
        breeder.seed2 = Parent(wheat, flowers, 4);
        breeder.seedPrefab = seed;
        breeder.spawnPoint = Make("Spawn", scene).transform;
        breeder.spawnPoint.position = new Vector3(1f, 2f, 3f);
        scene.SetActive(true);
        Host.Step(0.02f);
        // Together with one seed bred when the scene starts, these 30 calls give the 31 children
        // expected below.
        for (int i = 0; i < 30; i++)
        {
            breeder.Breed(breeder.seed1, breeder.seed2);
        }

        // Filtering by name leaves out the two parents, which are both named Parent.
        SeedTools[] children = Object.FindObjectsOfType<SeedTools>().Where(s => s.name == "Seed(Clone)").ToArray();
        Assert.Equal(31, children.Length);
        Assert.Equal(breeder.spawnPoint.position, children[0].transform.position);
        Assert.Equal(new[] { bush, wheat }, children.Select(c => c.PlantPrefab).Distinct().OrderBy(p => p.name));
        Assert.Equal(new[] { flowers, apple }, children.Select(c => c.FruitPrefab).Distinct().OrderByDescending(p => p.name));
        // A child's plant range runs from one end of seed1's range (colour 0 or 1) to one end of
        // seed2's (colour 4 or 5). Across 31 children both ends are expected to appear. The fruit
        // ranges follow the same pattern with colours 2/3 and 6/7.
        Assert.Equal(colours.Take(2), children.Select(c => c.plantMaterialRangeFrom).Distinct().OrderBy(m => m.color.r));
        Assert.Equal(colours.Skip(4).Take(2), children.Select(c => c.plantMaterialRangeTo).Distinct().OrderBy(m => m.color.r));
        Assert.Equal(colours.Skip(2).Take(2), children.Select(c => c.fruitMaterialRangeFrom).Distinct().OrderBy(m => m.color.r));
        Assert.Equal(colours.Skip(6).Take(2), children.Select(c => c.fruitMaterialRangeTo).Distinct().OrderBy(m => m.color.r));
    }

    [Fact]
    public void SeedsGerminateOnStartOrWhenToldDuringPlay()
    {
        SeedTools Seed(string name)
        {
            var genes = Object.Instantiate(seed).GetComponent<SeedTools>();
            genes.name = name;
            genes.PlantPrefab = bush;
            genes.FruitPrefab = apple;
            return genes;
        }
        // Early germinates on the first step. Late waits until its germinate flag is set.
        Seed("Early").germinateOnStart = true;
        SeedTools late = Seed("Late");
        scene.SetActive(true);
        Host.Step(0.02f);
        Assert.Single(Plants());
        Host.Step(0.02f);
        // Unity's overloaded equality reports destroyed objects as null. So late survives until it
        // is told to germinate and is destroyed once it has.
        Assert.True(late != null);
        late.germinate = true;
        Host.Step(0.02f);
        Assert.Equal(2, Plants().Length);
        Assert.True(late == null);
    }
}
