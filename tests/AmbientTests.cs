using StandIn;
using TMPro;
using UnityEngine;
using Xunit;

public class AmbientTests : Game
{
    [Fact]
    public void TheStoryShowsEachPartInTurnThenTheBlackScreen()
    {
        GameObject scene = new GameObject("Menu");
        // The scene stays inactive while fields are assigned, so the components' Awake, OnEnable
        // and Start only run at SetActive(true) and see the full setup.
        scene.SetActive(false);
        var story = Make("Story", scene).AddComponent<StoryTelling>();
        story.storyTellingScreen = Make("StoryScreen", scene);
        story.storyTellingTextBox = Make("Text", story.storyTellingScreen).AddComponent<TextMeshProUGUI>();
        story.blackScreen = Make("Black", scene);
        story.storyparts = new[] { "one", "two", "three" };
        scene.SetActive(true);
        // One short step runs Start, which must show the first part with the black screen still
        // hidden.
        Host.Step(0.1f);
        Assert.Equal("one", story.storyTellingTextBox.text);
        Assert.False(story.blackScreen.activeSelf);
        // Each part stays up a little over five seconds; 5.1 s steps just past the switch.
        Run(5.1f, 0.1f);
        Assert.Equal("two", story.storyTellingTextBox.text);
        Run(5.1f, 0.1f);
        Assert.Equal("three", story.storyTellingTextBox.text);
        Assert.True(story.storyTellingScreen.activeSelf);
        // After the last part the story screen turns off and the black screen turns on.
        Run(5.1f, 0.1f);
        Assert.True(story.blackScreen.activeSelf);
        Assert.False(story.storyTellingScreen.activeSelf);
    }

    [Fact]
    public void FadesOnStartRocksShotsAndLinesMoveOnTheirOwn()
    {
        var fade = Make("FadeScreen").AddComponent<FadeScreenManager>();
        fade.FadeOnStart = true;
        fade.gameObject.AddComponent<MeshRenderer>().sharedMaterial = Paint(0f, 0f, 0f);
        var music = Make("Music").AddComponent<AudioSource>();
        music.volume = 0.5f;
        music.gameObject.AddComponent<FadeMusic>().fadeOnStart = true;
        var rock = Make("Rock").AddComponent<RotateRocks>();
        rock.gameObject.AddComponent<MeshRenderer>();
        rock.transform.position = new Vector3(2f, 0f, 0f);
        rock.speed = 90f;
        var shot = Make("Shot").AddComponent<ShotBehavior>();
        shot.transform.rotation = Quaternion.AngleAxis(90f, Vector3.up);
        var line = Make("Line").AddComponent<TwoPoinsLine>();
        line.gameObject.AddComponent<LineRenderer>();
        line.pointA = Make("A").transform;
        line.pointB = Make("B").transform;
        line.pointB.position = new Vector3(0f, 3f, 0f);

        Host.Step(0.1f);
        // About 1.6 s has passed in total, roughly halfway through the fades, which end by 3.3 s.
        Run(1.5f, 0.1f);
        Assert.InRange(fade.GetComponent<Renderer>().sharedMaterial.color.a, 0.45f, 0.55f);
        // The music fades up to the volume it had before Start, so 0.5 is also the final value and
        // about 0.25 is halfway.
        Assert.InRange(music.volume, 0.2f, 0.3f);
        // The rock turns in place: 90°/s × 1.6 s = 144° from forward, with its position unchanged.
        Assert.Equal(new Vector3(2f, 0f, 0f), rock.transform.position);
        Assert.Equal(144f, Vector3.Angle(Vector3.forward, rock.transform.forward), 1);
        // Turning 90° about up points forward along +x; 1600 after 1.6 s means 1000 units per
        // second.
        Assert.Equal(1600f, shot.transform.position.x, 1);
        Assert.Equal(0f, shot.transform.position.z, 3);
        var drawn = line.GetComponent<LineRenderer>();
        Assert.Equal(2, drawn.positionCount);
        Assert.Equal(line.pointB.position, drawn.GetPosition(1));
        // Moving a point after the first draw checks that the line reads both points again every
        // frame.
        line.pointA.position = new Vector3(1f, 1f, 1f);
        Host.Step(0.1f);
        Assert.Equal(line.pointA.position, drawn.GetPosition(0));
        Run(1.7f, 0.1f);
        Assert.Equal(0f, fade.GetComponent<Renderer>().sharedMaterial.color.a);
        Assert.Equal(0.5f, music.volume);
    }
}
