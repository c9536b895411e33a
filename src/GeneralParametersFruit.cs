/*
 * Holds a fruit's type and size settings and gives its active MeshRenderers random colors between
 * two materials. PickAndApplyMaterial_Fruit picks the material pair and then one of three ways to
 * apply it. RandomMaterial chooses only the color. AddShine and RandomMaterialComplete blend
 * emission and specular colors, but only when a material has the _EMISSION keyword on.
 */
using UnityEngine;


#region Handle Enum
public enum FruitType
{
    Pumpkin,
    Sunflower,
    WoolBall,
    Olive
}
#endregion

public class GeneralParametersFruit : MonoBehaviour
{
    public FruitType fruitType;
    public GameObject equivalentForCropPlant;
    public float minSize = 0.02f;
    public float maxSize = 0.1f;
    public bool usesTexturedMaterial;
    public bool multipleLayersOfSameMaterial;

    public Material material;
    public Material colorVariationFrom;
    public Material colorVariationTo;

    #region For type Fruit
    public void PickAndApplyMaterial_Fruit(Material mat1=null, Material mat2=null)
    {
        Material _mat1;
        Material _mat2;

        // The arguments are used only as a pair; if either is null, both come from the
        // colorVariation fields.
        if(mat1 != null && mat2 != null)
        {
            _mat1 = mat1;
            _mat2 = mat2;
        }
        else
        {
            _mat1 = this.colorVariationFrom;
            _mat2 = this.colorVariationTo;
        }

        // Without a complete pair nothing is changed and the renderers keep their current
        // materials.
        if (_mat1 != null && _mat2 != null)
        {
            // The false argument skips inactive children, so they keep their old material.
            MeshRenderer[] meshRenderers = this.GetComponentsInChildren<MeshRenderer>(false);

            if (this.usesTexturedMaterial)
            {
                // Copying material keeps the referenced material unchanged; only the color of
                // RandomMaterial's result is used, and the emission is blended onto this copy.
                Material newMat = new Material(this.material);
                newMat.color = this.RandomMaterial(_mat1, _mat2).color;
                this.AddShine(newMat, _mat1, _mat2);
                foreach (MeshRenderer mr in meshRenderers)
                {
                    mr.material = newMat;
                }

            }
            else if(this.multipleLayersOfSameMaterial)
            {
                // One random material is shared by all renderers so the layers match, and it
                // replaces material for later reads.
                Material newMat = this.RandomMaterialComplete(_mat1, _mat2);
                foreach (MeshRenderer mr in meshRenderers)
                {
                    mr.material = newMat;
                }
                this.material = newMat;
            }
            else
            {
                foreach(MeshRenderer mr in meshRenderers)
                {
                    // Each renderer gets its own random draw, so the parts of one fruit can differ
                    // in color.
                    mr.material = this.RandomMaterialComplete(_mat1, _mat2);
                }                
            }

            
        }
    }

    /// <summary>
    /// Returns a copy of mat1 with a random color. Traced: half the time the first test fails and
    /// the color is a plain blend; otherwise 0.25 of that half (12.5% overall) lightens mat1, 0.75
    /// times 0.25 of it (about 9.4%) lightens mat2, and the rest blends the two, so a plain blend
    /// comes out about 78% of the time.
    /// </summary>
    Material RandomMaterial(Material mat1, Material mat2)
    {
        // Always lerp from one to another
        Material newMat = new Material(mat1);
        // One chance over 2 to have a unique color
        if (Random.Range(0f, 1f) < 0.5f)
        {
            // One chance over 4 to have a light color - the first color towards the white
            if(Random.Range(0f, 1f) < 0.25f)
            {
                // A fraction of 0 keeps mat1's color and 1 gives pure white.
                newMat.color = Color.Lerp(mat1.color, Color.white, Random.Range(0f, 1f));
            }
            // Otherwise one chance over 4 to have the second color towards the white
            else if(Random.Range(0f, 1f) > 0.75f)
            {
                newMat.color = Color.Lerp(mat2.color, Color.white, Random.Range(0f, 1f));
            }
            // Otherwise a regular color
            else
            {
                newMat.color = Color.Lerp(mat1.color, mat2.color, Random.Range(0f, 1f));
            }
        }
        // One chance over 2 to have a mix of colors
        else
        {
            newMat.color = Color.Lerp(mat1.color, mat2.color, Random.Range(0f, 1f));
        }

        return newMat;
    }
    void AddShine(Material material, Material mat1, Material mat2)
    {
        // Emission and specular each use their own random fraction, so they are not blended by the
        // same amount; if neither material emits, nothing is set.
        if (mat1.IsKeywordEnabled("_EMISSION") && mat2.IsKeywordEnabled("_EMISSION"))
        {
            material.SetColor("_EmissionColor", Color.Lerp(mat1.GetColor("_EmissionColor"), mat2.GetColor("_EmissionColor"), Random.Range(0f, 1f)));
            material.SetColor("_SpecColor", Color.Lerp(mat1.GetColor("_SpecColor"), mat2.GetColor("_SpecColor"), Random.Range(0f, 1f)));
        }
        else if (mat1.IsKeywordEnabled("_EMISSION"))
        {
            // When only one material emits, its emission and specular colors are blended toward
            // the other material's base _Color.
            material.SetColor("_EmissionColor", Color.Lerp(mat1.GetColor("_EmissionColor"), mat2.GetColor("_Color"), Random.Range(0f, 1f)));
            material.SetColor("_SpecColor", Color.Lerp(mat1.GetColor("_SpecColor"), mat2.GetColor("_Color"), Random.Range(0f, 1f)));
        }
        else if (mat2.IsKeywordEnabled("_EMISSION"))
        {
            material.SetColor("_EmissionColor", Color.Lerp(mat2.GetColor("_EmissionColor"), mat1.GetColor("_Color"), Random.Range(0f, 1f)));
            material.SetColor("_SpecColor", Color.Lerp(mat2.GetColor("_SpecColor"), mat1.GetColor("_Color"), Random.Range(0f, 1f)));
        }
    }

    
    /// <summary>
    /// Starts from a copy of whichever material emits, picks between them at random when both emit,
    /// and keeps the copy of mat1 when neither does.
    /// </summary>
    Material RandomMaterialComplete(Material mat1, Material mat2)
    {
        // Always lerp from one to another
        Material newMat = new Material(mat1);

        if (mat1.IsKeywordEnabled("_EMISSION") && mat2.IsKeywordEnabled("_EMISSION"))
        {
            if (Random.Range(0f, 1f) < 0.5f)
            {
                newMat = new Material(mat1);
            }
            else
            {
                newMat = new Material(mat2);
            }

            newMat.SetColor("_EmissionColor", Color.Lerp(mat1.GetColor("_EmissionColor"), mat2.GetColor("_EmissionColor"), Random.Range(0f, 1f)));
            newMat.SetColor("_SpecColor", Color.Lerp(mat1.GetColor("_SpecColor"), mat2.GetColor("_SpecColor"), Random.Range(0f, 1f)));
        }
        else if (mat1.IsKeywordEnabled("_EMISSION"))
        {
            newMat = new Material(mat1);
            newMat.SetColor("_EmissionColor", Color.Lerp(mat1.GetColor("_EmissionColor"), mat2.GetColor("_Color"), Random.Range(0f, 1f)));
            newMat.SetColor("_SpecColor", Color.Lerp(mat1.GetColor("_SpecColor"), mat2.GetColor("_Color"), Random.Range(0f, 1f)));
            print(mat1.GetColor("_EmissionColor").ToString() + "  " + mat2.GetColor("_Color").ToString() + "  " + newMat.GetColor("_EmissionColor").ToString());
        }
        else if (mat2.IsKeywordEnabled("_EMISSION"))
        {
            newMat = new Material(mat2);
            newMat.SetColor("_EmissionColor", Color.Lerp(mat2.GetColor("_EmissionColor"), mat1.GetColor("_Color"), Random.Range(0f, 1f)));
            newMat.SetColor("_SpecColor", Color.Lerp(mat2.GetColor("_SpecColor"), mat1.GetColor("_Color"), Random.Range(0f, 1f)));
        }
        // Whatever base was chosen, the main color is replaced by RandomMaterial's random color,
        // so only the shader settings and emission come from the chosen copy.
        newMat.color = RandomMaterial(mat1, mat2).color;
        return newMat;
    }
    #endregion
}
