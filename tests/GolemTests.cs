/*
 * Walks the golem through two timed sequences on a full MainLevel: two socketed gems lead to
 * particles, spring, lit eyes, enabled soil and an open mouth, and two fruits fed to the open
 * mouth lead to a closed mouth, summer and grown flowers. Each change is pinned to a time window
 * by stepping to just before it and then just after it. Both tests end by resetting the host and
 * loading a fresh level to check that the static counts read zero.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class GolemTests : Game
{
    readonly MainLevel level;
    readonly AudioSource voice;

    public GolemTests()
    {
        level = new MainLevel();
        level.Activate();
        Host.Step(0.02f);
        voice = level.golem.GetComponent<AudioSource>();
    }

    /// <summary>
    /// Reads the golem material's "_Blend" float, expected at 0 in winter and near 1 about 14 s
    /// into spring.
    /// </summary>
    float Blend() => level.golem.GetComponent<Renderer>().sharedMaterial.GetFloat("_Blend");

    [Fact]
    public void TwoEyesInTheirSocketsWakeTheGolemOnItsTimeline()
    {
        GameObject sparkles = level.gems[0].GetComponent<particlesManager>().particles;
        level.Hold(level.rig.left, level.gems[0]);
        Send(level.sockets[0], "OnTriggerEnter", level.gems[0].GetComponent<Collider>());
        Assert.Equal((0.6f, 0.6f), OVRInput.GetControllerVibration(OVRInput.Controller.LTouch));
        Assert.Null(level.rig.left.GetGrabbedObject());
        Assert.False(level.gems[0].gameObject.activeSelf);
        Assert.True(level.sockets[0].GetComponent<AudioSource>().isPlaying);
        Assert.True(level.golem.eyesRenderers[0].enabled);
        Assert.False(level.golem.eyesRenderers[1].enabled);
        Host.Step(0.02f);
        // Uses the == overload of UnityEngine.Object, which compares equal to null once the object
        // is destroyed; Assert.Null would see only the live C# reference.
        Assert.True(sparkles == null);
        Assert.Equal(1, EyeSnap.GetEyesPlaced());

        Run(0.3f);
        // The second gem is socketed without being held, and the test expects no left controller
        // vibration at this point.
        Send(level.sockets[1], "OnTriggerEnter", level.gems[1].GetComponent<Collider>());
        Assert.False(level.gems[1].gameObject.activeSelf);
        Assert.Equal((0f, 0f), OVRInput.GetControllerVibration(OVRInput.Controller.LTouch));
        // Counting from the second eye: particles start between about 1.5 and 1.6 s, spring
        // between about 4.5 and 4.6 s, the eyes light about 14 s later, and SoilManager is enabled
        // with the rock push clip about 3 s after that.
        Host.Step(0.02f);
        Run(1.45f);
        Assert.False(level.golem.winterToSpringParticles.isPlaying);
        Run(0.1f);
        Assert.True(level.golem.winterToSpringParticles.isPlaying);
        Run(2.9f);
        Assert.Equal(Season.Winter, level.seasons.season);
        Assert.Equal(0f, Blend());
        Run(0.1f);
        Assert.Equal(Season.Spring, level.seasons.season);
        Run(5f);
        Assert.InRange(Blend(), 0.4f, 0.8f);
        Run(8.9f);
        Assert.Equal(1f, Blend(), 1);
        Assert.False(voice.isPlaying);
        Run(0.1f);
        Assert.True(voice.isPlaying && voice.clip == level.golem.eyesTurnsOn);
        Assert.All(level.golem.eyesRenderers, r => Assert.Equal(level.golem.brightMaterial, r.sharedMaterial));
        Assert.False(level.soilManager.enabled);
        Run(3f);
        Assert.Equal(level.golem.rockPush, voice.clip);
        Assert.True(level.soilManager.enabled);
        Run(2.2f);
        Assert.Equal(level.golem.mouthOpenLocalPosition.y, level.mouth.transform.localPosition.y, 1);

        // Only Host.Reset runs here, not the Game constructor's static resets, so the zero count
        // must come from loading the fresh level alone.
        Host.Reset();
        MainLevel reloaded = new MainLevel();
        reloaded.Activate();
        Run(2f);
        Assert.Equal(0, EyeSnap.GetEyesPlaced());
        Assert.False(reloaded.golem.winterToSpringParticles.isPlaying);
    }

    [Fact]
    public void FeedingTheGolemClosesItsMouthGrowsItsFlowersAndBringsSummer()
    {
        Transform[] flowers = Enumerable.Range(0, 3).Select(level.golem.flowersParent.transform.GetChild).ToArray();
        // MainLevel built the flowers at scales 1, 2 and 3, so zero here means they were shrunk
        // during the first frame.
        Assert.All(flowers, f => Assert.Equal(Vector3.zero, f.localScale));
        Vector3 closed = level.mouth.transform.localPosition;
        // Opening the mouth by hand skips the eye sequence.
        level.mouth.transform.localPosition = level.golem.mouthOpenLocalPosition;
        AudioSource eating = level.mouth.GetComponent<AudioSource>();

        level.Hold(level.rig.left, level.fruit[0]);
        Send(level.mouth, "OnTriggerEnter", level.fruit[0].GetComponent<Collider>());
        Assert.Null(level.rig.left.GetGrabbedObject());
        Assert.False(level.fruit[0].gameObject.activeSelf);
        Assert.True(eating.isPlaying);
        Assert.Equal((0.6f, 0.6f), OVRInput.GetControllerVibration(OVRInput.Controller.LTouch));
        Assert.False(MouthGolem.IsGolemFed());
        level.Hold(level.rig.left, level.fruit[2]);
        // The hand holds the olive while the sunflower is fed: the hand keeps its own prop, and
        // the "flower"-tagged sunflower counts as the second fruit.
        Send(level.mouth, "OnTriggerEnter", level.fruit[1].GetComponent<Collider>());
        Assert.Equal(level.fruit[2], level.rig.left.GetGrabbedObject());
        Assert.True(MouthGolem.IsGolemFed());
        Assert.Equal(2, MouthGolem.GetFruitsEaten());

        Host.Step(0.02f);
        Run(1.45f);
        Assert.False(voice.isPlaying);
        Run(0.1f);
        Assert.True(voice.isPlaying && voice.clip == level.golem.rockPush);
        Run(2.1f);
        Assert.Equal(closed.y, level.mouth.transform.localPosition.y, 1);
        Run(1.8f);
        Assert.Equal(Season.Winter, level.seasons.season);
        Run(0.1f);
        Assert.Equal(Season.Summer, level.seasons.season);
        Run(6f);
        // Rounding and sorting compare the scales regardless of child order; the flowers are back
        // at 1, 2 and 3 within six seconds of summer.
        Assert.Equal(new[] { 1f, 2f, 3f }, flowers.Select(f => (float)System.Math.Round(f.localScale.x, 1)).OrderBy(x => x));
        level.Hold(level.rig.left, level.fruit[2]);
        Send(level.mouth, "OnTriggerEnter", level.fruit[2].GetComponent<Collider>());
        // Once the golem is fed, a third fruit stays active.
        Assert.True(level.fruit[2].gameObject.activeSelf);

        Host.Reset();
        new MainLevel().Activate();
        Host.Step(0.02f);
        Assert.False(MouthGolem.IsGolemFed());
        Assert.Equal(0, MouthGolem.GetFruitsEaten());
    }
}
