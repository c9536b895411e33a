/*
 * Runs one full planting cycle on a PlantingCorner and prints the bucket's three flags after each
 * stage. Every drop goes through Drop, and the soil and water counts come from the bucket's own
 * minimums. The host is then stepped past plantSpawnDelay, and the plant, its fruit, the sound and
 * the replacement bucket are printed.
 */
using System;
using StandIn;
using UnityEngine;

/// <summary>
/// Plants a seed the way the game does: the seed, then soil, then water go into the bucket,
/// and plantSpawnDelay later a plant grows in a new bucket.
/// </summary>
public static class Program
{
    const float frame = 0.02f;

    public static void Main()
    {
        PlantingCorner corner = PlantingCorner.Build();
        Host.Step(frame);
        BucketManager bucket = corner.bucketManager;
        Report("start", bucket);

        corner.Drop(corner.seed.GetComponent<Collider>());
        Report("seed in", bucket);

        Collider[] soil = corner.SoilPieces();
        // SoilPieces must return at least minSoilToCoverSeed colliders, or the indexing throws.
        for (int i = 0; i < bucket.minSoilToCoverSeed; i++)
        {
            corner.Drop(soil[i]);
        }
        Report("soil in", bucket);

        for (int i = 0; i < bucket.minWaterToGrowPlant; i++)
        {
            corner.Drop(corner.NewWaterDrop());
        }
        Report("water in", bucket);
        Console.WriteLine("particles playing: " + corner.bucket.GetComponentInChildren<ParticleSystem>().isPlaying);

        // Steps until t exceeds plantSpawnDelay plus one frame; with a 0.1 s delay, t runs 0,
        // 0.02, …, 0.12, about seven steps, give or take one from float rounding.
        for (float t = 0f; t <= bucket.plantSpawnDelay + frame; t += frame)
        {
            Host.Step(frame);
        }

        GameObject plant = corner.FindPlant();
        // Throws if FindPlant returned null.
        Console.WriteLine("plant: " + plant.name);
        Console.WriteLine("plant position: " + plant.transform.position);
        Console.WriteLine("plant scale: " + plant.transform.localScale);
        Console.WriteLine("plant colour: " + plant.GetComponent<Renderer>().sharedMaterial.color);
        foreach (GeneralParametersFruit fruit in plant.GetComponentsInChildren<GeneralParametersFruit>())
        {
            Console.WriteLine("fruit: " + fruit.name + " on " + fruit.transform.parent.name + ", colour " + fruit.GetComponent<Renderer>().sharedMaterial.color);
        }
        Console.WriteLine("growth sound playing: " + corner.growthSound.isPlaying);
        // Prints true only if the engine's Object equality reports the destroyed bucket as null;
        // the reference held in corner.bucket is never reassigned.
        Console.WriteLine("old bucket gone: " + (corner.bucket == null));
        Console.WriteLine("soil left in the bucket destroyed: " + (soil[0] == null));
        // Throws if no BucketManager is found.
        BucketManager newBucket = UnityEngine.Object.FindObjectsOfType<BucketManager>()[0];
        Console.WriteLine("new bucket: " + newBucket.transform.parent.name + " at " + newBucket.transform.parent.position + ", waiting for a seed: " + (!newBucket.ReceivedSeed() && !newBucket.SeedCovered() && !newBucket.SeedWatered()));
    }

    static void Report(string step, BucketManager bucket)
    {
        Console.WriteLine(step + ": ReceivedSeed " + bucket.ReceivedSeed() + ", SeedCovered " + bucket.SeedCovered() + ", SeedWatered " + bucket.SeedWatered());
    }
}
