using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Awakening runs the spring sequence and Fed runs the summer one. Both are timed coroutines.
/// </summary>
public class GolemEvents : MonoBehaviour
{
    /*
     *  This class manages the Golem, the spirit interactions with the objects and the spirit dialogues.
     */

    // Season manager
    public SeasonsManager seasonManager;
    public ParticleSystem winterToSpringParticles;

    //Flowers
    public GameObject flowersParent;
    List<Transform> flowers;
    List<Vector3> flowersTargetedScale; // Keeps track of its final scale

    // Audio sources
    [Header("Audio sources")]
    public AudioClip eyesTurnsOn;
    private AudioSource audioSource;
    public AudioClip rockPush;

    // Meshes
    [Header("Eyes rendering")]
    public Material brightMaterial;
    public Renderer[] eyesRenderers;

    // Golem mouth animation
    [Header("Golem animation")]
    public GameObject mouthGolem;
    private Vector3 initialMouthPosition;
    public Vector3 mouthOpenLocalPosition;

    private SkinnedMeshRenderer renderer;
    /// <summary>
    /// Start takes the first SoilManager found, so the scene needs at least one. It stays off until
    /// the spring sequence enables it.
    /// </summary>
    private SoilManager soilManager;


    void Start()
    {
        // Get emissive intensity material
        audioSource = GetComponent<AudioSource>();
        audioSource.clip = eyesTurnsOn;

        renderer = GetComponent<SkinnedMeshRenderer>();
        // Starts fully on the first texture. BlendTexturesGolem ramps _Blend towards 1.
        renderer.material.SetFloat("_Blend", 0f);

        // Get mouth initial position
        initialMouthPosition = mouthGolem.transform.localPosition;

        flowersTargetedScale = new List<Vector3>();

        // Get flowers
        flowers = new List<Transform>();
        var childTransforms = flowersParent.GetComponentsInChildren<Transform>();
        foreach (var transform in childTransforms)
        {
            // GetComponentsInChildren also returns the parent and deeper descendants. Only direct
            // children count as flowers, so a flower's sub-parts are not scaled on their own.
            if (transform.parent == flowersParent.transform)
            {
                flowers.Add(transform);
            }
        }

        // Save their targeted size and set flowers scale to 0
        System.Random rnd = new System.Random();
        // The list is shuffled before the target scales are recorded, so flowersTargetedScale[i]
        // always belongs to flowers[i].
        flowers = flowers.OrderBy(x => rnd.Next()).ToList(); // Mix list to create randomly ordered growing
        for (int i = 0; i < flowers.Count; i++)
        {
            flowersTargetedScale.Add(new Vector3(flowers[i].localScale.x, flowers[i].localScale.y, flowers[i].localScale.z));
            // The scale is zeroed only after it is copied. Swapping these two lines would store
            // zero targets.
            flowers[i].localScale = Vector3.zero;
        }

        // Get soil manager to toggle on later
        soilManager = FindObjectsOfType<SoilManager>()[0];

    }

    public void Fed()
    {
        StartCoroutine(TurnOnGolemSummer(1.5f));
    }

    public void Awakening()
    {
        StartCoroutine(TurnOnGolemSpring());
    }

    IEnumerator GrowGolemFlowers(float duration = 6.0f)
    {
        for (int i = 0; i < flowers.Count; i++)
        {
            StartCoroutine(GrowFlower(flowers[i], flowersTargetedScale[i]));

            // This is true at i = 0, so the first flower grows alone. With 12 flowers the pauses
            // come after indices 0, 5 and 10, 1.5 s in all.
            if (i % 5 == 0) // Every 5 flowers
            {
                yield return new WaitForSeconds(0.5f);
            }
        }
        yield return null;
    }

    IEnumerator GrowFlower(Transform flower, Vector3 goalScale, float duration = 5.0f)
    {
        float timeElapsed = 0.0f;
        while (timeElapsed <= duration)
        {
            float fraction = timeElapsed / duration;
            flower.localScale = fraction * goalScale; // This way they grow towards their default scale
            // Each step counts the 0.05 s sleep plus the frame's deltaTime.
            timeElapsed += Time.deltaTime + 0.05f;
            yield return new WaitForSeconds(0.05f);
        }
        // The loop stops a step short of 1, so the flower is set to its own scale at the end.
        flower.localScale = goalScale;
        yield return null;
    }

    IEnumerator TurnOnGolemSummer(float waitTime = 2f)
    {
        yield return new WaitForSeconds(waitTime);
        audioSource.clip = rockPush;
        audioSource.Play();

        StartCoroutine(AnimateGolemMouth(2f, false));
        yield return new WaitForSeconds(2f);

        StartCoroutine(GrowGolemFlowers(10f));
        yield return new WaitForSeconds(2f);
        // With the default wait, Summer is set 1.5 + 2 + 2 = 5.5 s after Fed.
        seasonManager.season = Season.Summer;

        yield return null;
    }

    IEnumerator TurnOnGolemSpring(float waitTime = 1.5f)
    {
        yield return new WaitForSeconds(waitTime);
        winterToSpringParticles.Play();
        
        yield return new WaitForSeconds(3f);
        StartCoroutine(BlendTexturesGolem(10f));
        // Spring is set as the blend starts, not when it ends.
        seasonManager.season = Season.Spring;

        // The 14 s wait outlasts the 10 s blend, so the eyes light on the fully blended texture.
        yield return new WaitForSeconds(14f);
        // This plays the clip assigned in Start. If Fed already ran, the clip is rockPush instead.
        audioSource.Play();
        foreach (var renderer in eyesRenderers)
        {
            renderer.material = brightMaterial;
        }
        yield return new WaitForSeconds(3f);
        audioSource.clip = rockPush;
        audioSource.Play();

        // The mouth opens here and closes in the summer sequence, which interpolates the other
        // way.
        StartCoroutine(AnimateGolemMouth(2f, true));

        // Toggle on soil
        soilManager.enabled = true;

        yield return null;
    }

    IEnumerator AnimateGolemMouth(float duration = 2.0f, bool open = true)
    {
        float timeElapsed = 0.0f;
        while (timeElapsed <= duration)
        {
            float fraction = timeElapsed / duration;
            if (open)
            {
                mouthGolem.transform.localPosition = initialMouthPosition + fraction * (mouthOpenLocalPosition - initialMouthPosition);
            }
            else
            {
                mouthGolem.transform.localPosition = mouthOpenLocalPosition + fraction * (initialMouthPosition - mouthOpenLocalPosition);
            }

            timeElapsed += Time.deltaTime + 0.1f;
            yield return new WaitForSeconds(0.1f);
        }
        // The loop stops a step short of 1, so the mouth is set to its end position at the end.
        mouthGolem.transform.localPosition = open ? mouthOpenLocalPosition : initialMouthPosition;
        yield return null;
    }

    IEnumerator BlendTexturesGolem(float duration = 6.0f)
    {
        float timeElapsed = 0.0f;
        while (timeElapsed <= duration)
        {
            float fraction = timeElapsed / duration;
            renderer.material.SetFloat("_Blend", fraction);
            timeElapsed += Time.deltaTime + 0.1f;
            yield return new WaitForSeconds(0.1f);
        }
        // The loop stops a step short of 1, so the blend is finished here.
        renderer.material.SetFloat("_Blend", 1f);
        yield return null;
    }
}
