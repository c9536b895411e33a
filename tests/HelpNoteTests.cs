/*
 * Checks when help notes show and hide. Level builds the main level with a HelpNotes component
 * whose ten note fields are filled by reflection, plus three silex tips, and the first test plays
 * the level's steps in order while reading which notes are active. The other tests cover a fruit
 * fed early, and the note components on their own: GrabbedHelpNote tracking its object's grab
 * state, VerticalBillboard placing and turning a note, and PlayerDetector reacting only to the
 * player.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class HelpNoteTests : Game
{
    static GameObject Note(string name, GameObject parent)
    {
        GameObject note = Make(name, parent);
        Make("Billboard", note).AddComponent<VerticalBillboard>();
        return note;
    }

    static GrabbedHelpNote Tip(string name, GameObject parent, GrabbableObject grabbable, GrabbedHelpNote.Condition condition)
    {
        // The tip's first child, "Note", is the part NotesFollowGrabsThePlayerAndTheirObject reads
        // as shown or hidden.
        var tip = Make(name, parent).AddComponent<GrabbedHelpNote>();
        tip.gameObject.AddComponent<VerticalBillboard>();
        Make("Note", tip.gameObject);
        tip.objectToGrab = grabbable;
        tip.condition = condition;
        return tip;
    }

    // The main level with its HelpNotes, their notes named after their fields, and the silex tips.
    static (MainLevel, GameObject[], GrabbedHelpNote[]) Level()
    {
        var level = new MainLevel();
        var help = Make("HelpNotes", level.rig.scene).AddComponent<HelpNotes>();
        help.camera = level.rig.player.transform;
        help.fire_manager = level.fire;
        help.torchManager = level.lighter;
        string[] names = { "fire", "torch", "cavern_ice", "ice_wall", "golem_eyes_1", "golem_eyes_2", "golem_feed_1", "golem_feed_2", "gem_eyes_1", "gem_eyes_2" };
        GameObject[] notes = names.Select(n => Note(n, level.rig.scene)).ToArray();
        foreach (GameObject note in notes)
        {
            // Each name must match a public instance field "tooltip_" + name: GetField with no
            // binding flags finds only public members, and a missing field returns null, so
            // SetValue would throw.
            typeof(HelpNotes).GetField("tooltip_" + note.name).SetValue(help, note);
        }
        // i % 2 picks silex stones 1, 0 and 1 for tips one to three.
        GrabbedHelpNote[] silex = Enumerable.Range(1, 3).Select(i => Tip("silex" + i, level.rig.scene, level.silex[i % 2].GetComponent<GrabbableObject>(), GrabbedHelpNote.Condition.AppearWhenGrabbed)).ToArray();
        help.tooltip_silex1 = silex[0];
        help.tooltip_silex2 = silex[1];
        help.tooltip_silex3 = silex[2];
        level.Activate();
        Host.Step(0.02f);
        return (level, notes, silex);
    }

    static void MeltAll(MainLevel level, System.Collections.Generic.IEnumerable<MeltingIce> blocks)
    {
        foreach (MeltingIce block in blocks)
        {
            Send(block, "OnCollisionEnter", new Collision(level.torch.GetComponent<Collider>(), Vector3.zero));
        }
    }

    [Fact]
    public void EachMainLevelNoteShowsUntilItsStepIsDoneAndAllAreHiddenOnceTheGolemIsFed()
    {
        (MainLevel level, GameObject[] notes, GrabbedHelpNote[] silex) = Level();
        // Lists active notes in the order of the names array, so each expected string follows that
        // order, not the order the notes appeared in.
        string Shown() => string.Join(",", notes.Where(n => n.activeSelf).Select(n => n.name));
        Assert.Equal("fire,torch,cavern_ice,ice_wall,gem_eyes_1,gem_eyes_2", Shown());
        // notes[5] is gem_eyes_2; HelpNotes was given the player as camera, and passing true lets
        // the search reach an inactive billboard.
        Assert.Equal(level.rig.player.transform, notes[5].GetComponentInChildren<VerticalBillboard>(true).lookAtTarget);

        level.fire.StartFire();
        Run(1.54f);
        Assert.Equal("torch,cavern_ice,ice_wall,gem_eyes_1,gem_eyes_2", Shown());
        Assert.DoesNotContain(silex, s => s.gameObject.activeSelf);
        Send(level.lighter, "OnTriggerEnter", level.torch.GetComponent<Collider>());
        Host.Step(0.02f);
        Assert.Equal("cavern_ice,ice_wall,gem_eyes_1,gem_eyes_2", Shown());
        // The first two blocks are golem ice and hide cavern_ice; the gem ice hides ice_wall only
        // after about 4 s, with golem_eyes_1 following just after.
        MeltAll(level, level.ice.Take(2));
        Host.Step(0.02f);
        Assert.Equal("ice_wall,gem_eyes_1,gem_eyes_2", Shown());
        MeltAll(level, level.ice.Skip(2));
        Run(3.9f);
        Assert.Equal("gem_eyes_1,gem_eyes_2", Shown());
        Run(0.1f);
        Assert.Equal("golem_eyes_1,gem_eyes_1,gem_eyes_2", Shown());

        level.Hold(level.rig.left, level.gems[0]);
        Send(level.sockets[0], "OnTriggerEnter", level.gems[0].GetComponent<Collider>());
        // After the first eye, golem_eyes_2 shows between about 2.9 and 3.1 s; after the second,
        // every note stays hidden for about 15 s before golem_feed_1 shows.
        Run(2.9f);
        Assert.Equal("gem_eyes_1,gem_eyes_2", Shown());
        Run(0.2f);
        Assert.Equal("golem_eyes_2,gem_eyes_1,gem_eyes_2", Shown());
        level.Hold(level.rig.right, level.gems[1]);
        Send(level.sockets[1], "OnTriggerEnter", level.gems[1].GetComponent<Collider>());
        Run(14.9f);
        Assert.Equal("", Shown());
        Run(0.2f);
        Assert.Equal("golem_feed_1", Shown());

        level.Hold(level.rig.left, level.fruit[0]);
        Send(level.mouth, "OnTriggerEnter", level.fruit[0].GetComponent<Collider>());
        Run(3.1f);
        Assert.Equal("golem_feed_2", Shown());
        level.Hold(level.rig.right, level.fruit[1]);
        Send(level.mouth, "OnTriggerEnter", level.fruit[1].GetComponent<Collider>());
        Run(4f);
        Assert.Equal("", Shown());
    }

    [Fact]
    public void AFruitEatenBeforeTheFeedingNoteShowsDropsIt()
    {
        (MainLevel level, GameObject[] notes, _) = Level();
        level.fire.StartFire();
        Run(1.54f);
        Send(level.lighter, "OnTriggerEnter", level.torch.GetComponent<Collider>());
        MeltAll(level, level.ice);
        Host.Step(0.02f);
        foreach (int eye in new[] { 0, 1 })
        {
            level.Hold(level.rig.left, level.gems[eye]);
            Send(level.sockets[eye], "OnTriggerEnter", level.gems[eye].GetComponent<Collider>());
            Host.Step(0.02f);
        }
        level.Hold(level.rig.left, level.fruit[0]);
        Send(level.mouth, "OnTriggerEnter", level.fruit[0].GetComponent<Collider>());
        // 800 frames of 0.02 s cover 16 s, longer than the 15 s wait before golem_feed_1 in the
        // first test, so a fruit eaten early must keep that note hidden throughout while
        // golem_feed_2 ends up shown.
        for (int frame = 0; frame < 800; frame++)
        {
            Host.Step(0.02f);
            Assert.False(notes[6].activeSelf);
        }
        Assert.True(notes[7].activeSelf);
    }

    [Fact]
    public void NotesFollowGrabsThePlayerAndTheirObject()
    {
        GameObject scene = new GameObject("Scene");
        // The scene is wired while inactive and switched on once at the end, so no component runs
        // before its fields are set.
        scene.SetActive(false);
        GrabbableObject crystal = Make("Crystal", scene).AddComponent<GrabbableObject>();
        GrabbedHelpNote appear = Tip("Appear", scene, crystal, GrabbedHelpNote.Condition.AppearWhenGrabbed);
        appear.noteDuration = 1f;
        GrabbedHelpNote disappear = Tip("Disappear", scene, crystal, GrabbedHelpNote.Condition.DisappearWhenGrabbed);
        var billboard = appear.GetComponent<VerticalBillboard>();
        billboard.lookAtTarget = Make("Camera", scene).transform;
        billboard.lookAtTarget.position = new Vector3(0f, 0f, -5f);
        billboard.displayNearObject = true;
        billboard.objectToFollow = crystal.gameObject;
        billboard.distanceToObject = new Vector3(0f, 0.5f, 0f);
        var detector = Make("Cave", scene).AddComponent<PlayerDetector>();
        Make("Note", detector.gameObject);
        GameObject player = Make("Player", scene);
        player.tag = "Player";
        scene.SetActive(true);
        GameObject Shown(Component tip) => tip.transform.GetChild(0).gameObject;
        crystal.transform.position = new Vector3(1f, 0f, 0f);
        Host.Step(0.02f);
        Host.Step(0.02f);
        Assert.False(Shown(appear).activeSelf || Shown(detector).activeSelf);
        Assert.True(Shown(disappear).activeSelf);
        // The billboard sits at the crystal's (1, 0, 0) plus the (0, 0.5, 0) offset and points
        // straight at the camera.
        Assert.Equal(new Vector3(1f, 0.5f, 0f), billboard.transform.position);
        Assert.Equal(0f, Vector3.Angle(billboard.transform.forward, billboard.lookAtTarget.position - billboard.transform.position), 0);

        crystal.IsGrabbed(true);
        Host.Step(0.02f);
        Assert.True(Shown(appear).activeSelf);
        Assert.False(Shown(disappear).activeSelf);
        // With noteDuration 1, the appear note is gone about 1.02 s into a grab; a fresh grab
        // shows it again and a release hides it.
        Run(1.02f);
        Assert.False(Shown(appear).activeSelf);
        crystal.IsGrabbed(false);
        Host.Step(0.02f);
        crystal.IsGrabbed(true);
        Host.Step(0.02f);
        Assert.True(Shown(appear).activeSelf);
        crystal.IsGrabbed(false);
        Host.Step(0.02f);
        Assert.False(Shown(appear).activeSelf);

        // A collider on an untagged object leaves the detector's note hidden; the Player-tagged
        // CharacterController shows it and its exit hides it.
        Send(detector, "OnTriggerEnter", crystal.gameObject.AddComponent<BoxCollider>());
        Assert.False(Shown(detector).activeSelf);
        Collider body = player.AddComponent<CharacterController>();
        Send(detector, "OnTriggerEnter", body);
        Assert.True(Shown(detector).activeSelf);
        Send(detector, "OnTriggerExit", body);
        Assert.False(Shown(detector).activeSelf);

        // Deactivating the followed object deactivates the tip itself, not just its note.
        crystal.gameObject.SetActive(false);
        Host.Step(0.02f);
        Assert.False(appear.gameObject.activeSelf);
    }
}
