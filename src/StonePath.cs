/*
 * Moves the player stone by stone along a path whose first and last entries are start zones. While
 * either zone reports the player inside, findDestination picks the neighbouring stone the player
 * faces within 45 degrees, and the matching marker is shown. An arm swing then starts a fade
 * during which the CharacterController is moved to that stone. Free locomotion and hand
 * teleportation are switched off on interior stones and back on at either end. The state stays
 * MovingPlayer while the fade runs, so swings are ignored until the coroutine sets WaitingArmSwing
 * again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class StonePath : MonoBehaviour
{
    public OVRPlayerController player;
    public TeleportationCustom Lhand;
    public TeleportationCustom Rhand;

    private CharacterController character_controller;

    [Tooltip("Including start and end zones")]
    public GameObject[] stonePath;
    /// <summary>
    /// Indexed like stonePath: marker i is shown when stone i is the chosen destination.
    /// </summary>
    public GameObject[] stonePathMarkers;

    [Header("Screen fading parameters")]
    public OVRScreenFade screenFade;
    [Tooltip("Duration of the fade effect")]
    public float fadeDuration = 0.75f;
    [Tooltip("Pause between the fading effects")]
    public float pauseDuration = 0.25f;

    StonePathStart startZone1;
    StonePathStart startZone2;
    ArmSwingDetector swingDetector;
    /// <summary>
    /// -1 means no neighbour is aimed at; it hides every marker and blocks the move.
    /// </summary>
    int destination = -1;
    private float thresholdAngle = 45.0f;

    enum State
    {
        Start,
        End,
        Waiting,
        WaitingArmSwing,
        MovingPlayer
    }

    State state;

    private int positionPlayer; //l'emplacement du joueur sur le chemin
    private AudioSource audioSource;

    public int GetPositionPlayer()
    {
        return positionPlayer;
    }

    /// <summary>
    /// Returns to the first end and to State.Start with no marker shown; StonePathStart calls this
    /// when the player leaves a start zone.
    /// </summary>
    public void Reinitialize()
    {
        positionPlayer = 0;
        destination = -1;
        UpdateMarkerDestination(-1);
        state = State.Start;
    }

    void Start()
    {
        startZone1 = stonePath[0].GetComponent<StonePathStart>();
        startZone2 = stonePath[stonePath.Length-1].GetComponent<StonePathStart>();

        swingDetector = player.GetComponent<ArmSwingDetector>();
        character_controller = player.GetComponentInChildren<CharacterController>();
        audioSource = this.GetComponent<AudioSource>();
    }

    void Update()
    {
        switch (state)
        {
            case State.Start:
                {
                    // If both zones report the player, the second check runs last, so the position
                    // becomes the final index.
                    bool enableArmSwingStart1 = startZone1.IsPlayerAtStartPoint();
                    bool enableArmSwingStart2 = startZone2.IsPlayerAtStartPoint();
                    if (enableArmSwingStart1 == true)
                    {
                        positionPlayer = 0;

                    }
                    if (enableArmSwingStart2 == true)
                    {
                        positionPlayer = stonePath.Length-1;

                    }
                    destination = findDestination();
                    UpdateMarkerDestination(destination);

                    if (enableArmSwingStart1 || enableArmSwingStart2)
                    {
                        state = State.WaitingArmSwing;
                    }
                }
                break;

            case State.End:
                {

                }
                break;
            case State.Waiting:
                {

                }
                break;

            case State.WaitingArmSwing:
                {
                    destination = findDestination();
                    UpdateMarkerDestination(destination);

                    // A swing with no aimed neighbour does nothing; the destination is recomputed
                    // next frame from the current facing.
                    if (swingDetector.IsArmSwinging() && destination != -1)
                    {
                        if ((destination == 0))
                        {
                            player.EnableLinearMovement = true;
                            player.EnableRotation = true;
                            Lhand.enabled = true;
                            Rhand.enabled = true;

                            // Flagging the arrival zone in advance makes its enter and stay
                            // handlers, which act only while the flag is false, skip their setup
                            // when the player lands there.
                            startZone1.SetPlayerAtStartPoint(true);
                        }
                        else if (destination != stonePath.Length-1)
                        {
                            player.EnableLinearMovement = false;
                            player.EnableRotation = false;
                            Lhand.enabled = false;
                            Rhand.enabled = false;

                            startZone1.SetPlayerAtStartPoint(false);
                            startZone2.SetPlayerAtStartPoint(false);
                        }
                        else
                        {
                            player.EnableLinearMovement = true;
                            player.EnableRotation = true;
                            Lhand.enabled = true;
                            Rhand.enabled = true;

                            startZone2.SetPlayerAtStartPoint(true);
                        }
                        StartCoroutine(ScreenFadeAndMove(stonePath[destination].transform.position));
                        // positionPlayer takes the destination now, although the body only moves
                        // after fadeDuration seconds, so StonePathStart's exit check during the
                        // fade already sees the new index.
                        positionPlayer = destination;

                        state = State.MovingPlayer;

                    }
                }
                break;

            case State.MovingPlayer:
                {

                }
                break;
                
            default:
                break;

        }
       
    }

    private void UpdateMarkerDestination(int destination)
    {
        print("destination = "+destination);
        if (destination == -1)
        {
            for (int index = 0; index < stonePathMarkers.Length; index++)
            {
                stonePathMarkers[index].SetActive(false);
            }
        }
        else
        {
            // An index that has no marker, such as one past the end of stonePathMarkers, leaves
            // all markers hidden.
            for (int index = 0; index < stonePathMarkers.Length; index++)
            {
                if (index == destination)
                {
                    stonePathMarkers[index].SetActive(true);
                }
                else
                {
                    stonePathMarkers[index].SetActive(false);
                }


            }

        }
    }
    /// <summary>
    /// Holds the machine in Waiting for waitingTime seconds, during which Update does nothing, then
    /// resumes waiting for a swing.
    /// </summary>
    private IEnumerator WaitAndGoNext(float waitingTime)
    {
        state = State.Waiting;
        yield return new WaitForSeconds(waitingTime);
        state = State.WaitingArmSwing;
        yield return null;
    }

    private IEnumerator ScreenFadeAndMove(Vector3 newPosition)
    {
        StartCoroutine(HapticManager.PlayVibrationBothHands(0.3f, 0.6f, 0.6f));
        audioSource.Play();

        screenFade.fadeTime = fadeDuration;
        screenFade.FadeOut();
        yield return new WaitForSeconds(fadeDuration);

        // An enabled CharacterController overrides direct transform changes, so it is switched off
        // for the jump and back on afterwards.
        character_controller.enabled = false;
        character_controller.transform.position = newPosition;
        character_controller.enabled = true;

        yield return new WaitForSeconds(pauseDuration);

        screenFade.FadeIn();
        // With the defaults, the whole sequence lasts 0.75 + 0.25 + 0.75 + 0.5 = 2.25 seconds
        // before swings are accepted again.
        yield return new WaitForSeconds(fadeDuration + 0.5f);

        audioSource.Stop();

        state = State.WaitingArmSwing;

        yield return null;
    }

    /// <summary>
    /// Compares the player's forward direction with the direction from the current stone to each
    /// neighbour using the full 3D angle, so height differences between stones add to it. Each end
    /// has one neighbour; on an interior stone the one behind is tested first and wins if both are
    /// within thresholdAngle. For example, from stone 3 facing 30 degrees off stone 4 and 120
    /// degrees off stone 2, the result is 4.
    /// </summary>
    private int findDestination()
    {
        if(positionPlayer == 0)
        {
            Transform ahead = stonePath[1].transform;
            float angleAhead = Vector3.Angle(player.transform.forward, ahead.position - stonePath[positionPlayer].transform.position);
            print("angle = " + angleAhead);
            if (angleAhead <= thresholdAngle)
            {
                return 1;
            }
            return -1;
        }
        else if (positionPlayer == stonePath.Length-1)
        {
            Transform behind = stonePath[positionPlayer-1].transform;
            float angleBehind = Vector3.Angle(player.transform.forward, behind.position - stonePath[positionPlayer].transform.position);
            print("angle = " + angleBehind);
            if (angleBehind <= thresholdAngle)
            {
                return positionPlayer - 1;
            }
            return -1;
        }
        else
        {
            Transform behind = stonePath[positionPlayer - 1].transform;
            Transform ahead = stonePath[positionPlayer + 1].transform;
            float angleBehind = Vector3.Angle(player.transform.forward, behind.position - stonePath[positionPlayer].transform.position);
            if (angleBehind <= thresholdAngle)
            {
                return positionPlayer - 1;
            }
            float angleAhead = Vector3.Angle(player.transform.forward, ahead.position - stonePath[positionPlayer].transform.position);
            if (angleAhead <= thresholdAngle)
            {
                return positionPlayer + 1;
            }
            return -1;
        }
         
    }


}
