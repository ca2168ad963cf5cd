/*
 * Each test drives the scene through text commands, then reads back the scene's components, the
 * game controller and its UI. The commands are clicks, pointer down, move and up, landings on a
 * stair slot, and frame advances. Slots are fixed places on the stair, so after a shift a step
 * object stays the same but its index drops by one. Several tests call Restart to load the scene
 * again on the same PlayerPrefs file, which checks what a round or a choice leaves saved for the
 * next start.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One test a job of the game, played as a player would.</summary>
public class JobTests : GameTest
{
    [Fact]
    public void Start_builds_stair_and_spring_and_opens_help_only_on_the_first_start()
    {
        // The help panel opens on a fresh PlayerPrefs file; the restart below reuses that file and
        // finds it closed.
        Assert.True(scene.panels["help"].activeSelf);
        Assert.Equal(10, scene.Steps().Count(s => s.name != GroundController.WALLNAME));
        Assert.Single(scene.Steps(), s => s.name == GroundController.WALLNAME);
        // Slot 5 holds the first step; the spring's last segment must rest within 1 unit of its
        // centre horizontally and no more than 0.2 above its top edge.
        Step first = Slot(5);
        Assert.Equal(GroundController.FIRSTSTEPNAME, first.name);
        Vector3 bottom = scene.Segments().Last().transform.position;
        Assert.InRange(bottom.x, first.posX - 1, first.posX + 1);
        Assert.InRange(bottom.y - (first.posY + first.height / 2), 0, 0.2f);
        Assert.Equal("skin_default", scene.Segments()[0].lineRenderer.material.name);
        Assert.Equal("blue", scene.background.material.name);

        Restart();
        Assert.False(scene.panels["help"].activeSelf);
    }

    [Fact]
    public void Flick_near_the_top_segment_pulls_it_toward_the_cursor_until_the_first_landing()
    {
        Rigidbody2D top = scene.Segments()[0].rb;
        // This flick starts at y 11, too far from the top segment to grab it, so no force follows;
        // the one at 9.5 is near enough.
        Do("click help", "down 0.5 11", "move 3 11", "up");
        Assert.Equal(0f, top.force.x);

        Do("down 0.5 9.5", "move 3 9.5", "up", "frames 40");
        Assert.True(top.force.x > 0);
        // The pointer moved only along x, so the pull has no vertical part.
        Assert.Equal(0f, top.force.y);
        Assert.False(scene.ui.logo.enabled);
        Assert.True(scene.ui.scoreText.enabled);

        // After the first landing the same flick, started right on the top segment, leaves the
        // force unchanged.
        LandNext();
        float force = top.force.x;
        Vector3 p = top.transform.position;
        Do($"down {p.x} {p.y}", $"move {p.x + 3} {p.y}", "up");
        Assert.Equal(force, top.force.x);
    }

    [Fact]
    public void Landings_on_new_steps_score_ten_times_the_combo_position()
    {
        Do("click help");
        int[] scores = new int[3];
        for (int i = 0; i < 3; i++)
        {
            LandNext();
            scores[i] = scene.game.getScore();
        }
        Do("frames 1");
        // Each landing adds ten times its place in the combo: 10, then 10 + 20 = 30, then 30 + 30
        // = 60.
        Assert.Equal(new[] { 10, 30, 60 }, scores);
        Assert.True(scene.game.getGameRunning());
        Assert.Equal("Combo x 3", scene.ui.comboText.text);
        // The step sound clip follows the combo count.
        Assert.Equal("step 3", scene.stepSound.clip.name);
        Assert.Equal(3, scene.Steps().Count(s => s.slinkyLanded));
        Assert.All(scene.Steps().Where(s => s.slinkyLanded),
            s => Near(s.successEnd, s.GetComponent<MeshFilter>().mesh.colors[0]));
    }

    [Fact]
    public void Stair_shifts_once_the_spring_passes_slot_6_and_the_camera_follows_it()
    {
        // Landing on slot 6 leaves the stair as it is; landing on slot 7 shifts every step down
        // one index and adds one step, so the old slot 14 step now sits at 13.
        Do("click help", "land 6", "frames 1");
        Step seventh = Slot(7), last = Slot(14);
        Assert.Equal(6, Slot(6).index);
        Assert.Equal(10, scene.Steps().Count(s => s.name != GroundController.WALLNAME));

        Do("land 7", "frames 1");
        Assert.Equal(6, seventh.index);
        Assert.Equal(13, last.index);
        Assert.NotSame(last, Slot(14));
        Assert.Equal(11, scene.Steps().Count(s => s.name != GroundController.WALLNAME));
        Vector3 mean = scene.slinky.getAverageSlinkyPosition(), camera = scene.camera.transform.position;
        // The camera sits 1.5 to the right of the spring's mean position, at the same height.
        Near(mean.x + 1.5f, camera.x);
        Near(mean.y, camera.y);
    }

    [Fact]
    public void Dragging_a_step_reshapes_it_moves_the_later_steps_and_outlines_it_while_held()
    {
        Step step = Slot(7), next = Slot(8);
        LineRenderer[] outline = scene.controller.GetComponentsInChildren<LineRenderer>();
        // The press at (4, 2) grabs the slot 7 step and the move goes 0.5 right and 0.5 down. Its
        // width grows from 2 to 2.5 and its height shrinks from 15 to 14.5. Its centre moves by
        // half the growth to 4.25, so the left edge stays put, and the next step moves 0.5 right.
        Do("click help", "down 4 2", "move 4.5 1.5");
        Near(2.5f, step.transform.localScale.x);
        Near(14.5f, step.transform.localScale.y);
        Near(4.25f, step.transform.position.x);
        Near(6.5f, next.transform.position.x);
        Near(-8f, next.transform.position.y);
        // The controller's outline lines are 0.1 wide only while the step is held and drop to 0 on
        // release.
        Assert.All(outline, l => Assert.Equal(0.1f, l.startWidth));

        Do("up");
        Assert.All(outline, l => Assert.Equal(0f, l.startWidth));
    }

    [Fact]
    public void Idle_round_counts_down_from_3_s_ends_at_6_s_and_saves_the_score()
    {
        // The round starts on the first landing; 200 idle frames pass the 3 s mark, so the
        // countdown shows and the warning plays, and 170 more pass the 6 s end.
        Do("click help", "land 6", "frames 200");
        Assert.StartsWith("Time left: 2.", scene.ui.timeLeftText.text);
        Assert.True(scene.warningSound.isPlaying);

        Do("frames 170");
        Assert.True(scene.game.gameEnded);
        Assert.Equal("Time left: 0.00s", scene.ui.timeLeftText.text);
        Assert.True(scene.gameOverPanel.activeSelf);
        Assert.Equal("10", scene.gameOverScore.text);

        // The restart reads the saved classic score back from the same PlayerPrefs file.
        Restart();
        Do("click scores");
        Assert.Equal("1. 10", scene.classicScores.text.Trim());
    }

    [Fact]
    public void Survival_round_shows_and_submits_its_time()
    {
        Do("click help", "click survival", "land 6", "frames 90");
        Assert.Equal(GameController.MODE_SURVIVAL, scene.game.getRunningGameMode());
        // In survival the score text shows the elapsed round time in the formatTime layout.
        Assert.StartsWith("00:01:", scene.ui.scoreText.text);

        Do("frames 300", "click scores");
        string time = GameController.formatTime(scene.game.getTime());
        // 390 frames after the landing the round has ended by idling with a time from 5 up to 7
        // seconds, and that time goes only to the survival list.
        Assert.Matches("^00:0[56]:[0-9][0-9]$", time);
        Assert.Equal("1. " + time, scene.survivalScores.text.Trim());
        Assert.Equal("", scene.classicScores.text);
    }

    [Fact]
    public void Fast_game_over_unlocks_its_achievement_a_pop_up_and_its_skin_with_its_impact_effect()
    {
        // 362 frames after the first landing reach the idle end, which unlocks the very-fast
        // achievement and its skin, marked new.
        Do("click help", "land 6", "frames 362");
        Assert.True(scene.achievements.achievements["ACHIEVEMENT_DI_VERY_FAST"].unlocked);
        Assert.True(scene.achievementNotify.activeSelf);
        Text[] texts = scene.achievementNotify.GetComponentsInChildren<Text>();
        Assert.Equal("Die Very Fast", texts[0].text);
        Unlock skin = Tile(UnlockController.SKIN_BLOODYLARRY);
        Assert.True(skin.unlocked);
        Assert.Equal(Unlock.STATE_NEW, skin.currentState);

        Do("frames 90");
        // The pop-up title fades: 90 frames in its alpha is 0.75, and 150 frames later the pop-up
        // is gone.
        Near(0.75f, texts[0].color.a);
        Do("frames 150");
        Assert.False(scene.achievementNotify.activeSelf);

        Restart();
        Assert.True(Tile(UnlockController.SKIN_BLOODYLARRY).unlocked);
        // The unlock survives the restart; with the skin applied, the last segment, which rests on
        // the stair, plays its particle system while the top one stays still.
        Do("click skins", "tile SKIN_BLOODYLARRY", "click apply", "click skins", "land 6");
        Assert.True(scene.Segments().Last().GetComponent<ParticleSystem>().isPlaying);
        Assert.False(scene.Segments()[0].GetComponent<ParticleSystem>().isPlaying);
    }

    [Fact]
    public void Panel_toggles_open_one_panel_at_a_time_and_the_ui_toggle_hides_the_bars()
    {
        // Lists the keys of the panels currently open, separated by spaces.
        string Open() => string.Join(" ", scene.panels.Where(p => p.Value.activeSelf).Select(p => p.Key));
        Do("click help");
        Assert.Equal("", Open());
        Do("click achievements");
        Assert.Equal("achievements", Open());
        Do("click skins");
        Assert.Equal("skins", Open());
        // Clicking the open panel's own toggle closes it.
        Do("click skins");
        Assert.Equal("", Open());

        // The ui toggle hides the button bars and shows the retry button; while they are hidden a
        // panel click is answered with "refused", and a second toggle restores both.
        Do("click ui");
        Assert.False(scene.ui.topButtonHolder.gameObject.activeSelf);
        Assert.True(scene.ui.gameOverPanel_retry.gameObject.activeSelf);
        Assert.StartsWith("refused", Do("click skins"));
        Do("click ui");
        Assert.True(scene.ui.rightButtonHolder.gameObject.activeSelf);
        Assert.False(scene.ui.gameOverPanel_retry.gameObject.activeSelf);
    }

    [Fact]
    public void Applied_skin_and_background_rebuild_the_spring_and_load_on_the_next_start()
    {
        // SKIN_CYAN is still locked, so choosing it shows its large sprite and the achievement
        // that unlocks it, but apply stays off.
        Do("click help", "click skins", "tile SKIN_CYAN");
        Assert.Equal("s_cyan_l", scene.skinInformation.GetComponentInChildren<Image>().sprite.name);
        Assert.Contains("Achievement: Pointer", scene.skinInformation.GetComponentsInChildren<Text>()[1].text);
        Assert.False(scene.unlocks.ButtonApplyChanges.interactable);

        Do("tile SKIN_RED", "tile BG_WHITE");
        Assert.Equal("Red", scene.skinInformation.GetComponentInChildren<Text>().text);
        Assert.True(scene.unlocks.ButtonApplyChanges.interactable);
        // Apply rebuilds the spring with the red material and swaps the background; the white one
        // has no child objects.
        Do("click apply");
        Assert.Equal("skin_red", scene.Segments()[0].lineRenderer.material.name);
        Assert.Equal("white", scene.background.material.name);
        Assert.Equal(0, scene.background.transform.childCount);

        // After a restart both choices are active and the spring is built red again.
        Restart();
        Assert.Equal(Unlock.STATE_ACTIVE, Tile(UnlockController.SKIN_RED).currentState);
        Assert.Equal(Unlock.STATE_ACTIVE, Tile(UnlockController.BG_WHITE).currentState);
        Segment top = scene.Segments()[0];
        Assert.Equal("skin_red", top.lineRenderer.material.name);
        Near(Color.red, top.startColor);
        Assert.Equal("white", scene.background.material.name);
    }

    [Fact]
    public void Retry_clears_the_round_and_rebuilds_stair_and_spring()
    {
        Do("click help", "click skins", "tile BG_SUPERMARIO", "click apply", "click skins");
        // The landing on 7 restarts the idle clock, so the round has ended 380 frames later,
        // before retry is clicked.
        Do("land 6", "land 7", "frames 380", "click retry");
        Assert.False(scene.game.gameEnded || scene.game.getGameRunning());
        Assert.Equal(0, scene.game.getScore());
        Assert.False(scene.gameOverPanel.activeSelf);
        Assert.Equal("", scene.ui.scoreText.text + scene.ui.comboText.text + scene.ui.timeLeftText.text);
        // Retry leaves ten unlanded steps, a 20-segment spring and the camera back at x 2, and
        // keeps exactly one copy of the background's child.
        Assert.Equal(10, scene.Steps().Count(s => s.name != GroundController.WALLNAME && !s.slinkyLanded));
        Assert.Equal(20, scene.Segments().Count);
        Near(2f, scene.camera.transform.position.x);
        Assert.Equal("Oddly familiar(Clone)", scene.background.transform.GetChild(0).name);
        Assert.Equal(1, scene.background.transform.childCount);
        Assert.False(scene.warningSound.isPlaying || scene.stepSound.isPlaying);
        // Two ad requests have been counted by this point.
        Assert.Equal(2, scene.ads.requests);
    }

    [Fact]
    public void Pause_stops_the_round_clock_and_unpause_resumes_it()
    {
        // While paused, 400 frames, more than the idle end needs, leave the clock and the round
        // untouched.
        Do("click help", "land 6", "frames 30", "click pause");
        float time = scene.game.getTime();
        Do("frames 400");
        Assert.True(scene.game.paused());
        Assert.Equal(time, scene.game.getTime());
        Assert.False(scene.game.gameEnded);

        Do("click pause", "frames 30");
        Assert.True(scene.game.getTime() > time);
    }

    [Fact]
    public void Landed_step_fades_its_start_colour_a_fifth_toward_its_end_over_0_7_s()
    {
        Step step = Slot(6);
        Mesh mesh = step.GetComponent<MeshFilter>().mesh;
        Near(step.inactiveStart, mesh.colors[1]);
        Do("click help", "land 6", "frames 20");
        // The landed step's start colour fades only a fifth of the way to its end colour; 20
        // frames in, the green channel lies between that target and the start.
        Color faded = step.successStart + (step.successEnd - step.successStart) * 0.2f;
        Assert.InRange(mesh.colors[1].g, faded.g, step.successStart.g - 0.001f);

        Do("frames 30");
        Near(faded, mesh.colors[1]);
        Near(step.successEnd, mesh.colors[0]);
        // Each step has its own mesh instance, so recolouring one leaves the others alone.
        Assert.NotSame(mesh, Slot(7).GetComponent<MeshFilter>().mesh);
    }
}
