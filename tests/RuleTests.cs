/*
 * Each test pins down one rule the game's jobs rely on: which landings score or fail, how far a
 * drag may reshape a step, how the stair grows, and the idle countdown. Others cover text and
 * colour helpers, angle conventions, segment ordering, tile layout, the apply button and
 * achievement unlocking. Most drive the scene through the same commands as the job tests, while
 * the helper tests call static methods directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules that the jobs rest on, related cases together.</summary>
public class RuleTests : GameTest
{
    [Fact]
    public void Skipped_steps_fail_and_break_the_combo_but_the_first_step_does_not()
    {
        Step skipped = Slot(7), first = Slot(5);
        // Landing on 8 after 6 marks the skipped slot 7 as landed in its failed colour, while the
        // first step at slot 5 stays unlanded. The score is 10 for slot 6 plus 10 for slot 8,
        // since the skip resets the combo.
        Do("click help", "land 6", "land 8");
        Assert.True(skipped.slinkyLanded);
        Near(skipped.failedEnd, skipped.GetComponent<MeshFilter>().mesh.colors[0]);
        Assert.False(first.slinkyLanded);
        Assert.Equal(20, scene.game.getScore());

        LandNext();
        Do("frames 1");
        // The next landing is second in the new combo and adds 20, giving 40.
        Assert.Equal(40, scene.game.getScore());
        Assert.Equal("Combo x 2", scene.ui.comboText.text);
    }

    [Fact]
    public void Drag_keeps_the_width_and_the_top_edge_below_the_previous_step_within_bounds()
    {
        Step step = Slot(7);
        float Top() => step.posY + step.height / 2;
        // Dragging far right caps the width at 4 and far left floors it at 0.5; in both cases the
        // left edge stays at 3 (5 - 4/2 and 3.25 - 0.5/2).
        Do("click help", "down 4 2", "move 14 2");
        Near(4f, step.width);
        Near(5f, step.posX);
        Do("move -10 2");
        Near(0.5f, step.width);
        Near(3.25f, step.posX);
        Do("move -10 20");
        // Dragging up stops the top edge at 4.5 and dragging down stops it at 1, where the bottom
        // edge sits at -12.5, a height of 13.5.
        Near(4.5f, Top());
        Do("move -10 -20");
        Near(1f, Top());
        Near(-12.5f, step.posY - step.height / 2);
    }

    [Fact]
    public void First_step_wall_and_landed_steps_cannot_be_dragged()
    {
        Do("click help", "land 6");
        Step first = Slot(5), landed = Slot(6), wall = scene.Steps()[0];
        // Drags are tried on the first step, on the wall and on the landed slot 6 step; none of
        // them changes a scale.
        Do("down 0 7", "move 1 6", "up", "down -6 14", "move -5 13", "up", "down 2 4", "move 3 3", "up");
        Assert.Equal(new Vector3(2, 15, 1), first.transform.localScale);
        Assert.Equal(new Vector3(2, 15, 1), landed.transform.localScale);
        Assert.Equal(new Vector3(10, 30, 1), wall.transform.localScale);
    }

    [Fact]
    public void Each_shift_adds_a_step_at_the_right_edge_of_the_last_and_keeps_at_most_15()
    {
        Do("click help");
        for (int i = 0; i < 8; i++)
        {
            Step before = Slot(14);
            LandNext();
            Step added = Slot(14);
            // A landing that did not shift the stair leaves the same step in slot 14 and is
            // skipped.
            if (added == before)
                continue;
            Assert.Equal(13, before.index);
            // The added step's left edge meets the right edge of the previous last step, which has
            // moved to index 13.
            Near(before.posX + before.width / 2, added.posX - added.width / 2);
            Assert.InRange(added.width, 0.5f, 3.5f);
            Assert.InRange(before.posY - added.posY, 0.5f, 3.5f);
            Assert.Equal(15f, added.height);
        }
        // After the shifts the stair holds 15 steps and the first step has been removed.
        Assert.Equal(15, scene.Steps().Count(s => s.name != GroundController.WALLNAME));
        Assert.DoesNotContain(scene.Steps(), s => s.name == GroundController.FIRSTSTEPNAME);
    }

    [Fact]
    public void Countdown_shows_after_3_idle_seconds_and_a_landing_restarts_it()
    {
        // 170 idle frames stay under the 3 s threshold, so there is no countdown text or warning
        // yet.
        Do("click help", "land 6", "frames 170");
        Assert.Equal("", scene.ui.timeLeftText.text);
        Assert.False(scene.warningSound.isPlaying);

        // A landing restarts the idle clock: 170 frames later there is still no text, 180 more
        // leave just over a tenth of a second, and 15 more end the round with 10 + 20 = 30 points.
        LandNext();
        Do("frames 170");
        Assert.Equal("", scene.ui.timeLeftText.text);
        Do("frames 180");
        Assert.False(scene.game.gameEnded);
        Assert.StartsWith("Time left: 0.1", scene.ui.timeLeftText.text);
        Do("frames 15");
        Assert.True(scene.game.gameEnded);
        Assert.Equal("30", scene.gameOverScore.text);
    }

    [Theory]
    [InlineData(75.438f, "01:15:43")]
    [InlineData(609.5f, "10:09:50")]
    [InlineData(0.05f, "00:00:05")]
    [InlineData(6000f, "100:00:00")]
    public void FormatTime_pads_minutes_seconds_and_floored_hundredths(float time, string text)
    {
        Assert.Equal(text, GameController.formatTime(time));
    }

    [Fact]
    public void HexToColor_reads_six_or_eight_digits_with_or_without_a_prefix()
    {
        // Channels are read as digit pairs divided by 255; without an alpha pair alpha is 1, and
        // three digits are too few and throw.
        Near(new Color(1, 128 / 255f, 0, 1), Step.hexToColor("#FF8000"));
        Near(new Color(0, 1, 0, 128 / 255f), Step.hexToColor("0x00FF0080"));
        Near(new Color(0x12 / 255f, 0x34 / 255f, 0x56 / 255f), Step.hexToColor("123456"));
        Assert.Throws<ArgumentOutOfRangeException>(() => Step.hexToColor("#FFF"));
    }

    [Fact]
    public void Angles_count_counter_clockwise_from_up_both_ways()
    {
        // 0 degrees points up and angles grow counter-clockwise, so left is 90 and right 270;
        // vectorFromAngle returns (-sin, cos), so -90 points right.
        Assert.Equal(0f, SlinkyController3.angleFromVector(new Vector3(0, 1, 0)));
        Near(90f, SlinkyController3.angleFromVector(new Vector3(-1, 0, 0)));
        Near(180f, SlinkyController3.angleFromVector(new Vector3(0, -1, 0)));
        Near(270f, SlinkyController3.angleFromVector(new Vector3(1, 0, 0)));
        foreach (float angle in new[] { 0f, 30f, 135f, 200f, 270f })
        {
            Vector3 v = SlinkyController3.vectorFromAngle(angle);
            Near(-MathF.Sin(angle * MathF.PI / 180), v.x);
            Near(MathF.Cos(angle * MathF.PI / 180), v.y);
            Near(angle, SlinkyController3.angleFromVector(v));
        }
        Near(1f, SlinkyController3.vectorFromAngle(-90).x);
    }

    [Fact]
    public void Landing_end_segment_above_another_segment_swaps_places_with_it()
    {
        Do("click help", "land 6");
        List<Segment> segments = scene.Segments();
        // Segment 19, the end of the spring, is on layer 9.
        Assert.Equal(9, segments[19].gameObject.layer);

        Step step = Slot(7);
        float top = step.posY + step.height / 2;
        // Segments 0 to 17 are stacked above slot 7, with segment 18 just over its top and 19
        // above that. After one frame the two swap indices, the object that was segment 19 keeps
        // layer 9, and the landing adds 20 to make 30.
        for (int i = 0; i < 18; i++)
            segments[i].transform.position = new Vector3(step.posX, top + 2.2f - 0.1f * i, 0);
        segments[18].transform.position = new Vector3(step.posX, top + 0.06f, 0);
        segments[19].transform.position = new Vector3(step.posX, top + 0.16f, 0);
        Do("frames 1");
        Assert.Equal(18, segments[19].getIndex());
        Assert.Equal(19, segments[18].getIndex());
        Assert.Equal(9, segments[19].gameObject.layer);
        Assert.Equal(30, scene.game.getScore());
    }

    [Fact]
    public void Tiles_sit_four_a_row_and_the_holders_fit_their_rows()
    {
        List<Unlock> skins = scene.Tiles().Where(t => t.classID == Unlock.UNLOCK_SKIN_ID).ToList();
        Assert.Equal(17, skins.Count);
        // Columns are 115.5 apart (15.5 to 362 over three gaps), and rows are too (-71 to -186.5).
        Near(15.5f, skins[0].transform.localPosition.x);
        Near(-71f, skins[0].transform.localPosition.y);
        Near(362f, skins[3].transform.localPosition.x);
        Near(15.5f, skins[4].transform.localPosition.x);
        Near(-186.5f, skins[4].transform.localPosition.y);
        // 17 skins need five rows: 5 × 115.5 + 70 = 647.5; the background holder's 416.5 is three
        // rows plus the same 70.
        Near(647.5f, scene.unlocks.skinHolder.GetComponent<RectTransform>().sizeDelta.y);
        Near(416.5f, scene.unlocks.backgroundHolder.GetComponent<RectTransform>().sizeDelta.y);
    }

    [Fact]
    public void Apply_is_clickable_only_while_an_unlocked_item_other_than_the_active_one_is_chosen()
    {
        Button apply = scene.unlocks.ButtonApplyChanges;
        // The button is checked after each tile choice; SKIN_DEFAULT is the active skin on a fresh
        // start, so picking it turns apply off.
        Do("click help", "click skins", "tile SKIN_GREEN");
        Assert.True(apply.interactable);
        Do("tile SKIN_DEFAULT");
        Assert.False(apply.interactable);
        Do("tile BG_RED", "tile SKIN_ZEUS");
        Assert.True(apply.interactable);
        Do("tile BG_LANDSCAPE_ABIRDS");
        Assert.False(apply.interactable);
        // A click on apply while it is off is answered with "refused".
        Assert.StartsWith("refused", Do("click apply"));
    }

    [Fact]
    public void Achievement_unlocks_once_and_the_last_of_the_others_unlocks_all()
    {
        AchievementController a = scene.achievements;
        Text name = scene.achievementNotify.GetComponentsInChildren<Text>(true)[0];
        // The first unlock shows the pop-up. After 90 frames, a repeat unlock and an unknown id
        // leave its fade at 0.75 as if neither call happened, and the yellow skin is marked new.
        a.unlockAchievement("ACHIEVEMENT_SURVIVE_1");
        Do("frames 90");
        a.unlockAchievement("ACHIEVEMENT_SURVIVE_1");
        a.unlockAchievement("NO_SUCH_ACHIEVEMENT");
        Do("frames 1");
        Near(0.75f, name.color.a);
        Assert.Equal(Unlock.STATE_NEW, Tile(UnlockController.SKIN_YELLOW).currentState);

        List<string> others = a.achievements.Keys.Where(k => k != "ACHIEVEMENT_ALL_ACHIEVEMENTS").ToList();
        // Unlocking all but one of the other achievements is not enough; the last one unlocks the
        // completionist achievement and SKIN_ZEUS, and the pop-up shows its name.
        foreach (string id in others.Take(others.Count - 1))
            a.unlockAchievement(id);
        Assert.False(a.achievements["ACHIEVEMENT_ALL_ACHIEVEMENTS"].unlocked);
        a.unlockAchievement(others.Last());
        Assert.True(a.achievements["ACHIEVEMENT_ALL_ACHIEVEMENTS"].unlocked);
        Assert.True(Tile(UnlockController.SKIN_ZEUS).unlocked);
        Assert.Equal("Completionist", name.text);
    }

    [Fact]
    public void Classic_combo_and_score_thresholds_unlock_their_achievements()
    {
        Dictionary<string, Achievement> a = scene.achievements.achievements;
        Do("click help");
        // Scores run 10, 30, 60 and onward, so 8 landings give 360 and 9 give 450; the combo
        // achievement comes at 6 landings and the points one at 9.
        for (int landings = 1; landings <= 9; landings++)
        {
            LandNext();
            Assert.Equal(landings >= 6, a["ACHIEVEMENT_COMBO_1"].unlocked);
            Assert.Equal(landings >= 9, a["ACHIEVEMENT_POINTS_1"].unlocked);
        }
        Assert.True(Tile(UnlockController.SKIN_CYAN).unlocked);
        Assert.False(a["ACHIEVEMENT_ADFREE_VERSION"].unlocked || a["ACHIEVEMENT_LEADERBOARD_WEEKLY"].unlocked);
    }

    [Fact]
    public void Mode_is_kept_for_the_round_so_survival_unlocks_by_time_only()
    {
        Dictionary<string, Achievement> a = scene.achievements.achievements;
        // The mode click during a survival round does not change the running mode; a landing every
        // 100 frames keeps the round alive.
        Do("click help", "click survival", "land 6", "click classic");
        for (int i = 0; i < 9; i++)
        {
            Do("frames 100");
            LandNext();
        }
        Assert.Equal(GameController.MODE_SURVIVAL, scene.game.getRunningGameMode());
        Assert.True(a["ACHIEVEMENT_SURVIVE_1"].unlocked);
        Assert.False(a["ACHIEVEMENT_COMBO_1"].unlocked || a["ACHIEVEMENT_POINTS_1"].unlocked);

        // 400 idle frames end the round, and the retry round runs in the classic mode chosen
        // earlier.
        Do("frames 400", "click retry", "land 6");
        Assert.Equal(GameController.MODE_CLASSIC, scene.game.getRunningGameMode());
    }
}
