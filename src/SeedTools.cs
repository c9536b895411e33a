/*
 * Holds a plant's genes, its plant and fruit prefabs and two colour ranges, and turns a seed into
 * a grown plant. Germinate runs at Start, when germinate is ticked in the inspector, or on a
 * direct call. It builds the plant through GeneralParametersPlant, copies the genes onto a
 * disabled SeedTools on the plant, and destroys the seed.
 */
using UnityEngine;

public class SeedTools : MonoBehaviour
{
    [Header("Plant type")]
    [Tooltip("Bush, crop, twig, ...")]
    public GameObject PlantPrefab;

    [Tooltip("leaves color")]
    public Material plantMaterialRangeFrom;

    [Tooltip("leaves color")]
    public Material plantMaterialRangeTo;

    [Header("Fruit type")]
    [Tooltip("Fruit, flower, ...")]
    public GameObject FruitPrefab;

    [Tooltip("fruit color")]
    public Material fruitMaterialRangeFrom;

    [Tooltip("fruit color")]
    public Material fruitMaterialRangeTo;

    Collider seedCollider;

    [Header("Debug Tools")]
    public bool germinate;

    public bool germinateOnStart;

    /// <summary>
    /// The collider is cached in Awake, so Germinate also works when called right after
    /// Instantiate, before Start.
    /// </summary>
    private void Awake()
    {
        seedCollider = GetComponent<Collider>();
    }

    // Start is called before the first frame update
    void Start()
    {
        if (germinateOnStart)
        {
            Germinate();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (germinate)  //for easy debug
        {
            Germinate();
            // Destroy takes effect at the end of the frame, so clearing the flag still runs.
            germinate = false;
        }
    }

    public GameObject Germinate()
    {
        // For the rest of its last frame the seed is hidden and no longer falls or blocks
        // anything.
        seedCollider.isTrigger = true;
        transform.GetComponent<MeshRenderer>().enabled = false;
        transform.GetComponent<Rigidbody>().isKinematic = true;

        GameObject newPlantItSelf;
        //generate plantprefab on seed
        float randomRotation = Random.Range(0f, 360f);
        newPlantItSelf = Instantiate(PlantPrefab, transform.position, Quaternion.AngleAxis(randomRotation, Vector3.up));
        newPlantItSelf.GetComponent<GeneralParametersPlant>().PickAndApplyMaterial_Plant(plantMaterialRangeFrom, plantMaterialRangeTo);
        newPlantItSelf.GetComponent<GeneralParametersPlant>().AddOnAnchors(FruitPrefab, fruitMaterialRangeFrom, fruitMaterialRangeTo);
        newPlantItSelf.GetComponent<GeneralParametersPlant>().HideAnchors();
        float scale = Random.Range(newPlantItSelf.GetComponent<GeneralParametersPlant>().plantMinSize, newPlantItSelf.GetComponent<GeneralParametersPlant>().plantMaxSize);
        newPlantItSelf.transform.localScale = new Vector3(scale, scale, scale);

        //Inherit genetics
        newPlantItSelf.AddComponent<SeedTools>();
        newPlantItSelf.GetComponent<SeedTools>().PlantPrefab = PlantPrefab;
        newPlantItSelf.GetComponent<SeedTools>().plantMaterialRangeFrom = plantMaterialRangeFrom;
        newPlantItSelf.GetComponent<SeedTools>().plantMaterialRangeTo = plantMaterialRangeTo;
        newPlantItSelf.GetComponent<SeedTools>().FruitPrefab = FruitPrefab;
        newPlantItSelf.GetComponent<SeedTools>().fruitMaterialRangeFrom = fruitMaterialRangeFrom;
        newPlantItSelf.GetComponent<SeedTools>().fruitMaterialRangeTo = fruitMaterialRangeTo;
        // Disabled so its Start and Update never run; this copy only stores the genes.
        newPlantItSelf.GetComponent<SeedTools>().enabled = false;

        //finally, destroy "seed"
        Destroy(gameObject);

        // The plant outlives the seed, so callers receive a valid object.
        return newPlantItSelf;
    }
}
