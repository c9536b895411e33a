/*
 * Sets up a spawned plant. Awake gathers the renderers on layer 6 as attachment anchors.
 * PickAndApplyMaterial_Plant tints the other active renderers with a random colour drawn between
 * two materials. AddOnAnchors puts a randomly spun and sized copy of a prefab on each anchor that
 * matches it, and HideAnchors then makes the anchor markers invisible. Callers use that order, and
 * Awake fills the anchor list during Instantiate, so the calls work right after spawning.
 */
using System.Collections.Generic;
using UnityEngine;

#region Handle Enum
/// <summary>
/// Picks the multi-slot colouring rule in PickAndApplyMaterial_Plant and the prefab swap in
/// AddOnAnchors.
/// </summary>
public enum PlantType
{
    Bush,
    Crops,
    Twig1
}
#endregion

public class GeneralParametersPlant : MonoBehaviour
{
    public float plantMinSize = 0.02f;
    public float plantMaxSize = 0.1f;

    /// <summary>
    /// Plant-wide bounds for attached items. AddOnAnchors narrows them with the prefab's own
    /// minSize and maxSize: 0.01–0.05 here and 0.03–0.08 on the fruit give 0.03–0.05.
    /// </summary>
    public float fruitMinSize = 0.01f;
    public float fruitMaxSize = 0.05f;

    public PlantType plantType;

    public Material material;
    public Material colorVariationFrom;
    public Material colorVariationTo;

    /// <summary>
    /// The anchor renderers are only hidden, never removed, because placed items are parented to
    /// them.
    /// </summary>
    List<MeshRenderer> anchorsRenderer;

    private void Awake()
    {
        FetchAnchors();
    }

    public void HideAnchors()
    {
        foreach (MeshRenderer anchor in anchorsRenderer)
        {
            anchor.enabled = false;
        }
    }

    void FetchAnchors()
    {
        anchorsRenderer = new List<MeshRenderer>();
        MeshRenderer[] rends = GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer renderer in rends)
        {
            if (renderer.gameObject.layer == 6)
            {
                anchorsRenderer.Add(renderer);
            }
        }
    }

    public void AddOnAnchors(GameObject prefab, Material mat1 = null, Material mat2 = null)
    {
        float finalMin = Mathf.Max(fruitMinSize, prefab.GetComponent<GeneralParametersFruit>().minSize);
        float finalMax = Mathf.Min(fruitMaxSize, prefab.GetComponent<GeneralParametersFruit>().maxSize);

        // Only warns; placement still goes ahead with the crossed bounds.
        if (finalMin >= finalMax)
        {
            print("WARNING : fruit size restritions colliding for " + prefab.name + " + " + name);
        }

        foreach (MeshRenderer anchor in anchorsRenderer)
        {
            // A fruit skips flower anchors, and sweets or flowers skip fruit anchors; a prefab
            // with any other tag is placed nowhere.
            if ((prefab.CompareTag("fruit") && !anchor.CompareTag("flower")) ||
                (prefab.CompareTag("sweets") && !anchor.CompareTag("fruit")) ||
                (prefab.CompareTag("flower") && !anchor.CompareTag("fruit")))
            {
                float randomRotation = Random.Range(0f, 360f);

                // The swap stays in prefab for every later anchor, so their tag checks use the
                // replacement, while the size bounds stay those of the original prefab.
                if (plantType == PlantType.Crops && prefab.name == "SmallFlowers")
                {
                    //replace by small apple
                    prefab = prefab.GetComponent<GeneralParametersFruit>().equivalentForCropPlant;
                }

                GameObject child = Instantiate(prefab, anchor.transform.position, anchor.transform.rotation * Quaternion.AngleAxis(randomRotation, Vector3.up));

                child.GetComponent<GeneralParametersFruit>().PickAndApplyMaterial_Fruit(mat1, mat2);

                float randomScale = Random.Range(finalMin, finalMax);

                child.transform.localScale = new Vector3(randomScale, randomScale, randomScale);
                // Scale is set before parenting, and parenting keeps the world size; after that
                // the item moves with the plant.
                child.transform.parent = anchor.transform;

                // Shifts a fruit along the anchor's local y by 45% of its collider height times
                // its scale: down below a fruit anchor, up above any other.
                if (prefab.CompareTag("fruit"))
                {
                    if (anchor.CompareTag("fruit"))
                    {
                        child.transform.localPosition += new Vector3(0, child.GetComponent<BoxCollider>().size.y * child.transform.localScale.y * -0.45f, 0);
                    }
                    else
                    {
                        child.transform.localPosition += new Vector3(0, child.GetComponent<BoxCollider>().size.y * child.transform.localScale.y * 0.45f, 0);
                    }
                }

            }
        }
    }

    public void PickAndApplyMaterial_Plant(Material mat1 = null, Material mat2 = null)
    {
        //Random variation within the plant type material range
        Material rangeFrom;
        Material rangeTo;

        // Both materials must be given; with only one, the inspector range is used.
        if (mat1 != null && mat2 != null)
        {
            rangeFrom = mat1;
            rangeTo = mat2;
        }
        else
        {
            rangeFrom = colorVariationFrom;
            rangeTo = colorVariationTo;
        }

        Material randomMat = RandomPlantMaterial(rangeFrom, rangeTo);

        // Inactive renderers are left untouched.
        MeshRenderer[] rends = GetComponentsInChildren<MeshRenderer>(false);
        foreach (MeshRenderer r in rends)
        {
            if (r.gameObject.layer != 6)
            { //not anchor layer
                // Multi-slot Twig1 renderers keep slot 0. Slot 1 gets the shared colour and slot 2,
                // where there is one, an independent draw.
                if (plantType == PlantType.Twig1 && r.materials.Length > 1)
                {
                    r.materials[1].color = randomMat.color;
                    if (r.materials.Length > 2)
                    {
                        r.materials[2].color = RandomPlantMaterial(rangeFrom, rangeTo).color;
                    }
                }
                else
                {
                    r.material = randomMat;
                }
            }
        }

        material = randomMat;
    }

    Material RandomPlantMaterial(Material mat1, Material mat2)
    {
        // Copies mat1, so the shared asset is not changed and the result keeps mat1's other
        // properties.
        Material deepCopyMat = new Material(mat1);

        //Random mix between material 1 and 2
        if (Random.Range(0f, 1f) < 0.5f)
        {
            //small chance of mix with base color
            if (Random.Range(0f, 1f) < 0.25f)
            {
                // Overall odds are a plain blend 78.125%, mat1 paled toward white by up to a
                // quarter 12.5%, and mat2 paled the same way 9.375%, since the second test is a
                // fresh draw reached only when the first fails.
                deepCopyMat.color = Color.Lerp(mat1.color, Color.white, Random.Range(0f, 0.25f));
            }
            else if (Random.Range(0f, 1f) > 0.75f)
            {
                deepCopyMat.color = Color.Lerp(mat2.color, Color.white, Random.Range(0f, 0.25f));
            }
            else
            {
                deepCopyMat.color = Color.Lerp(mat1.color, mat2.color, Random.Range(0f, 1f));
            }
        }
        else
        {
            deepCopyMat.color = Color.Lerp(mat1.color, mat2.color, Random.Range(0f, 1f));
        }

        return deepCopyMat;
    }

}
