using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This script manage the behavior of a plant in a bucket
/// </summary>
public class BucketManager : MonoBehaviour
{
    /// <summary>
    /// States only move forward (seed, soil, water, end), with no way back.
    /// </summary>
    enum State
    {
        WaitForSeed,
        WaitForSoil,
        WaitForWater,
        End
    }

    [Header("Grow seed requirements")]
    [Tooltip("Quantity of soil required to consider the seed covered by soil")]
    public int minSoilToCoverSeed = 10;
    [Tooltip("Quantity of water required to consider the soil watered enough")]
    public int minWaterToGrowPlant = 10;
    [Tooltip("Delay (s) between enough water was received and plant growing")]
    public float plantSpawnDelay = 2f;

    [Header("Spawn point for plant in bucket")]
    public GameObject plantSpawnPoint;
    public SoilManager soilManager;
    public AudioSource audioPlantGrowth;
    ParticleSystem particles;

    [Header("Soil template of this bucket")]
    [Tooltip("Used for soil management")]
    public GameObject soilParent;

    State state;

    /// <summary>
    /// Stores the GameObject of the seed in the bucket
    /// </summary>
    GameObject seed;

    /// <summary>
    /// Stores all the soil in the bucket
    /// </summary>
    List<Collider> soilInBucket;

    /// <summary>
    /// Quantity of soil covering the seed
    /// </summary>
    int soilCoveringSeed = 0;

    /// <summary>
    /// Quantity of water detected
    /// </summary>
    int waterReceived = 0;
    /// <summary>
    /// Used to know when the plant obtained the right quantity of soil
    /// </summary>
    int counterSoilMovement = 0;
    /// <summary>
    /// Quantity of soil at the beginning (after seed inserted in bucket)
    /// </summary>
    int soilCount;

    public int GetCounterSoil()
    {
        // Net soil entries minus the child count of soilParent at Awake. With 12 children and 15
        // net entries it returns 3.
        return (this.counterSoilMovement - this.soilCount);
    }

    /// <summary>
    /// Check if seed in bucket
    /// </summary>
    /// <returns> True if seed received else false </returns>
    public bool ReceivedSeed()
    {
        // True only while waiting for soil, so it turns false again once the seed is covered.
        return (state == State.WaitForSoil);
    }
    
    /// <summary>
    /// Check if seed has enough soil cover
    /// </summary>
    /// <returns> True if seed has received enough soil  </returns>
    public bool SeedCovered()
    {
        return (state == State.WaitForWater);
    }

    /// <summary>
    /// Check if seed has received enough water
    /// </summary>
    /// <returns> True if seed has received enough water (and therefore germinated) </returns>
    public bool SeedWatered()
    {
        return (state == State.End);
    }
    
    /// <summary>
    /// Called at script / game object initialisation
    /// </summary>
    void Awake()
    {
        soilInBucket = new List<Collider>();
        // Don't count the soils' GameObject directly attached to the Soil game object template
        soilCount = soilParent.transform.childCount;
        // Searched among the parent's children, so the parent must hold a ParticleSystem with an
        // AudioSource.
        particles = transform.parent.GetComponentInChildren<ParticleSystem>();
        state = State.WaitForSeed;
    }

    /// <summary>
    /// Called when a collider enters the bucket trigger
    /// </summary>
    /// <param name="other"></param>
    private void OnTriggerEnter(Collider other)
    {
        // Counted in every state, before the seed and after the end too.
        if (other.CompareTag("soil"))
        {
            // Augment the increment of soil entering when the soil quits the soil trigger (in OnTriggerExit), it is not working
            // Reason : After the bucket is emptied (after the plant seed was inserted in the bucket),
            // the soil trigger is still triggered but the bucket trigger doesn't receive the events of soil entering and quitting until new soil enters corresponding triggers
            counterSoilMovement++;
        }

        switch (state)
        {
            case State.WaitForSeed:
                // Only the first seed is kept; later seeds are ignored.
                if (other.CompareTag("seed"))
                {
                    seed = other.gameObject;
                    state = State.WaitForSoil;
                }

                break;
            case State.WaitForSoil:
                // Counts entries, not net soil. Leaving is never subtracted, and the same clump
                // re-entering counts again. With minSoilToCoverSeed 10, the tenth entry after the
                // seed moves on.
                if (other.CompareTag("soil"))
                {
                    soilCoveringSeed++;
                }

                if(soilCoveringSeed >= minSoilToCoverSeed)
                {
                    state = State.WaitForWater;
                }

                break;

            // Water that arrived before the seed was covered is not counted.
            case State.WaitForWater:
                if(other.CompareTag("water"))
                {
                    waterReceived++;
                }

                if(waterReceived >= minWaterToGrowPlant)
                {
                    StartCoroutine(StartGermination());
                    // Leaving WaitForWater right away stops later water from starting a second
                    // germination. The coroutine has already started the particles synchronously.
                    state = State.End;
                }

                break;
        }
       
    }

    /// <summary>
    /// soilInBucket is used only to destroy the leftover soil at germination.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        // Need to stay to insure the trigger was triggered
        if (other.CompareTag("soil") && !soilInBucket.Contains(other))
        {
            soilInBucket.Add(other);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // Remove soil from bucket
        if (other.CompareTag("soil") && soilInBucket.Contains(other))
        {
            // Any soil exit lowers the counter, even one whose entry came before a reset or was
            // never seen.
            soilInBucket.Remove(other);
        }

        // Keep track of the amount of soil which left the trigger
        if (other.CompareTag("soil"))
        {
            counterSoilMovement--;
        }
    }

    private void DestroySurroundingSoil()
    {
        // Destroy the soil left in the bucket
        foreach(Collider soil in soilInBucket)
        {            
            // Destroyed soil compares equal to null in Unity, so clumps removed elsewhere are
            // skipped.
            if(soil != null)
            {
                GameObject.Destroy(soil.gameObject);                
            }
        }
    }

    private IEnumerator StartGermination()
    {
        // Particles
        // Plant growing
        particles.Play();
        particles.gameObject.GetComponent<AudioSource>().Play();
        yield return new WaitForSeconds(plantSpawnDelay);

        
       
        DestroySurroundingSoil();
        soilManager.CreateNewBucket(transform.parent);
        // Made kinematic first so the seed stays at the spawn point instead of falling.
        seed.GetComponent<Rigidbody>().isKinematic = true;
        seed.gameObject.transform.position = plantSpawnPoint.transform.position;

        // The returned plant must have a Rigidbody and a Collider in its hierarchy.
        GameObject plant = seed.GetComponent<SeedTools>().Germinate();
        plant.GetComponent<Rigidbody>().useGravity = false;
        plant.GetComponent<Rigidbody>().isKinematic = true;
        plant.GetComponentInChildren<Collider>().isTrigger = false;
        
        // The parent is destroyed next, which also removes this object as its child, so that must
        // stay the last step.
        audioPlantGrowth.Play();

        // Destroy visual effects
        Destroy(transform.parent.gameObject);
    }

    
}
