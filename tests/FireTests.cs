using StandIn;
using UnityEngine;
using Xunit;

public class FireTests : Game
{
    readonly MainLevel level;
    readonly Light fireLight;
    readonly ParticleSystem flames;

    public FireTests()
    {
        // The flints are held before any strike. Their sound is stopped so later checks only see
        // sounds that a strike starts.
        level = new MainLevel();
        level.Activate();
        Host.Step(0.02f);
        level.Hold(level.rig.left, level.silex[0].GetComponent<GrabbableObject>());
        level.Hold(level.rig.right, level.silex[1].GetComponent<GrabbableObject>());
        level.silex[0].GetComponent<AudioSource>().Stop();
        fireLight = level.fire.transform.parent.GetComponentInChildren<Light>();
        flames = level.fire.transform.parent.GetComponentInChildren<ParticleSystem>();
    }

    void Strike(float speed)
    {
        // Moving speed × 0.02 over one 0.02 s step gives the flint a velocity of `speed` per
        // second when the collision arrives.
        level.silex[0].transform.position += new Vector3(speed * 0.02f, 0f, 0f);
        Host.Step(0.02f);
        Send(level.silex[0], "OnCollisionEnter", new Collision(level.silex[1].GetComponent<Collider>(), Vector3.zero));
    }

    [Fact]
    public void AFastStrikeInsideTheFireStartsItAndTheLightFollows()
    {
        // The flint has to be inside the fire's trigger for a strike to light it.
        Send(level.fire, "OnTriggerEnter", level.silex[0].GetComponent<Collider>());
        Strike(3f);
        Assert.Equal((0.6f, 0.6f), OVRInput.GetControllerVibration(OVRInput.Controller.RTouch));
        Assert.True(level.fire.GetComponent<AudioSource>().isPlaying && flames.isPlaying);
        // A fire-starting strike plays the fire's sound instead of the flint's.
        Assert.False(level.silex[0].GetComponent<AudioSource>().isPlaying);
        // The light, the started state and the flames' sound come only after about 1.5 s; 1.45 s
        // plus the strike step is just short of that.
        Run(1.45f);
        Assert.False(fireLight.enabled || level.fire.IsFireStarted() || flames.GetComponent<AudioSource>().isPlaying);
        Run(0.1f);
        Assert.True(fireLight.enabled && level.fire.IsFireStarted() && flames.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void ASlowStrikeOrOneAwayFromTheFireOnlySounds()
    {
        Send(level.fire, "OnTriggerEnter", level.silex[0].GetComponent<Collider>());
        // At 0.5 per second the strike is too slow and only makes the flint sound.
        Strike(0.5f);
        Assert.True(level.silex[0].GetComponent<AudioSource>().isPlaying);
        level.silex[0].GetComponent<AudioSource>().Stop();
        // Once the flint leaves the trigger, even a fast strike only sounds.
        Send(level.fire, "OnTriggerExit", level.silex[0].GetComponent<Collider>());
        Strike(3f);
        Assert.True(level.silex[0].GetComponent<AudioSource>().isPlaying);
        Run(2f);
        Assert.False(flames.isPlaying || fireLight.enabled || level.fire.IsFireStarted());
    }

    [Fact]
    public void ALitTorchLightsOnceAndMeltsEachIceBlockOnce()
    {
        // An unlit torch hitting ice does nothing.
        Collision byTorch = new Collision(level.torch.GetComponent<Collider>(), Vector3.zero);
        Send(level.ice[0], "OnCollisionEnter", byTorch);
        Assert.False(level.ice[0].GetComponent<AudioSource>().isPlaying);
        level.Hold(level.rig.left, level.torch);
        level.torch.GetComponent<AudioSource>().Stop();
        AudioSource lighterSound = level.lighter.GetComponent<AudioSource>();

        Send(level.lighter, "OnTriggerEnter", level.torch.GetComponent<Collider>());
        Assert.True(lighterSound.isPlaying && level.lighter.IsTorchLighted());
        Assert.Equal((0.6f, 0.6f), OVRInput.GetControllerVibration(OVRInput.Controller.LTouch));
        Assert.True(level.torch.GetComponentInChildren<Light>().enabled && level.torch.GetComponentInChildren<ParticleSystem>().isPlaying);
        Assert.True(level.torch.GetComponent<AudioSource>().isPlaying);
        lighterSound.Stop();
        // A second touch on the lighter does not replay its sound.
        Send(level.lighter, "OnTriggerEnter", level.torch.GetComponent<Collider>());
        Assert.False(lighterSound.isPlaying);

        Send(level.ice[0], "OnCollisionEnter", byTorch);
        // A repeat hit on the same block counts only once; ice[0] and ice[2] add to different
        // totals.
        Send(level.ice[0], "OnCollisionEnter", byTorch);
        Send(level.ice[2], "OnCollisionEnter", byTorch);
        Assert.True(level.ice[0].GetComponent<AudioSource>().isPlaying);
        Assert.Equal(1, MeltingIce.GetMeltedGolemIce());
        Assert.Equal(1, MeltingIce.GetMeltedGemIce());
        // 50 steps × 0.02 s = 1 s puts the melt about halfway; 52 more steps (1.04 s) finish it.
        for (int i = 0; i < 50; i++)
        {
            Host.Step(0.02f);
        }
        Assert.InRange(level.ice[0].GetComponent<Renderer>().sharedMaterial.color.a, 0.45f, 0.55f);
        for (int i = 0; i < 52; i++)
        {
            Host.Step(0.02f);
        }
        Assert.False(level.ice[0].gameObject.activeSelf || level.ice[2].gameObject.activeSelf);
        // A block that was never touched stays active.
        Assert.True(level.ice[1].gameObject.activeSelf);

        // The melted counts are static; a new level must reset them to zero.
        Host.Reset();
        new MainLevel().Activate();
        Host.Step(0.02f);
        Assert.Equal(0, MeltingIce.GetMeltedGolemIce() + MeltingIce.GetMeltedGemIce());
    }
}
