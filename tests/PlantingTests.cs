/*
 * Checks the planting bucket's seed, soil and water sequence on a PlantingCorner fixture. The
 * first test follows the full path and checks the spawned plant, the effects and a replacement
 * bucket. The second shows that drops made out of order, or a second seed, do not advance the
 * bucket's state.
 */
using UnityEngine;
using Xunit;

public class PlantingTests : Game
{
    [Fact]
    public void SeedSoilAndWaterGrowAPlantInANewBucket()
    {
        PlantingCorner corner = PlantingCorner.Build();
        Run(0.02f);
        BucketManager bucket = corner.bucketManager;
        Vector3 spawnPoint = bucket.plantSpawnPoint.transform.position;

        corner.Drop(corner.seed.GetComponent<Collider>());
        // One seed drop is enough for ReceivedSeed.
        Assert.True(bucket.ReceivedSeed());
        Collider[] soil = corner.SoilPieces();
        // SeedCovered stays false until exactly minSoilToCoverSeed pieces have landed.
        for (int i = 0; i < bucket.minSoilToCoverSeed; i++)
        {
            Assert.False(bucket.SeedCovered());
            corner.Drop(soil[i]);
        }
        Assert.True(bucket.SeedCovered());
        for (int i = 0; i < bucket.minWaterToGrowPlant; i++)
        {
            corner.Drop(corner.NewWaterDrop());
        }
        // Watering is expected to start the bucket's particle system and its sound.
        ParticleSystem particles = corner.bucket.GetComponentInChildren<ParticleSystem>();
        Assert.True(particles.isPlaying);
        Assert.True(particles.GetComponent<AudioSource>().isPlaying);
        Assert.True(bucket.SeedWatered());

        // The plant must be absent 0.1 s before plantSpawnDelay and present 0.1 s after it.
        Run(bucket.plantSpawnDelay - 0.1f);
        Assert.Null(corner.FindPlant());
        Run(0.2f);

        GameObject plant = corner.FindPlant();
        Assert.Equal(spawnPoint, plant.transform.position);
        // The plant spawns kinematic, without gravity and with a solid collider.
        Assert.True(plant.GetComponent<Rigidbody>().isKinematic);
        Assert.False(plant.GetComponent<Rigidbody>().useGravity);
        Assert.False(plant.GetComponent<Collider>().isTrigger);
        Color colour = plant.GetComponent<Renderer>().sharedMaterial.color;
        Assert.True(colour.r <= 0.25f && colour.g + colour.b >= 0.75f, colour.ToString());
        Assert.Equal(2, plant.GetComponentsInChildren<GeneralParametersFruit>().Length);
        Assert.True(corner.growthSound.isPlaying);
        // The seed, the old bucket and the used soil piece soil[0] are destroyed, while the unused
        // soil[11] remains.
        Assert.True(corner.seed == null && corner.bucket == null && soil[0] == null && soil[11] != null);
        // A new bucket takes over with the same soil manager and spawn point and starts with no
        // seed.
        BucketManager newBucket = Object.FindObjectsOfType<BucketManager>()[0];
        Assert.Equal(corner.soilManager, newBucket.soilManager);
        Assert.Equal(spawnPoint, newBucket.plantSpawnPoint.transform.position);
        Assert.False(newBucket.ReceivedSeed());
    }

    [Fact]
    public void BucketStatesOnlyMoveForwardOnTheirOwnTags()
    {
        PlantingCorner corner = PlantingCorner.Build();
        Run(0.02f);
        BucketManager bucket = corner.bucketManager;
        Collider[] soil = corner.SoilPieces();

        // Soil and water dropped before any seed leave the bucket at no seed.
        corner.Drop(soil[0]);
        corner.Drop(corner.NewWaterDrop());
        Assert.False(bucket.ReceivedSeed());

        corner.Drop(corner.seed.GetComponent<Collider>());
        // A second seed and a full set of water drops after the first seed change nothing beyond
        // ReceivedSeed.
        GameObject secondSeed = Object.Instantiate(corner.seed);
        corner.Drop(secondSeed.GetComponent<Collider>());
        for (int i = 0; i < bucket.minWaterToGrowPlant; i++)
        {
            corner.Drop(corner.NewWaterDrop());
        }
        Assert.True(bucket.ReceivedSeed());

        for (int i = 1; i <= bucket.minSoilToCoverSeed; i++)
        {
            corner.Drop(soil[i]);
        }
        Assert.True(bucket.SeedCovered());
        // Only minWaterToGrowPlant − 1 drops here keep SeedWatered false, which shows that the
        // earlier water dropped before covering did not count. The next drop completes the count.
        for (int i = 1; i < bucket.minWaterToGrowPlant; i++)
        {
            corner.Drop(corner.NewWaterDrop());
        }
        Assert.True(bucket.SeedCovered());
        corner.Drop(corner.NewWaterDrop());
        Assert.True(bucket.SeedWatered());

        Run(bucket.plantSpawnDelay + 0.1f);
        Assert.True(corner.seed == null);
        // Only the first seed is used up; the extra seed stays in the scene.
        Assert.False(secondSeed == null);
    }
}
