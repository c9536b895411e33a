/*
 * Drives the scene's season change. Update notices any change to season and calls SwitchTo once.
 * SwitchTo forwards the season to each SeasonalRendering found at Start, toggles particles, swaps
 * the skybox after a delay, and blends the single scene light and the music from the season
 * before. Each branch hardcodes its source season, so transitions assume the cycle winter, spring,
 * summer, winter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#region Handle Enum
/// <summary>
/// Winter is the zero value, so previousSeason starts as Winter.
/// </summary>
public enum Season
{
    Winter,
    Spring,
    Summer
}
#endregion


public class SeasonsManager : MonoBehaviour
{
    [SerializeField]
    public Season season;
    private Season previousSeason;
    SeasonalRendering[] renderingToModify;
    [Header("Skybox")]
    public Material summerSkybox;
    public Material winterSkybox;
    public Material springSkybox; 
    [Header("Lighting")]
    public GameObject summerLight;
    public GameObject winterLight;
    public GameObject springLight; 
    GameObject sceneLight;
    Light light;
    [Header("Particles systems")]
    public GameObject summerParticles;
    public GameObject snowParticles;
    ParticleSystem snowParticlesSystem;
    [Header("Background music")]
    public AudioSource summerMusic;
    public AudioSource springMusic;
    public AudioSource winterMusic;

    // Start is called before the first frame update
    void Start()
    {
        // Collects the SeasonalRendering components present at Start; ones added later are not
        // switched.
        UnityEngine.Object[] allRenderings = FindObjectsByType(typeof(SeasonalRendering), FindObjectsSortMode.None);
        GameObject[] allRenderingsGO = Array.ConvertAll(FindObjectsOfType<SeasonalRendering>(), item => item.gameObject);
        renderingToModify = new SeasonalRendering[allRenderings.Length];
        for (int i = 0; i < allRenderings.Length; i++)
        {
            renderingToModify[i] = allRenderingsGO[i].GetComponent<SeasonalRendering>();
        }


        // The only light that changes is this copy of winterLight, parented to the manager, so the
        // scene starts lit as winter.
        sceneLight = Instantiate(winterLight);
        sceneLight.transform.parent = this.gameObject.transform;
        sceneLight.transform.position = winterLight.transform.position;
        sceneLight.name = "sceneLight";
        light = sceneLight.GetComponent<Light>();
        // The originals are turned off but still give the blend its intensity, colour, position
        // and rotation.
        this.winterLight.SetActive(false); 
        this.summerLight.SetActive(false);
        this.springLight.SetActive(false);
        this.snowParticlesSystem = snowParticles.GetComponent<ParticleSystem>(); 
    }

    public void SwitchTo(Season season)
    {
        for (int i = 0; i < renderingToModify.Length; i++)
        {
            renderingToModify[i].SwitchSeason(season);
        }

        if (season == Season.Winter)
        {
            // Snow is only turned on here; spring's FadeSnow turns it off.
            snowParticles.SetActive(true);
            StartCoroutine(ChangeSkybox(winterSkybox, 5.0f));
            StartCoroutine(SmoothLightAndMusicTransition(summerLight.GetComponent<Light>(), this.winterLight.GetComponent<Light>(), summerMusic, winterMusic, 10f));
        }
        else if (season == Season.Summer)
        {   
            summerParticles.SetActive(true);
            StartCoroutine(ChangeSkybox(summerSkybox, 8.0f));
            StartCoroutine(SmoothLightAndMusicTransition(springLight.GetComponent<Light>(), this.summerLight.GetComponent<Light>(), springMusic, summerMusic, 16f));
        }
        else if (season == Season.Spring)
        {
            summerParticles.SetActive(false);
            StartCoroutine(ChangeSkybox(springSkybox, 8.0f));
            StartCoroutine(SmoothLightAndMusicTransition(winterLight.GetComponent<Light>(), this.springLight.GetComponent<Light>(), winterMusic, springMusic, 16f));
            StartCoroutine(FadeSnow(8));
        }
    }

    /// <summary>
    /// Stops looping and emission so no new flakes appear, fades the flakes still falling, then
    /// deactivates the snow and restores its settings.
    /// </summary>
    IEnumerator FadeSnow(float transitionTime = 4f)
    {
        // Kept to be given back once the snow is off, so that it falls again the next winter.
        bool originLoop = this.snowParticlesSystem.loop;
        float originEmissionRate = this.snowParticlesSystem.emissionRate;
        this.snowParticlesSystem.loop = false;
        this.snowParticlesSystem.emissionRate = 0;
        ParticleSystem.ColorOverLifetimeModule col = this.snowParticlesSystem.colorOverLifetime;
        bool originColorEnabled = col.enabled;
        ParticleSystem.MinMaxGradient originColor = col.color;
        col.enabled = true;
        float timeElapsed = 0;
        while (timeElapsed <= transitionTime)
        {
            float t = timeElapsed / transitionTime;
            Gradient g = new Gradient();
            // The gradient runs over each particle's life from alpha 1 - t down to 0. Halfway
            // through, a new flake starts at 0.5.
            g.SetKeys(new GradientColorKey[] { new GradientColorKey(this.snowParticlesSystem.startColor, 0.0f), new GradientColorKey(snowParticlesSystem.startColor, 1.0f) },
                                   new GradientAlphaKey[] { new GradientAlphaKey(1 - t, 0.0f), new GradientAlphaKey(0, 1.0f) });
            col.color = g;
            // Adds the frame time plus 0.05 per step and waits 0.05 s, so an 8 s fade takes fewer,
            // coarser steps than frames.
            timeElapsed += Time.deltaTime + 0.05f;
            yield return new WaitForSeconds(0.05f);
        }
        this.snowParticlesSystem.gameObject.active = false; 
        this.snowParticlesSystem.loop = originLoop;
        this.snowParticlesSystem.emissionRate = originEmissionRate;
        col.enabled = originColorEnabled;
        col.color = originColor;
        yield return null; 
    }

    /// <summary>
    /// The light blends linearly over the whole time. The music crossfades in two halves: the old
    /// track fades out, then the new one fades in. For example, over 16 s the old track is at 50%
    /// at 4 s and the new track at 50% at 12 s. The old track is then turned off with its volume
    /// given back, so it fades in to that volume when its season returns.
    /// </summary>
    IEnumerator SmoothLightAndMusicTransition(Light startLight, Light endLight, AudioSource startMusic, AudioSource endMusic, float transitionTime = 6f)
    {
       
        float timeElapsed = 0;
        float originVolumeStartMusic = startMusic.volume; 
        float originVolumeEndMusic = endMusic.volume;
        // The new track is activated at volume 0 so that it stays silent through the first half;
        // its saved volume is the level it fades up to.
        endMusic.gameObject.active = true; 
        endMusic.volume = 0;
        while (timeElapsed <= transitionTime)
        {
            float t = timeElapsed / transitionTime;
            // The blend is written to the scene light copy, never to startLight or endLight.
            light.intensity = startLight.intensity * (1 - t) + endLight.intensity * t;
            light.color = Color.Lerp(startLight.color, endLight.color, t);

            light.transform.position = startLight.transform.position * (1 - t) + endLight.transform.position * t;
            light.transform.rotation = Quaternion.Lerp(startLight.transform.rotation, endLight.transform.rotation, t);

            if(timeElapsed <= transitionTime / 2)
            {
                t = timeElapsed / (transitionTime / 2);
                startMusic.volume = ((1-t) * originVolumeStartMusic);
            }
            else
            {
                t = (timeElapsed-(transitionTime/2)) / (transitionTime/2);
                endMusic.volume = t * originVolumeEndMusic;
            }
            timeElapsed += Time.deltaTime;
            yield return new WaitForEndOfFrame(); 
        }
        startMusic.gameObject.active = false;
        startMusic.volume = originVolumeStartMusic;
        yield return null;
    }


    /// <summary>
    /// The skybox does not blend: it switches in one step after waiting the given time.
    /// </summary>
    IEnumerator ChangeSkybox(Material skybox, float transitionTime = 5f)
    {
        yield return new WaitForSeconds(transitionTime);
        RenderSettings.skybox = skybox;
        yield return null; 
    }

    /// <summary>
    /// The same two-half crossfade, in 0.05 s steps. Over 10 s, the old track is at 50% at 2.5 s.
    /// At the first step past halfway, the old track is deactivated and the new one is set to 0;
    /// after that it rises and reaches 50% at 7.5 s.
    /// </summary>
    IEnumerator SmoothMusicTransition(AudioSource startMusic, AudioSource endMusic, float transitionTime = 10f)
    {

        float timeElapsed = 0;
        float originVolumeStart = startMusic.volume;
        float originVolumeEnd = endMusic.volume; 
        while (timeElapsed <= transitionTime)
        {
            float t = timeElapsed / transitionTime;
            if(timeElapsed <= transitionTime / 2)
            {
                startMusic.volume = ((1 - t*2) * originVolumeStart); 
            }
            else
            {
                if (startMusic.gameObject.active)
                {
                    startMusic.gameObject.active = false;
                    endMusic.gameObject.active = true;
                    endMusic.volume = 0f; 
                } else 
                {
                    endMusic.volume = ((t - (0.5f)) * 2)* originVolumeEnd;
                }
                
            }

            
            timeElapsed += Time.deltaTime + 0.05f;
            yield return new WaitForSeconds(0.05f);
        }
        yield return null;
    }

    // Update is called once per frame
    void Update()
    {
        // Only a change is acted on. If season is Winter at start, nothing happens on the first
        // frame; any other value switches at once.
        if(season == this.previousSeason)
        {
            return; 
        }

        SwitchTo(season);
        this.previousSeason = season;
    }
}
