/*
 * Checks menu selection on a two-hand rig. The constructor gives each hand its own MenuController,
 * shares one fade screen and one music source between them, and links each controller to the
 * other. Option builds a selectable GrabbableObject flagged as a menu setting, with a grey
 * background. Each test hovers or presses on an option, then checks the hover and select sounds,
 * the background highlight, the screen alpha, the music volume and the active scene.
 */
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests : Game
{
    readonly Rig rig;
    readonly MenuController menu;
    readonly Renderer screen;
    readonly AudioSource music;
    /// <summary>
    /// Highlight material, compared by reference with the option background's sharedMaterial to
    /// detect hover.
    /// </summary>
    readonly Material selected = Paint(1f, 1f, 0f);

    public MenuTests()
    {
        rig = new Rig();
        var fade = Make("FadeScreen", rig.scene).AddComponent<FadeScreenManager>();
        screen = fade.gameObject.AddComponent<MeshRenderer>();
        // Fade progress is read back from this material's colour alpha.
        screen.sharedMaterial = Paint(0f, 0f, 0f);
        var fadeMusic = Make("Music", rig.scene).AddComponent<FadeMusic>();
        music = fadeMusic.gameObject.AddComponent<AudioSource>();
        // Starting at 0.8 puts the expected midpoint at 0.4 (checked as 0.35–0.45) halfway through
        // the fade, and 0 at its end.
        music.volume = 0.8f;
        menu = Menu(rig.left, fade, fadeMusic);
        MenuController other = Menu(rig.right, fade, fadeMusic);
        // Cross-linking lets the tests reach the right hand's select sound through
        // menu.otherHandController.
        menu.otherHandController = other;
        other.otherHandController = menu;
    }

    static MenuController Menu(HandController hand, FadeScreenManager fade, FadeMusic fadeMusic)
    {
        var menu = hand.gameObject.AddComponent<MenuController>();
        menu.handType = hand.handType;
        menu.audioSelect = Make("Select", hand.gameObject).AddComponent<AudioSource>();
        menu.audioOverButton = Make("Over", hand.gameObject).AddComponent<AudioSource>();
        menu.fadeScreenManager = fade;
        menu.fadeMusicManager = fadeMusic;
        return menu;
    }

    GrabbableObject Option(string name, float x = 0f)
    {
        // Every option sits at height 1 and 2 units ahead. The x offset separates a second option
        // from the first, as with Play at x = 20.
        GrabbableObject option = rig.Grabbable(name, new Vector3(x, 1f, 2f));
        option.menuSettings = true;
        option.selectedMaterial = selected;
        option.backgroundOption = Make("Background", option.gameObject);
        option.backgroundOption.AddComponent<MeshRenderer>().sharedMaterial = Paint(0.2f, 0.2f, 0.2f);
        return option;
    }

    [Fact]
    public void AHeldTriggerOnTheTutorialOptionFadesOutAndLoadsTheTutorialOnce()
    {
        GrabbableObject option = Option("TutorialButton");
        Option("PlayButton", 20f);
        rig.Activate();
        // A short run lets hover register, so the over-button sound and the highlight are checked
        // before any trigger input.
        Run(0.06f);
        Assert.True(menu.audioOverButton.isPlaying);
        Assert.Equal(selected, option.backgroundOption.GetComponent<Renderer>().sharedMaterial);
        // Stopping the hover sound here lets the next checks show that selecting plays only the
        // select sound.
        menu.audioOverButton.Stop();

        OVRInput.Set(OVRInput.Axis1D.PrimaryIndexTrigger, 1f);
        Host.Step(0.02f);
        Assert.True(menu.audioSelect.isPlaying);
        Assert.False(menu.audioOverButton.isPlaying);
        menu.audioSelect.Stop();
        // With the secondary trigger also held, the checks at 1.5 s expect a half-done fade and no
        // scene loaded yet.
        OVRInput.Set(OVRInput.Axis1D.SecondaryIndexTrigger, 1f);
        Run(1.5f);
        Assert.InRange(screen.sharedMaterial.color.a, 0.45f, 0.55f);
        Assert.InRange(music.volume, 0.35f, 0.45f);
        // By these checks the active scene name stays null until the load happens.
        Assert.Null(SceneManager.GetActiveScene().name);

        // The right hand closing on the Play option after the selection selects nothing.
        Rig.Squeeze(HandType.RightHand, 1f, 1f);
        Host.Step(0.02f);
        Assert.False(menu.otherHandController.audioSelect.isPlaying);
        Run(1.6f);
        Assert.Equal(1f, screen.sharedMaterial.color.a);
        // After about 3.1 s in all, the fade is complete, the music is silent and the tutorial
        // scene is active. With neither select sound playing, the load happened once.
        Assert.Equal(0f, music.volume);
        Assert.Equal("TutorialEnvironment", SceneManager.GetActiveScene().name);
        Assert.False(menu.audioSelect.isPlaying || menu.otherHandController.audioSelect.isPlaying);
    }

    [Fact]
    public void ClosingAHandOnAnyOtherOptionSelectsItWithoutGrabbing()
    {
        GrabbableObject option = Option("PlayButton");
        rig.Activate();
        Run(0.06f);
        Rig.Squeeze(HandType.LeftHand, 1f, 1f);
        Host.Step(0.02f);
        Assert.True(menu.audioSelect.isPlaying);
        // Squeezing on a menu option plays the select sound but leaves the option ungrabbed and
        // the hand empty.
        Assert.False(option.IsGrabbed());
        Assert.Null(rig.left.GetGrabbedObject());
        // 3.1 s covers the whole fade before MainEnvironment is expected.
        Run(3.1f);
        Assert.Equal("MainEnvironment", SceneManager.GetActiveScene().name);
    }
}
