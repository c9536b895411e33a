/*
 * Changes one object's look with the season: it blends a run of its renderer materials toward the
 * season's set and hides or shows winter-only or summer-only objects. SwitchSeason, called by
 * SeasonsManager, sets visibility and then starts SmoothMaterialTransition with the season's
 * array. Start applies only the serialized season's visibility and does not blend.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class SeasonalRendering : MonoBehaviour
{
    private int materialsToSwitch = 1;
    public bool onlyVisibleInWinter;
    public bool onlyVisibleInSummer;
    public bool growSlowly;
    public int colorPositionInRenderer;
    [SerializeField] Season currentSeason;
    public Material[] SummerMaterial;
    public Material[] SpringMaterial;
    public Material[] WinterMaterial;
    Material[] newMaterials;
    Material[] goalMaterials;
    // Start is called before the first frame update
    void Start()
    {
        // The winter array's length sets how many slots blend, from colorPositionInRenderer on.
        // For example, position 2 with three winter materials blends slots 2, 3 and 4, so each
        // season array needs at least three entries.
        materialsToSwitch = WinterMaterial.Length; 

        if (SpringMaterial.Length == 0)
        {
            SpringMaterial = SummerMaterial;
        }

        UpdateSeasonalObjects(currentSeason);
        newMaterials = new Material[GetComponent<Renderer>().materials.Length];
        goalMaterials = new Material[GetComponent<Renderer>().materials.Length];
        for (int i = 0; i < newMaterials.Length; i++)
        {
            newMaterials[i] = GetComponent<Renderer>().materials[i];
            goalMaterials[i] = new Material(GetComponent<Renderer>().materials[i]); 
        }
        for (int i = colorPositionInRenderer; i < colorPositionInRenderer + materialsToSwitch; i++)
        {
            newMaterials[i] = new Material(GetComponent<Renderer>().materials[i]);
        }

    }


    public void SwitchSeason(Season season)
    {
        currentSeason = season; 

        UpdateSeasonalObjects(season);
        if(season == Season.Winter)
        {
            StartCoroutine(SmoothMaterialTransition(WinterMaterial)); 
        } else if (season == Season.Summer)
        {
            StartCoroutine(SmoothMaterialTransition(SummerMaterial));

        } else if (season == Season.Spring)
        {
            StartCoroutine(SmoothMaterialTransition(SpringMaterial));
        }
    }

    private void UpdateSeasonalObjects(Season s)
    {
        // The winter-only flag is checked first, so when both flags are set the summer-only ones
        // are never reached.
        if(this.onlyVisibleInWinter && s != Season.Winter)
        {
            this.GetComponent<Renderer>().enabled = false;
        } else if (this.onlyVisibleInWinter && s == Season.Winter)
        {
            this.GetComponent<Renderer>().enabled = true;
        }
        else if(onlyVisibleInSummer && s != Season.Summer)
        {
            this.GetComponent<Renderer>().enabled = false;
        } else if (this.onlyVisibleInSummer && s == Season.Summer)
        {
            // A slow plant waits 5 s and then rises over 16 s; any other summer-only object waits
            // 21 s and then appears at once.
            if (this.growSlowly)
            {
                StartCoroutine(GrowPlant(5.0f, 16.0f));
            }
            else
            {
                StartCoroutine(GrowPlant(21.0f, 0.0f));
            }
                this.GetComponent<Renderer>().enabled = true;
        }
    }

    /// <summary>
    /// Sinks the object by its world height and raises it back linearly. For a height of 2 and 16
    /// s, it is 1 below its place after 8 s.
    /// </summary>
    IEnumerator GrowPlant(float delay = 0.0f, float transitionTime = 10f)
    {
        GetComponent<Renderer>().enabled = true;
        float plantHeight = transform.lossyScale.y;
        transform.position -= new Vector3(0, plantHeight, 0);

        Vector3 initialPosition = transform.position;


        float timeElapsed = 0;
        yield return new WaitForSeconds(delay);
        // A zero time would divide by zero below, so the object jumps straight back up.
        if(transitionTime == 0)
        {
            transform.position = initialPosition + new Vector3(0, plantHeight, 0);
            yield return null;
        } else
        {
            while (timeElapsed <= transitionTime)
            {
                float t = timeElapsed / transitionTime;
                transform.position = initialPosition + new Vector3(0, t * plantHeight, 0);

                timeElapsed += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            yield return null; 
        }

        
    }
    /// <summary>
    /// The switched slots get fresh copies, and goalMaterials keeps copies of the starting
    /// materials, so every step lerps from the fixed start toward endMat by t.
    /// </summary>
    IEnumerator SmoothMaterialTransition(Material[] endMat, float transitionTime = 10f)
    {
        if(this.materialsToSwitch == 0)
        {
            yield return null; 
        }
        Material[] newMaterials = new Material[GetComponent<Renderer>().materials.Length];
        Material[] goalMaterials = new Material[GetComponent<Renderer>().materials.Length];
        for (int i = 0; i < newMaterials.Length; i++)
        {
            newMaterials[i] = GetComponent<Renderer>().materials[i];
            goalMaterials[i] = new Material(GetComponent<Renderer>().materials[i]);
        }
        for (int i = colorPositionInRenderer; i < colorPositionInRenderer + materialsToSwitch; i++)
        {
            newMaterials[i] = new Material(GetComponent<Renderer>().materials[i]);
        }


        float timeElapsed = 0;
        while (timeElapsed <= transitionTime)
        {
            float t = timeElapsed / transitionTime;

            for (int i = colorPositionInRenderer, j = 0; i < colorPositionInRenderer + materialsToSwitch; i++, j++)
            {
                newMaterials[i].Lerp(goalMaterials[i], endMat[j], t);
            }

            GetComponent<Renderer>().materials = newMaterials;

            // Each step adds the frame time plus 0.08 and then waits 0.08 s; at 60 fps that is
            // about 0.096 per step, roughly 105 steps over 10 s.
            timeElapsed += Time.deltaTime + 0.08f;
            yield return new WaitForSeconds(0.08f);
        }
        // The end puts the season's own materials into the slots, so the object ends exactly on
        // endMat.
        for (int i = colorPositionInRenderer, j = 0; i < colorPositionInRenderer + materialsToSwitch; i++, j++)
        {
            newMaterials[i] = endMat[j];
        }
        GetComponent<Renderer>().materials = newMaterials;
        yield return null;
    }



}
