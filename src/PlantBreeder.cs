/*
 * Breeds a new seed from two parent seeds and spawns it at spawnPoint with a random spin. Each
 * gene is taken from one parent by its own fair coin flip. Start runs one breeding with the
 * parents set in the inspector.
 */
using UnityEngine;

public class PlantBreeder : MonoBehaviour
{
    public GameObject seedPrefab;
    public Transform spawnPoint;

    [Header("Plants to breed")]
    public SeedTools seed1;
    public SeedTools seed2;

    //seed tools 1 + seed tools 2 = seed prefab (with seed tools inside)

    // Start is called before the first frame update
    void Start()
    {
        Breed(seed1, seed2);
    }

    public void Breed(SeedTools seed1, SeedTools seed2)
    {
        float randomRotation = Random.Range(0f, 360f);
        // The new seed germinates only if its own SeedTools settings or a caller ask for it.
        GameObject seed = Instantiate(seedPrefab, spawnPoint.position, Quaternion.AngleAxis(randomRotation, Vector3.up));

        //0.50 chance from seed1, 0.50 chance from seed2, 0.50 chance globally

        if (Random.Range(0f, 1f) < 0.5)
        {
            // Plant and fruit prefabs each come whole from one parent, so each of the four
            // pairings has a 25% chance.
            seed.GetComponent<SeedTools>().PlantPrefab = seed1.PlantPrefab;
        }
        else
        {
            seed.GetComponent<SeedTools>().PlantPrefab = seed2.PlantPrefab;
        }

        if (Random.Range(0f, 1f) < 0.5)
        {
            seed.GetComponent<SeedTools>().FruitPrefab = seed1.FruitPrefab;
        }
        else
        {
            seed.GetComponent<SeedTools>().FruitPrefab = seed2.FruitPrefab;
        }

        if (Random.Range(0f, 1f) < 0.5)
        {
            // Colour ranges mix the parents: the child's From is one end of seed1's range and its
            // To is one end of seed2's. With seed1 green to yellow and seed2 red to purple, the
            // child might span yellow to red.
            seed.GetComponentInChildren<SeedTools>().plantMaterialRangeFrom = seed1.GetComponentInChildren<SeedTools>().plantMaterialRangeFrom;
        }
        else
        {
            seed.GetComponentInChildren<SeedTools>().plantMaterialRangeFrom = seed1.GetComponentInChildren<SeedTools>().plantMaterialRangeTo;
        }

        if (Random.Range(0f, 1f) < 0.5)
        {
            seed.GetComponentInChildren<SeedTools>().plantMaterialRangeTo = seed2.GetComponentInChildren<SeedTools>().plantMaterialRangeFrom;
        }
        else
        {
            seed.GetComponentInChildren<SeedTools>().plantMaterialRangeTo = seed2.GetComponentInChildren<SeedTools>().plantMaterialRangeTo;
        }

        if (Random.Range(0f, 1f) < 0.5)
        {
            // Fruit colours follow the same rule: From comes from seed1 and To from seed2.
            seed.GetComponentInChildren<SeedTools>().fruitMaterialRangeFrom = seed1.GetComponentInChildren<SeedTools>().fruitMaterialRangeFrom;
        }
        else
        {
            seed.GetComponentInChildren<SeedTools>().fruitMaterialRangeFrom = seed1.GetComponentInChildren<SeedTools>().fruitMaterialRangeTo;
        }

        if (Random.Range(0f, 1f) < 0.5)
        {
            seed.GetComponentInChildren<SeedTools>().fruitMaterialRangeTo = seed2.GetComponentInChildren<SeedTools>().fruitMaterialRangeFrom;
        }
        else
        {
            seed.GetComponentInChildren<SeedTools>().fruitMaterialRangeTo = seed2.GetComponentInChildren<SeedTools>().fruitMaterialRangeTo;
        }

    }
}
