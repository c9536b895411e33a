/*
 * Assembles a garden scene entirely in code, setting each component reference by hand, then gives
 * the driver ways to push colliders into the bucket and find what grew. Build keeps the root
 * inactive while it creates the SoilManager, the live bucket, a second bucket under an inactive
 * prefab root, the fruit and plant prefabs and the seed, and activates the root last. Drop,
 * NewWaterDrop and SoilPieces replace physics contact by sending the bucket trigger's messages
 * directly, and FindPlant looks the result up by component.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// The bucket corner of the garden, built in code as the game's scene wires it: a SoilManager with
/// one bucket, the bucket's BucketManager, particles with their sound, top soil and its inactive
/// soil template, a seed carrying SeedTools genes, and a plant and a fruit prefab kept under an
/// inactive prefab root.
/// </summary>
public class PlantingCorner
{
    public GameObject scene;
    public SoilManager soilManager;
    public GameObject bucket;
    public BucketManager bucketManager;
    public AudioSource growthSound;
    public GameObject seed;
    public Material genesFrom;
    public Material genesTo;
    public GameObject plantPrefab;

    /// <summary>
    /// A null parent leaves the new object at the top level.
    /// </summary>
    public static GameObject Make(string name, GameObject parent)
    {
        var go = new GameObject(name);
        if (parent != null)
        {
            go.transform.parent = parent.transform;
        }
        return go;
    }

    /// <summary>
    /// Each call makes a fresh material with only its colour set and alpha 1, so no two callers
    /// share one.
    /// </summary>
    public static Material Paint(float r, float g, float b)
    {
        return new Material { color = new Color(r, g, b) };
    }

    public static PlantingCorner Build()
    {
        var corner = new PlantingCorner();
        corner.scene = new GameObject("Garden");
        corner.scene.SetActive(false);
        GameObject prefabs = Make("Prefabs", corner.scene);
        // Prefabs is switched off on its own object, so the bucket copy, apple and bush under it
        // stay inactive even after the root is activated.
        prefabs.SetActive(false);

        // The SoilManager and its sound must exist before the first BuildBucket call, which copies
        // both fields into the bucket's BucketManager; if they were created later, those
        // references would be null.
        corner.soilManager = Make("SoilManager", corner.scene).AddComponent<SoilManager>();
        corner.growthSound = corner.soilManager.gameObject.AddComponent<AudioSource>();
        corner.bucket = corner.BuildBucket(corner.scene);
        corner.bucket.transform.position = new Vector3(2f, 0f, 1f);
        // includeInactive is true because the scene is still inactive here, and a plain search
        // would skip the BucketTrigger child.
        corner.bucketManager = corner.bucket.GetComponentInChildren<BucketManager>(true);
        corner.soilManager.buckets = new[] { corner.bucket };
        // This second bucket sits under the inactive prefab root and is wired to the same
        // SoilManager and sound as the live one.
        corner.soilManager.bucketPrefab = corner.BuildBucket(prefabs);

        GameObject fruit = Make("Apple", prefabs);
        fruit.tag = "fruit";
        fruit.AddComponent<MeshRenderer>().sharedMaterial = Paint(1f, 0f, 0f);
        fruit.AddComponent<BoxCollider>();
        var fruitParameters = fruit.AddComponent<GeneralParametersFruit>();
        fruitParameters.colorVariationFrom = Paint(1f, 0f, 0f);
        fruitParameters.colorVariationTo = Paint(1f, 1f, 0f);

        corner.plantPrefab = Make("Bush", prefabs);
        corner.plantPrefab.AddComponent<MeshRenderer>().sharedMaterial = Paint(0.5f, 0.5f, 0.5f);
        corner.plantPrefab.AddComponent<Rigidbody>();
        corner.plantPrefab.AddComponent<BoxCollider>().isTrigger = true;
        var plantParameters = corner.plantPrefab.AddComponent<GeneralParametersPlant>();
        plantParameters.colorVariationFrom = Paint(0.5f, 0.5f, 0.5f);
        plantParameters.colorVariationTo = Paint(0.6f, 0.6f, 0.6f);
        // Two child anchors, tagged "fruit" and on layer 6, at local (0, 1, 0) for i = 0 and (0.2,
        // 1, 0) for i = 1.
        for (int i = 0; i < 2; i++)
        {
            GameObject anchor = Make("Anchor" + i, corner.plantPrefab);
            anchor.layer = 6;
            anchor.tag = "fruit";
            anchor.transform.localPosition = new Vector3(0.2f * i, 1f, 0f);
            anchor.AddComponent<MeshRenderer>();
        }

        corner.genesFrom = Paint(0f, 1f, 0f);
        corner.genesTo = Paint(0f, 0f, 1f);
        corner.seed = Make("Seed", corner.scene);
        corner.seed.tag = "seed";
        corner.seed.AddComponent<MeshRenderer>();
        corner.seed.AddComponent<Rigidbody>();
        corner.seed.AddComponent<BoxCollider>();
        var genes = corner.seed.AddComponent<SeedTools>();
        genes.PlantPrefab = corner.plantPrefab;
        genes.FruitPrefab = fruit;
        genes.plantMaterialRangeFrom = corner.genesFrom;
        genes.plantMaterialRangeTo = corner.genesTo;

        corner.scene.SetActive(true);
        return corner;
    }

    /// <summary>
    /// Returns the root, not the manager; it reads this.soilManager and growthSound, so calling it
    /// before both are set wires nulls.
    /// </summary>
    GameObject BuildBucket(GameObject parent)
    {
        GameObject root = Make("Bucket", parent);

        GameObject particles = Make("Particles", root);
        particles.AddComponent<ParticleSystem>();
        particles.AddComponent<AudioSource>();

        GameObject template = Make("SoilTemplate", root);
        // TopSoil's SoilBreakingManager and the BucketManager both receive this one inactive
        // template of 12 soil-tagged pieces.
        template.SetActive(false);
        for (int i = 0; i < 12; i++)
        {
            GameObject piece = Make("Soil" + i, template);
            piece.tag = "soil";
            piece.AddComponent<Rigidbody>();
            piece.AddComponent<BoxCollider>();
        }

        GameObject topSoil = Make("TopSoil", root);
        topSoil.AddComponent<MeshRenderer>();
        topSoil.AddComponent<MeshCollider>();
        var breaker = topSoil.AddComponent<SoilBreakingManager>();
        breaker.audioSource = topSoil.AddComponent<AudioSource>();
        breaker.soilParent = template;

        GameObject spawnPoint = Make("PlantSpawnPoint", root);
        spawnPoint.transform.localPosition = new Vector3(0f, 0.5f, 0f);

        GameObject trigger = Make("BucketTrigger", root);
        trigger.AddComponent<BoxCollider>().isTrigger = true;
        var manager = trigger.AddComponent<BucketManager>();
        manager.soilParent = template;
        manager.plantSpawnPoint = spawnPoint;
        manager.soilManager = soilManager;
        manager.audioPlantGrowth = growthSound;
        return root;
    }

    /// <summary>
    /// The soil pieces of the bucket's current soil, the copy SoilManager made from the template.
    /// </summary>
    public Collider[] SoilPieces()
    {
        // soilParent is read at call time, so this returns colliders under whatever object the
        // field names at that moment; only the first SoilBreakingManager in the bucket is
        // consulted.
        return bucket.GetComponentInChildren<SoilBreakingManager>().soilParent.GetComponentsInChildren<Collider>();
    }

    // What the physics engine does when something falls into the bucket and stays there.
    public void Drop(Collider other)
    {
        // Enter is sent before Stay, so the manager has seen the collider arrive before any stay
        // handling.
        bucketManager.gameObject.SendMessage("OnTriggerEnter", other);
        bucketManager.gameObject.SendMessage("OnTriggerStay", other);
    }

    public Collider NewWaterDrop()
    {
        // Each call creates a new object, so repeated drops are distinct colliders.
        GameObject drop = Make("Water", scene);
        drop.tag = "water";
        return drop.AddComponent<BoxCollider>();
    }

    public GameObject FindPlant()
    {
        // Takes the first match in FindObjectsOfType's order, or null when there is none.
        return Object.FindObjectsOfType<GeneralParametersPlant>().Select(p => p.gameObject).FirstOrDefault();
    }
}
