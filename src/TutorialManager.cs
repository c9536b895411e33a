/*
 * Walks the player through the gardening tutorial as a linear state machine. Each frame the
 * current state polls one condition, such as the shovel being held, the soil top going inactive or
 * the bucket reporting a seed. When it holds, the state hides its tooltip, shows the next one and
 * advances. Three grabbing tooltips sit outside that sequence and disappear the first time their
 * own object is grabbed, in any state. Watering the seed starts a coroutine that, after the
 * bucket's plant delay, shows the harvest tooltip and swaps the garden signpost for the end one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
    public Transform camera;

    public GrabbableObject shovel;
    public GrabbableObject grabbableCrystal;
    public GrabbableObject distanceGrabbableCrystal;
    public GrabbableObject container;
    public GrabbableObject pitcher;

    public GameObject bucket;
    public GameObject tooltip_grab;
    public GameObject tooltip_distanceGrab;
    public GameObject tooltip_container;
    public GameObject tooltip_shovel;
    public GameObject tooltip_breakSoil;
    public GameObject tooltip_dig;
    public GameObject tooltip_seed;
    public GameObject tooltip_coverSeed;
    public GameObject tooltip_pitcher;
    public GameObject tooltip_fillPitcher;
    public GameObject tooltip_waterSeed;
    public GameObject tooltip_harvest;

    public GameObject signpostEnd;
    public GameObject signpostGarden;
    /// <summary>
    /// The object holding the bucket's SoilBreakingManager; it becoming inactive is what counts as
    /// breaking the soil.
    /// </summary>
    private GameObject soilTop;

    private BucketManager bucketManager;

    enum State
    {
        wait_for_shovel_grab,
        wait_for_break_soil,
        wait_for_remove_soil,
        wait_for_seed,
        wait_for_cover_seed,
        wait_for_pitcher,
        wait_for_fill,
        wait_for_water_plant,
        wait_for_germination,
        end
    }

    State state;

    // Start is called before the first frame update
    void Start()
    {
        tooltip_grab.SetActive(true);
        // Every tip is pointed at the camera here, even the ones starting hidden (searched with
        // their inactive children), so they face the player once shown.
        tooltip_grab.GetComponentInChildren<VerticalBillboard>().lookAtTarget = camera;

        tooltip_distanceGrab.SetActive(true);
        tooltip_distanceGrab.GetComponentInChildren<VerticalBillboard>().lookAtTarget = camera;

        tooltip_container.SetActive(true);
        tooltip_container.GetComponentInChildren<VerticalBillboard>().lookAtTarget = camera;

        tooltip_shovel.SetActive(true);
        tooltip_shovel.GetComponentInChildren<VerticalBillboard>().lookAtTarget = camera;

        tooltip_breakSoil.SetActive(false);
        tooltip_breakSoil.GetComponentInChildren<VerticalBillboard>(true).lookAtTarget = camera;


        tooltip_dig.SetActive(false);
        tooltip_dig.GetComponentInChildren<VerticalBillboard>(true).lookAtTarget = camera;

        tooltip_seed.SetActive(false);
        tooltip_seed.GetComponentInChildren<VerticalBillboard>(true).lookAtTarget = camera;

        tooltip_coverSeed.SetActive(false);
        tooltip_coverSeed.GetComponentInChildren<VerticalBillboard>(true).lookAtTarget = camera;


        tooltip_pitcher.SetActive(false);
        tooltip_pitcher.GetComponentInChildren<VerticalBillboard>(true).lookAtTarget = camera;

        tooltip_fillPitcher.SetActive(false);
        tooltip_fillPitcher.GetComponentInChildren<VerticalBillboard>(true).lookAtTarget = camera;

        tooltip_waterSeed.SetActive(false);
        tooltip_waterSeed.GetComponentInChildren<VerticalBillboard>(true).lookAtTarget = camera;

        tooltip_harvest.SetActive(false);
        tooltip_harvest.GetComponentInChildren<VerticalBillboard>(true).lookAtTarget = camera;


        // The end signpost stays hidden until the germination wait has finished.
        signpostEnd.SetActive(false);



        // GetComponentInChildren without the include-inactive flag only finds an active
        // SoilBreakingManager, so the soil top must start active.
        soilTop = bucket.GetComponentInChildren<SoilBreakingManager>().gameObject;

        bucketManager = bucket.GetComponentInChildren<BucketManager>();
        state = State.wait_for_shovel_grab;
    }

    // Update is called once per frame
    void Update()
    {
        // Each of these tips is checked with activeSelf, and nothing here shows it again, so once
        // hidden its grab test stops mattering.
        if(tooltip_container.activeSelf && container.IsGrabbed())
        {
            tooltip_container.SetActive(false);
        }
        if (tooltip_distanceGrab.activeSelf && distanceGrabbableCrystal.IsGrabbed())
        {
            tooltip_distanceGrab.SetActive(false);
        }
        if (tooltip_grab.activeSelf && grabbableCrystal.IsGrabbed())
        {
            tooltip_grab.SetActive(false);
        }

        // Only one state runs per frame, so at most one step advances each Update.
        switch (state)
        {
            case State.wait_for_shovel_grab:
                {
                    if (shovel.IsGrabbed())
                    {
                        tooltip_shovel.SetActive(false);
                        tooltip_breakSoil.SetActive(true);
                        state = State.wait_for_break_soil;
                    }
                }
                break;

            case State.wait_for_break_soil:
                {
                    if(soilTop.active == false)
                    {
                        tooltip_breakSoil.SetActive(false);
                        tooltip_dig.SetActive(true); 
                        state = State.wait_for_remove_soil;
                    }
                }
                break;

            case State.wait_for_remove_soil:
                {
                    // Moves on once the bucket's soil counter has dropped to -10 or lower; a
                    // counter at -9 keeps waiting, and -10 advances.
                    if(bucketManager.GetCounterSoil() <= -10)
                    {
                        tooltip_dig.SetActive(false);
                        tooltip_seed.SetActive(true);
                        state = State.wait_for_seed;
                    }
                }
                break;

            // ReceivedSeed, SeedCovered and SeedWatered are polled only in their own states, so a
            // step done early is still recognised when its state comes up, as long as the bucket
            // keeps reporting it.
            case State.wait_for_seed:
                {
                    if (bucketManager.ReceivedSeed())
                    {
                        tooltip_seed.SetActive(false);
                        tooltip_coverSeed.SetActive(true);
                        state = State.wait_for_cover_seed;
                    }
                }
                break;

            case State.wait_for_cover_seed:
                {
                    if (bucketManager.SeedCovered())
                    {
                        tooltip_coverSeed.SetActive(false);
                        tooltip_pitcher.SetActive(true);
                        state = State.wait_for_pitcher;
                    }
                }
                break;


            case State.wait_for_pitcher:
                {
                    // Grabbing the pitcher before the earlier steps are done does not count; it
                    // must be held while this state is current.
                    if (pitcher.IsGrabbed())
                    {
                        tooltip_pitcher.SetActive(false);
                        tooltip_fillPitcher.SetActive(true);
                        state = State.wait_for_fill;
                    }
                }
                break;

            case State.wait_for_fill:
                {
                    // PitcherBehavior disables itself when it starts empty or is poured dry while
                    // held, and RefillLayer enables it again. This check therefore passes once the
                    // pitcher has been refilled, or at once if it never ran dry.
                    if (pitcher.GetComponent<PitcherBehavior>().enabled)
                    {
                        tooltip_fillPitcher.SetActive(false);
                        tooltip_waterSeed.SetActive(true);
                        state = State.wait_for_water_plant;
                    }
                }
                break;

            case State.wait_for_water_plant:
                {
                    if (bucketManager.SeedWatered())
                    {
                        
                        tooltip_waterSeed.SetActive(false);
                        StartCoroutine(WaitGermination());
                        // State.end has no case, so afterwards Update only keeps handling the
                        // three grab tips.
                        state = State.end;

                    }
                }break;

        }

    }

    private IEnumerator WaitGermination()
    {
        // Waits the bucket's plantSpawnDelay in seconds before revealing the harvest tip.
        yield return new WaitForSeconds(bucketManager.plantSpawnDelay);
        tooltip_harvest.SetActive(true);
        
        signpostGarden.SetActive(false);
        signpostEnd.SetActive(true);
    }
}
