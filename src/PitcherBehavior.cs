/*
 * Empties a held pitcher while it is tipped. Each frame it is grabbed with its forward axis within
 * 80 degrees of straight down, the child WaterTap is told to generate water, and every
 * waterPerLayer units it reports hide the next visual layer and reset its counter.
 * currentWaterLayer counts hidden layers from index 0 upward, so 0 means full and
 * layersOfWater.Length means empty. Once it is empty while held, the component disables itself,
 * and RefillLayer enables it again and restores one layer from the top index down.
 */
using UnityEngine;

public class PitcherBehavior : MonoBehaviour
{

    private GrabbableObject grabbableComponent;

    //bloc pour la gestion de la source d'eau
    private WaterTap waterTap;
    private float angleOfInterest;
    private Vector3 localForward; 
    private Vector3 localRight;

    public GameObject[] layersOfWater;
    public int currentWaterLayer;
    public int waterPerLayer = 20;
    public bool StartEmpty;

    void Awake()
    {
        grabbableComponent = GetComponent<GrabbableObject>();
        waterTap = GetComponentInChildren<WaterTap>();

        localForward = Vector3.forward;
        localRight = Vector3.right;

        if (StartEmpty)
        {
            foreach (var layer in layersOfWater)
            {
                layer.SetActive(false);
            }
            // Marks every layer as poured, so IsFull is false and RefillLayer restores layers
            // starting from the last index.
            currentWaterLayer = layersOfWater.Length;
            this.enabled = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(grabbableComponent.IsGrabbed() && currentWaterLayer < layersOfWater.Length)
        {   
            
            angleOfInterest = Vector3.Angle(transform.forward, -Vector3.up);
            // Vector3.Angle is never negative, so only the 80-degree limit decides: a level
            // forward axis gives 90 and stops the flow, while tilting it 10 degrees downward gives
            // 80 and starts it.
            if (angleOfInterest >= 0f && angleOfInterest <= 80f)
            {
                waterTap.SetWaterGeneration(true);
                updateWaterLayers();
            }     
            else
            {
                waterTap.SetWaterGeneration(false);
            }       
        }
        else if(!grabbableComponent.IsGrabbed())
        {
            waterTap.SetWaterGeneration(false);
        }
        else if(currentWaterLayer >= layersOfWater.Length)
        {
            waterTap.SetWaterGeneration(false);
            this.enabled = false;
        }



    }

    private void updateWaterLayers()
    {
        if (waterTap.GetWaterCreated() >= waterPerLayer)
        {
            layersOfWater[currentWaterLayer].SetActive(false);
            currentWaterLayer += 1;
            waterTap.restartCounter();
        }

    }

    public bool IsFull()
    {
        return currentWaterLayer == 0;
    }

    public void RefillLayer()
    {
        this.enabled = true;
        if(currentWaterLayer > 0)
        {
            currentWaterLayer -= 1;
            layersOfWater[currentWaterLayer].SetActive(true);
            waterTap.restartCounter();
        }

    }
}
