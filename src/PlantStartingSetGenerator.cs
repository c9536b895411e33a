using UnityEngine;
using System.Linq;

//this class is the same as PlantGenerator but works with a shuffle & draw way of doing it
//To be used in MainScene
public class PlantStartingSetGenerator : MonoBehaviour
{
    [Header("Plants to generate possibilities")]
    public int plantsToGenerate = 2;

    public GameObject seedPrefab;

    public Transform[] spawnPositions;

    [Header("Plant possibilities")]
    public GameObject[] plantTypes;

    public GameObject[] fruitsTypes;

    GameObject[] generatedPlants;

    // One generator for both shuffles: two made back to back can share a time seed and give the
    // same order.
    System.Random rng = new System.Random();

    // Start is called before the first frame update
    void Start()
    {
        // Plants and fruits are shuffled separately, so each plant gets a random pairing.
        GameObject[] plantsToGenerateShuffle = pickPlantFromGivenSet(plantsToGenerate);
        GameObject[] fruitsToGenerateShuffle = pickFruitFromGivenSet(plantsToGenerate);

        generatedPlants = new GameObject[plantsToGenerate];

        if (spawnPositions.Length < plantsToGenerate)
        {
            print("WARNING : not enough spawn points");
        }

        // Stops at the last spawn point when there are too few.
        for (int i = 0; i < plantsToGenerate && i < spawnPositions.Length; i++)
        {
            // Each seed germinates immediately. Germinate destroys the seed object, so
            // generatedPlants holds the seeds, not the plants.
            GameObject seed = Instantiate(seedPrefab, spawnPositions[i].position, spawnPositions[i].rotation);
            SeedTools seedT = seed.GetComponent<SeedTools>();
            seedT.FruitPrefab = fruitsToGenerateShuffle[i];
            seedT.PlantPrefab = plantsToGenerateShuffle[i];
            seed.GetComponent<SeedTools>().Germinate();

            generatedPlants[i] = seed;
        }
    }

    /// <summary>
    /// Ordering by random keys gives a random permutation. It uses System.Random, independent of
    /// UnityEngine.Random.
    /// </summary>
    GameObject[] Shuffle(GameObject[] array)
    {
        array = array.OrderBy(x => rng.Next()).ToArray();
        return array;
    }

    /// <summary>
    /// Draws count entries from the shuffled set, starting again from the front when count exceeds
    /// its length. For example, 3 types and count 5 give a,b,c,a,b. It also leaves plantTypes
    /// stored in the shuffled order.
    /// </summary>
    GameObject[] pickPlantFromGivenSet(int count)
    {
        GameObject[] returnArray = new GameObject[count];
        int i = 0;

        plantTypes = Shuffle(plantTypes);

        while (i < count)
        {
            for (var j = 0; j < plantTypes.Length; j++)
            {
                if (i < count)
                {
                    returnArray[i] = plantTypes[j];
                    i++;
                }
            }
        }

        return returnArray;
    }

    /// <summary>
    /// Same draw as pickPlantFromGivenSet, applied to fruitsTypes.
    /// </summary>
    GameObject[] pickFruitFromGivenSet(int count)
    {
        GameObject[] returnArray = new GameObject[count];
        int i = 0;

        fruitsTypes = Shuffle(fruitsTypes);

        while (i < count)
        {
            for (var j = 0; j < fruitsTypes.Length; j++)
            {
                if (i < count)
                {
                    returnArray[i] = fruitsTypes[j];
                    i++;
                }
            }
        }

        return returnArray;
    }
}
