using UnityEngine;

//this class is responsible for creating any plant from scratch without having a seed needed (see PlantBreeder for that)
public class PlantGenerator : MonoBehaviour
{
    [Header("Plant type to generate")]
    public GameObject[] plantType;

    [Header("Fruit, Flower or other")]
    public GameObject fruitType;

    [Header("Spawn position")]
    public Transform[] spawnPositions;

    // Start is called before the first frame update
    void Start()
    {
        // Only a warning; plant types past the last spawn point are not placed. Plant type i is
        // always placed at spawnPositions[i].
        if (spawnPositions.Length < plantType.Length)
        {
            print("WARNING : not enough spawn points");
        }

        for (int i = 0; i < plantType.Length && i < spawnPositions.Length; i++)
        {
            GeneratePlant(plantType[i], fruitType, spawnPositions[i]);
        }
    }

    /// <summary>
    /// Builds a plant without a seed, using the prefab's own colour ranges. No SeedTools is
    /// attached, so the result carries no genes for breeding. Scale is applied last so the fruit
    /// already attached shrinks with the plant.
    /// </summary>
    public static GameObject GeneratePlant(GameObject plantType, GameObject fruitType, Transform positionReference)
    {
        float randomRotation = Random.Range(0f, 360f);
        GameObject plant = Instantiate(plantType, positionReference.position, Quaternion.AngleAxis(randomRotation, Vector3.up));
        plant.GetComponent<GeneralParametersPlant>().PickAndApplyMaterial_Plant();
        plant.GetComponent<GeneralParametersPlant>().AddOnAnchors(fruitType);
        plant.GetComponent<GeneralParametersPlant>().HideAnchors();
        float scale = Random.Range(plant.GetComponent<GeneralParametersPlant>().plantMinSize, plant.GetComponent<GeneralParametersPlant>().plantMaxSize);
        plant.transform.localScale = new Vector3(scale, scale, scale);

        return plant;
    }
}
