/*
 * Builds every level object in the constructor under the rig's scene and wires each component's
 * references to the others, so nothing runs until Activate switches the rig on. Tests reach the
 * parts through the public fields and use Hold to put a prop in a hand by the same touch and
 * squeeze a player would make. Host.Reset followed by a new MainLevel is how the golem tests
 * simulate a reload.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// The main level as its scene wires it, around the player rig: the fire pit and two silex stones,
/// the torch and its lighter, golem and gem ice, the golem (eye sockets, gems, mouth, flowers),
/// fruit, the seasons with their lights, music, snow and seasonal objects, and a disabled
/// SoilManager. Built inactive; Activate turns it on.
/// </summary>
public class MainLevel
{
    public readonly Rig rig = new Rig();
    public SilexDetection fire;
    public SilexCollision[] silex;
    public TorchLightning lighter;
    public GrabbableObject torch;
    public MeltingIce[] ice;
    public GolemEvents golem;
    public EyeSnap[] sockets;
    public GrabbableObject[] gems;
    public MouthGolem mouth;
    public GrabbableObject[] fruit;
    public SeasonsManager seasons;
    public SoilManager soilManager;
    public SeasonalRendering tree;
    public SeasonalRendering snowman;
    public SeasonalRendering grass;
    /// <summary>
    /// Winter, spring and summer leaf colours, in that order; the tree's leaves start with the
    /// winter one.
    /// </summary>
    public Material[] treeColours = { PlantingCorner.Paint(1f, 1f, 1f), PlantingCorner.Paint(0f, 1f, 0f), PlantingCorner.Paint(0f, 0.5f, 0f) };

    GameObject Make(string name, GameObject parent = null) => PlantingCorner.Make(name, parent ?? rig.scene);

    GrabbableObject Prop(string name, string tag)
    {
        // Props start at the origin; Hold moves one to its own spot before each grab.
        GrabbableObject prop = rig.Grabbable(name, Vector3.zero);
        prop.tag = tag;
        return prop;
    }

    T Child<T>(GameObject parent, string name) where T : Component => Make(name, parent).AddComponent<T>();

    public MainLevel()
    {
        GameObject pit = Make("FirePit");
        fire = Child<SilexDetection>(pit, "Detection");
        fire.gameObject.AddComponent<AudioSource>();
        Child<Light>(pit, "FireLight").enabled = false;
        Child<ParticleSystem>(pit, "Flames").gameObject.AddComponent<AudioSource>();
        // Both stones report to the same SilexDetection and share a speed threshold of 1.
        silex = new[] { Prop("Silex1", "Silex"), Prop("Silex2", "Silex") }.Select(s => s.gameObject.AddComponent<SilexCollision>()).ToArray();
        foreach (SilexCollision stone in silex)
        {
            stone.fire = fire;
            stone.speedThreshold = 1f;
        }

        lighter = Make("Lighter").AddComponent<TorchLightning>();
        lighter.gameObject.AddComponent<AudioSource>();
        torch = Prop("Torch", "Torch");
        Child<Light>(torch.gameObject, "TorchLight").enabled = false;
        Child<ParticleSystem>(torch.gameObject, "TorchFlames");
        // The order matters: two golem blocks, then two gem blocks, which HelpNoteTests splits
        // with Take(2) and Skip(2).
        ice = new[] { MeltingIce.IceType.golemIce, MeltingIce.IceType.golemIce, MeltingIce.IceType.gemIce, MeltingIce.IceType.gemIce }.Select(type =>
        {
            var block = Make("Ice").AddComponent<MeltingIce>();
            block.icetype = type;
            block.gameObject.AddComponent<MeshRenderer>().sharedMaterial = PlantingCorner.Paint(0.8f, 0.9f, 1f);
            block.gameObject.AddComponent<AudioSource>();
            return block;
        }).ToArray();

        GameObject body = Make("Golem");
        golem = Child<GolemEvents>(body, "Body");
        golem.gameObject.AddComponent<SkinnedMeshRenderer>().sharedMaterial = PlantingCorner.Paint(0.5f, 0.5f, 0.5f);
        golem.gameObject.AddComponent<AudioSource>();
        golem.eyesTurnsOn = new AudioClip();
        golem.rockPush = new AudioClip();
        golem.brightMaterial = PlantingCorner.Paint(1f, 1f, 0.5f);
        golem.winterToSpringParticles = Child<ParticleSystem>(body, "SpringParticles");
        sockets = new[] { "EyeL", "EyeR" }.Select(n => Child<EyeSnap>(body, n)).ToArray();
        // Each socket gets its own sound and a hidden eye mesh, and eyesRenderers keeps socket
        // order, so eyesRenderers[0] belongs to EyeL.
        golem.eyesRenderers = sockets.Select(s =>
        {
            s.gameObject.AddComponent<AudioSource>();
            var eye = Child<MeshRenderer>(s.gameObject, "EyeMesh");
            eye.enabled = false;
            return (Renderer)eye;
        }).ToArray();
        gems = new[] { Prop("Gem1", "GolemEye"), Prop("Gem2", "GolemEye") };
        foreach (GrabbableObject gem in gems)
        {
            // This sparkles object is the one GolemTests expects destroyed once its gem is
            // socketed; the manager is given both hands.
            var sparkle = gem.gameObject.AddComponent<particlesManager>();
            sparkle.particles = Make("Sparkles");
            sparkle.handL = rig.left;
            sparkle.handR = rig.right;
        }
        mouth = Child<MouthGolem>(body, "Mouth");
        mouth.gameObject.AddComponent<AudioSource>();
        // With fruitsNeeded at 2, the third fruit is left over once the golem is fed.
        mouth.fruitsNeeded = 2;
        mouth.handL = rig.left;
        mouth.handR = rig.right;
        golem.mouthGolem = mouth.gameObject;
        // The golem tests compare only the y of this open position, 0.5 below the closed one.
        golem.mouthOpenLocalPosition = new Vector3(0f, -0.5f, 0f);
        golem.flowersParent = Make("Flowers", body);
        for (int i = 1; i <= 3; i++)
        {
            // Flowers start at scales 1, 2 and 3; GolemTests expects zero after the first frame
            // and these sizes again in summer.
            Make("Flower", golem.flowersParent).transform.localScale = new Vector3(i, i, i);
        }
        // Only the sunflower is tagged "flower"; the pumpkin and olive are "fruit".
        fruit = new[] { Prop("Pumpkin", "fruit"), Prop("Sunflower", "flower"), Prop("Olive", "fruit") };

        seasons = Make("Seasons").AddComponent<SeasonsManager>();
        golem.seasonManager = seasons;
        seasons.winterSkybox = PlantingCorner.Paint(1f, 1f, 1f);
        seasons.springSkybox = PlantingCorner.Paint(0.5f, 1f, 0.5f);
        seasons.summerSkybox = PlantingCorner.Paint(0.5f, 0.5f, 1f);
        seasons.winterLight = Lamp("WinterLight", 0.5f, new Color(0.8f, 0.8f, 1f), 10f);
        seasons.springLight = Lamp("SpringLight", 1f, new Color(1f, 1f, 0.8f), 20f);
        seasons.summerLight = Lamp("SummerLight", 1.5f, new Color(1f, 0.9f, 0.6f), 30f);
        seasons.summerParticles = Make("SummerParticles");
        seasons.snowParticles = Make("Snow");
        seasons.snowParticles.AddComponent<ParticleSystem>();
        seasons.winterMusic = Child<AudioSource>(seasons.gameObject, "WinterMusic");
        seasons.springMusic = Child<AudioSource>(seasons.gameObject, "SpringMusic");
        seasons.summerMusic = Child<AudioSource>(seasons.gameObject, "SummerMusic");
        seasons.springMusic.volume = 0.8f;
        seasons.summerMusic.volume = 0.6f;

        tree = Seasonal("Tree");
        var leaves = tree.GetComponent<Renderer>();
        leaves.materials = new[] { PlantingCorner.Paint(0.4f, 0.2f, 0f), treeColours[0] };
        // Slot 1 of the leaves' materials holds the seasonal colour, while slot 0 keeps the brown
        // material.
        tree.colorPositionInRenderer = 1;
        tree.WinterMaterial = new[] { treeColours[0] };
        tree.SpringMaterial = new[] { treeColours[1] };
        tree.SummerMaterial = new[] { treeColours[2] };
        snowman = Seasonal("Snowman");
        snowman.onlyVisibleInWinter = true;
        grass = Seasonal("Grass");
        grass.onlyVisibleInSummer = true;
        grass.growSlowly = true;
        grass.transform.localScale = new Vector3(1f, 2f, 1f);

        soilManager = Make("SoilManager").AddComponent<SoilManager>();
        soilManager.buckets = new GameObject[0];
        // Starts disabled with no buckets; GolemTests expects it enabled about 3 s after the eyes
        // light.
        soilManager.enabled = false;
    }

    GameObject Lamp(string name, float intensity, Color color, float height)
    {
        var light = Make(name).AddComponent<Light>();
        light.intensity = intensity;
        light.color = color;
        light.transform.position = new Vector3(0f, height, 0f);
        return light.gameObject;
    }

    SeasonalRendering Seasonal(string name)
    {
        GameObject go = Make(name);
        go.AddComponent<MeshRenderer>().sharedMaterial = PlantingCorner.Paint(1f, 1f, 1f);
        var seasonal = go.AddComponent<SeasonalRendering>();
        // All three seasons share one empty array until a caller replaces them, as only the tree's
        // are.
        seasonal.WinterMaterial = seasonal.SpringMaterial = seasonal.SummerMaterial = new Material[0];
        return seasonal;
    }

    public void Activate() => rig.Activate();

    // A prop held by a hand, as HandController leaves it; each hold is at a fresh spot.
    public void Hold(HandController hand, GrabbableObject prop)
    {
        // Releasing and stepping first ends any earlier grab by this hand before the new one.
        Rig.Squeeze(hand.handType, 0f, 0f);
        StandIn.Host.Step(0.02f);
        // holds is bumped before use, so the first hold is at (10, 1, 5) and the second at (20, 1,
        // 5); hand and prop share the spot, so the prop is at the hand when it is touched.
        hand.transform.position = prop.transform.position = new Vector3(++holds * 10f, 1f, 5f);
        hand.gameObject.SendMessage("OnTriggerEnter", prop.GetComponent<Collider>());
        // A full squeeze and one frame complete the grab.
        Rig.Squeeze(hand.handType, 1f, 1f);
        StandIn.Host.Step(0.02f);
    }

    int holds;
}
