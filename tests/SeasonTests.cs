/*
 * Checks the season cycle on a MainLevel fixture by setting SeasonsManager.season and stepping
 * time in 0.05 s frames. Switch holds the timing checks shared by every change: the skybox swaps
 * at skyboxDelay, and the light and music reach their targets by lightTime. The test goes from
 * winter to spring, summer and back to winter, checking the seasonal objects, tree colour and snow
 * particle settings along the way.
 */
using StandIn;
using UnityEngine;
using Xunit;

public class SeasonTests : Game
{
    readonly MainLevel level;
    readonly SeasonsManager seasons;

    public SeasonTests()
    {
        level = new MainLevel();
        seasons = level.seasons;
        level.Activate();
    }

    Light SceneLight() => seasons.GetComponentInChildren<Light>();

    void Switch(float skyboxDelay, Material skybox, float lightTime, GameObject endLight, AudioSource music, float volume)
    {
        // Checking 0.1 s before and 0.1 s after skyboxDelay pins the skybox swap to a 0.2 s
        // window.
        Run(skyboxDelay - 0.1f, 0.05f);
        Assert.NotEqual(skybox, RenderSettings.skybox);
        Run(0.2f, 0.05f);
        Assert.Equal(skybox, RenderSettings.skybox);
        // Runs the rest of the way to lightTime. The scene light's intensity, blue and height must
        // then match the target light object, and the music its target volume.
        Run(lightTime - skyboxDelay, 0.05f);
        Assert.Equal(endLight.GetComponent<Light>().intensity, SceneLight().intensity, 1);
        Assert.Equal(endLight.GetComponent<Light>().color.b, SceneLight().color.b, 1);
        Assert.Equal(endLight.transform.position.y, SceneLight().transform.position.y, 0);
        Assert.Equal(volume, music.volume, 1);
        // A further 6 s lets the switch settle before the caller's next checks.
        Run(6f, 0.05f);
    }

    [Fact]
    public void EachSeasonSwitchesOnceBlendingItsLightMusicSkyAndSeasonalObjects()
    {
        // The level starts in winter: no skybox, the snowman and snow visible, the grass hidden
        // and the light at 0.5.
        Run(6f, 0.05f);
        Assert.Null(RenderSettings.skybox);
        Assert.True(level.snowman.GetComponent<Renderer>().enabled && seasons.snowParticles.activeSelf);
        Assert.False(level.grass.GetComponent<Renderer>().enabled);
        Assert.Equal("sceneLight", SceneLight().name);
        Assert.Equal(0.5f, SceneLight().intensity);
        Renderer tree = level.tree.GetComponent<Renderer>();

        seasons.season = Season.Spring;
        Host.Step(0.05f);
        Assert.False(level.snowman.GetComponent<Renderer>().enabled || level.seasons.summerParticles.activeSelf);
        ParticleSystem snow = seasons.snowParticles.GetComponent<ParticleSystem>();
        // Leaving winter stops the snow's looping and emission and turns on colour over lifetime,
        // so the snow fades out rather than vanishing at once.
        Assert.False(snow.loop);
        Assert.Equal(0f, snow.emissionRate);
        Assert.True(snow.colorOverLifetime.enabled);
        Run(3f, 0.05f);
        // At 3 s the tree colour, the snow alpha and the winter music volume all lie between their
        // endpoints, showing a blend.
        Assert.InRange(tree.sharedMaterials[1].color.r, 0.1f, 0.9f);
        Assert.InRange(snow.colorOverLifetime.color.gradient.Evaluate(0f).a, 0.1f, 0.9f);
        Assert.InRange(seasons.winterMusic.volume, 0.4f, 0.8f);
        Switch(5f, seasons.springSkybox, 13f, seasons.springLight, seasons.springMusic, 0.8f);
        Assert.Equal(level.treeColours[1], tree.sharedMaterials[1]);
        Assert.False(seasons.snowParticles.activeSelf || seasons.winterMusic.gameObject.activeSelf);

        float ground = level.grass.transform.position.y;
        seasons.season = Season.Summer;
        Host.Step(0.05f);
        Assert.True(level.grass.GetComponent<Renderer>().enabled);
        // The grass reappears 2 units below its resting height and is back at that height by the
        // end of the switch.
        Assert.Equal(ground - 2f, level.grass.transform.position.y, 3);
        Switch(8f, seasons.summerSkybox, 16f, seasons.summerLight, seasons.summerMusic, 0.6f);
        Assert.Equal(ground, level.grass.transform.position.y, 1);
        Assert.Equal(level.treeColours[2], tree.sharedMaterials[1]);
        Assert.True(seasons.summerParticles.activeSelf);

        seasons.season = Season.Winter;
        Host.Step(0.05f);
        Assert.True(seasons.snowParticles.activeSelf && level.snowman.GetComponent<Renderer>().enabled);
        Assert.False(level.grass.GetComponent<Renderer>().enabled);
        Switch(5f, seasons.winterSkybox, 10f, seasons.winterLight, seasons.winterMusic, 1f);
        Assert.Equal(level.treeColours[0], tree.sharedMaterials[1]);
        // Returning to winter restores looping, an emission rate of 10 and colour over lifetime
        // turned off.
        Assert.True(snow.loop && snow.emissionRate == 10f && !snow.colorOverLifetime.enabled);
    }
}
