/*
 * Builds the game's player rig under one inactive root so every component is wired before any of
 * them wakes. The constructor makes the shared templates, the player and both hands, and links
 * each hand's controller, teleport and ray to them and to each other. A test then adds grabbables
 * and calls Activate, sets controller input through Squeeze, and reads the parts back through the
 * public fields and Ray.
 */
using UnityEngine;
using VolumetricLines;

/// <summary>
/// The player rig as the game's scenes wire it: a "Player" with its CharacterController and screen
/// fade, and two hands under a tracking space, each with a HandController, a TeleportationCustom
/// and a child ray (DistanceGrabRaycastManager with its volumetric line). Built inactive so a test
/// can add its parts before Activate.
/// </summary>
public class Rig
{
    public GameObject scene;
    public GameObject player;
    public CharacterController character;
    public OVRScreenFade fade;
    public HandController left;
    public HandController right;
    public GameObject markerValid;
    public GameObject markerInvalid;
    public Color valid = new Color(0f, 1f, 0f);
    public Color invalid = new Color(1f, 0f, 0f);

    public Rig()
    {
        scene = new GameObject("Scene");
        // Keeping the root inactive means no Awake or OnEnable runs on the added scripts until
        // Activate, so every reference set below is already in place when they start.
        scene.SetActive(false);
        GameObject prefabs = PlantingCorner.Make("Prefabs", scene);
        // The Prefabs holder is itself inactive, so the markers and line stay inactive even after
        // Activate.
        prefabs.SetActive(false);
        markerValid = PlantingCorner.Make("MarkerValid", prefabs);
        markerInvalid = PlantingCorner.Make("MarkerInvalid", prefabs);
        GameObject line = PlantingCorner.Make("Line", prefabs);
        line.AddComponent<MeshRenderer>();
        // One line template is handed to both hands' teleports.
        line.AddComponent<VolumetricLineBehavior>();

        player = PlantingCorner.Make("Player", scene);
        player.tag = "Player";
        player.AddComponent<OVRPlayerController>();
        character = player.AddComponent<CharacterController>();
        fade = player.AddComponent<OVRScreenFade>();
        GameObject space = PlantingCorner.Make("TrackingSpace", player);
        left = Hand("LeftHand", HandType.LeftHand, space, line);
        right = Hand("RightHand", HandType.RightHand, space, line);
        // The two controllers point at each other, so each hand can reach the other.
        left.otherHandController = right;
        right.otherHandController = left;
        player.transform.position = new Vector3(0f, 1f, 0f);
        // Set after parenting, this puts the right hand 20 units along x from where the player
        // stands.
        right.transform.position = new Vector3(20f, 1f, 0f);
    }

    HandController Hand(string name, HandType type, GameObject space, GameObject line)
    {
        GameObject hand = PlantingCorner.Make(name, space);
        var controller = hand.AddComponent<HandController>();
        controller.handType = type;
        controller.distanceGrabEnabled = true;
        controller.audioThrowing = hand.GetComponent<AudioSource>();
        var teleport = hand.AddComponent<TeleportationCustom>();
        teleport.handType = type;
        teleport.handGrabbing = controller;
        teleport.referencePoint = hand.transform;
        teleport.markerValid = markerValid;
        teleport.markerInvalid = markerInvalid;
        teleport.lineRenderingType = line;
        teleport.renderingColorValid = valid;
        teleport.renderingColorInvalid = invalid;
        teleport.screenFade = fade;
        teleport.character_controller = character;
        // The controller and teleport reference each other, and the teleport's reference point is
        // the hand's own transform.
        controller.teleportationManager = teleport;
        GameObject ray = PlantingCorner.Make("Ray", hand);
        ray.AddComponent<MeshRenderer>();
        ray.AddComponent<DistanceGrabRaycastManager>();
        PlantingCorner.Make("RayLine", ray).AddComponent<VolumetricLineBehavior>();
        return controller;
    }

    public void Activate() => scene.SetActive(true);

    /// <summary>
    /// The manager sits on the hand's "Ray" child, not on the hand, so this looks through the
    /// children.
    /// </summary>
    public DistanceGrabRaycastManager Ray(HandController hand) => hand.GetComponentInChildren<DistanceGrabRaycastManager>();

    // A grabbable as the game's props are: outline off until a hand is near.
    public GrabbableObject Grabbable(string name, Vector3 position)
    {
        GameObject go = PlantingCorner.Make(name, scene);
        go.transform.position = position;
        go.AddComponent<Rigidbody>();
        // Each grabbable gets a 0.2-unit cube collider and a Rigidbody at the given position.
        go.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.2f);
        var grabbable = go.AddComponent<GrabbableObject>();
        go.GetComponent<Outline>().enabled = false;
        return grabbable;
    }

    // Grip and index of one hand, as the controller reports them.
    public static void Squeeze(HandType hand, float grip, float index)
    {
        // The left hand uses the Primary axes and the right hand the Secondary ones.
        // Squeeze(HandType.RightHand, 1f, 0f) sets SecondaryHandTrigger to 1 and
        // SecondaryIndexTrigger to 0, and those values stay in OVRInput until they are set again
        // or reset.
        bool leftHand = hand == HandType.LeftHand;
        OVRInput.Set(leftHand ? OVRInput.Axis1D.PrimaryHandTrigger : OVRInput.Axis1D.SecondaryHandTrigger, grip);
        OVRInput.Set(leftHand ? OVRInput.Axis1D.PrimaryIndexTrigger : OVRInput.Axis1D.SecondaryIndexTrigger, index);
    }
}
