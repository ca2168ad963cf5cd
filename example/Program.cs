// The start: loads the scene and plays the player's part, a command a line from standard input.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// The usage text, also returned for an unknown word, a wrong number of words or a number that
    /// cannot be parsed.
    /// </summary>
    public const string Help = "commands: frames N | down X Y | move X Y | up | land SLOT | click NAME | tile ID | show";
    /// <summary>
    /// One frame at 60 per second; each command other than show advances the game by one such step
    /// at the end of Run.
    /// </summary>
    public const float FrameTime = 1 / 60f;

    public static void Main()
    {
        Scene scene = Scene.Load();
        Console.WriteLine("scene loaded; " + Help);
        string line;
        // Reads until standard input ends, when ReadLine returns null; every line works on the
        // same scene, so state carries over between commands.
        while ((line = Console.ReadLine()) != null)
        {
            string output = Run(scene, line);
            // Commands that succeed quietly return an empty string, and nothing is printed for
            // them.
            if (output != "")
                Console.WriteLine(output);
        }
    }

    /// <summary>Carries out one command; every one but show is followed by one frame.</summary>
    public static string Run(Scene scene, string line)
    {
        // Splits on single spaces and drops empty pieces, so "down  1 2" with two spaces still
        // gives three words, and a blank line returns at once without a frame.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0)
            return "";
        // Parses with the invariant culture, so "0.5" means the same on every locale; a bad number
        // throws FormatException, which is caught below.
        float F(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
        string output = "";
        try
        {
            // Matches the word and the word count together, so "up 1" or "down 3" falls through to
            // the default and gets the help with no frame.
            switch ((w[0], w.Length))
            {
                case ("show", 1):
                    // Returns before the frame at the end, so looking never advances the game.
                    return Show(scene);
                case ("frames", 2):
                    // Runs one frame fewer than asked because the frame after the switch completes
                    // the count: "frames 3" runs two frames here and one below. Zero or a negative
                    // count still runs that one frame.
                    for (int i = 1; i < int.Parse(w[1]); i++)
                        Host.Frame(FrameTime);
                    break;
                case ("down", 3):
                    Host.Press(F(1), F(2));
                    break;
                case ("move", 3):
                    Host.Move(F(1), F(2));
                    break;
                case ("up", 1):
                    Host.Release();
                    break;
                case ("land", 2):
                    // Land, Click and ClickTile return text only when they refuse; otherwise
                    // output stays empty.
                    output = scene.Land(int.Parse(w[1]));
                    break;
                case ("click", 2):
                    output = scene.Click(w[1]);
                    break;
                case ("tile", 2):
                    output = scene.ClickTile(w[1]);
                    break;
                default:
                    return Help;
            }
        }
        catch (FormatException)
        {
            // Only format errors become the help text, and they skip the frame. Other exceptions,
            // such as an overflowing int.Parse, are not caught here.
            return Help;
        }
        // The frame that follows every command that got through the switch, so the effect of a
        // press or click is processed before the next line is read.
        Host.Frame(FrameTime);
        return output;
    }

    /// <summary>
    /// Two decimals for x and y; z is dropped.
    /// </summary>
    static string P(Vector3 v) => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", v.x, v.y);
    static string N(float f) => f.ToString("F2", CultureInfo.InvariantCulture);
    /// <summary>
    /// Maps red, green and blue from 0..1 to two hex digits each, leaving alpha out. For example,
    /// 0.5 gives 127.5, which Math.Round rounds to the even 128, written "80".
    /// </summary>
    static string Hex(Color c) => "#" + string.Concat(new[] { c.r, c.g, c.b }.Select(v => ((int)Math.Round(v * 255)).ToString("X2")));
    /// <summary>
    /// Quotes the text and prefixes "hidden " when the component is disabled, so text that is set
    /// but not drawn can be told apart.
    /// </summary>
    static string Shown(Graphic g, string text) => (g.enabled ? "" : "hidden ") + "\"" + text + "\"";
    /// <summary>
    /// The unlock IDs of the tiles of one class in one state, joined by spaces, or "-" when none
    /// match.
    /// </summary>
    static string Ids(Scene scene, int classID, int state) =>
        string.Join(" ", scene.Tiles().Where(t => t.classID == classID && t.currentState == state).Select(t => t.unlockID).DefaultIfEmpty("-"));

    /// <summary>
    /// Builds a multi-line report with one line per area and numbers in the invariant culture; it
    /// only reads state and runs no frame.
    /// </summary>
    public static string Show(Scene scene)
    {
        GameController game = scene.game;
        UIController ui = scene.ui;
        StringBuilder s = new StringBuilder();
        string Mode(int mode) => mode == GameController.MODE_CLASSIC ? "classic" : "survival";
        // "next" comes from the classic toggle, and "mode" from what the game reports as running,
        // so the two can differ.
        s.AppendLine($"round: mode {Mode(game.getRunningGameMode())}, next {(ui.mode_classic.isOn ? "classic" : "survival")}, " +
            $"running {game.getGameRunning()}, ended {game.gameEnded}, paused {game.paused()}, score {game.getScore()}, time {N(game.getTime())}");
        s.AppendLine($"texts: logo {(ui.logo.enabled ? "shown" : "hidden")} alpha {N(ui.logo.color.a)}, score {Shown(ui.scoreText, ui.scoreText.text)}, " +
            $"combo {Shown(ui.comboText, ui.comboText.text)}, time left {Shown(ui.timeLeftText, ui.timeLeftText.text)}");
        // Lists panels by the keys Scene.Panel stored, only those whose own object is active, or
        // "none".
        s.AppendLine("panels: " + string.Join(" ", scene.panels.Where(p => p.Value.activeSelf).Select(p => p.Key).DefaultIfEmpty("none")) +
            $"; button bars {(ui.topButtonHolder.gameObject.activeSelf ? "shown" : "hidden")}, retry {(ui.gameOverPanel_retry.gameObject.activeSelf ? "shown" : "hidden")}");
        s.AppendLine("game over: " + (scene.gameOverPanel.activeSelf ? "shown, score " + scene.gameOverScore.text : "hidden"));
        // Each highscore text holds one numbered entry per line; Trim drops the final newline
        // before the lines are joined with commas.
        s.AppendLine($"highscores: classic [{scene.classicScores.text.Trim().Replace("\n", ", ")}] survival [{scene.survivalScores.text.Trim().Replace("\n", ", ")}]");
        var unlocked = scene.achievements.achievements.Where(a => a.Value.unlocked).Select(a => a.Key).ToList();
        // Passing true includes inactive children. In the pop-up that Scene builds, the two Text
        // children are the name label and then the description label.
        Text[] popup = scene.achievementNotify.GetComponentsInChildren<Text>(true);
        s.AppendLine($"achievements: {unlocked.Count}/{scene.achievements.achievements.Count} unlocked {string.Join(" ", unlocked)}; pop-up " +
            (scene.achievementNotify.activeSelf ? $"\"{popup[0].text}\" \"{popup[1].text}\" alpha {N(popup[0].color.a)}" : "hidden"));
        s.AppendLine("steps:");
        foreach (Step step in scene.Steps())
        {
            // The colour pair is printed only when the mesh has colours for more than three
            // vertices: vertex 1 then vertex 0, which in the stair mesh Scene builds are the
            // top-left and bottom-left corners.
            Color[] colors = step.GetComponent<MeshFilter>().mesh.colors;
            // The wall's index is not a slot, so it is printed as "-". Width and height come from
            // local scale, since the stair mesh is a unit square.
            s.AppendLine($"  slot {(step.name == GroundController.WALLNAME ? "-" : step.index.ToString())} {step.name} x {N(step.transform.position.x)} " +
                $"y {N(step.transform.position.y)} width {N(step.transform.localScale.x)} height {N(step.transform.localScale.y)} landed {step.slinkyLanded}" +
                (colors.Length > 3 ? $" colour {Hex(colors[1])}/{Hex(colors[0])}" : ""));
        }
        // Segments are ordered top first, so index 0 is the top one. The skin is read from its
        // line material's name, which Scene sets to the skin's field name.
        Segment top = scene.Segments()[0];
        s.AppendLine($"spring: top {P(top.transform.position)} mean {P(scene.slinky.getAverageSlinkyPosition())} camera {P(scene.camera.transform.position)} " +
            $"force {P(top.GetComponent<Rigidbody2D>().force)} skin {top.GetComponent<LineRenderer>().material.name}");
        s.AppendLine($"skins: active {Ids(scene, Unlock.UNLOCK_SKIN_ID, Unlock.STATE_ACTIVE)}, selected {Ids(scene, Unlock.UNLOCK_SKIN_ID, Unlock.STATE_SELECTED)}, " +
            $"new {Ids(scene, Unlock.UNLOCK_SKIN_ID, Unlock.STATE_NEW)}; backgrounds: active {Ids(scene, Unlock.UNLOCK_BACKG_ID, Unlock.STATE_ACTIVE)}, " +
            $"selected {Ids(scene, Unlock.UNLOCK_BACKG_ID, Unlock.STATE_SELECTED)}; apply {(scene.unlocks.ButtonApplyChanges.interactable ? "clickable" : "not clickable")}");
        // Each information block prints its Title and Description texts, then the name of the
        // Preview image's sprite, which may be missing.
        foreach (GameObject info in new[] { scene.skinInformation, scene.backgroundInformation })
            s.AppendLine($"{info.name}: " + string.Join(" / ", info.GetComponentsInChildren<Text>(true).Select(t => t.text.Replace("\n", " "))) +
                " / " + info.GetComponentInChildren<Image>(true).sprite?.name);
        Transform bg = scene.background.transform;
        // BackgroundController parents its prefab instance to this renderer's transform, so the
        // first child is the background prefab shown.
        s.AppendLine($"background: material {scene.background.material?.name}, prefab {(bg.childCount > 0 ? bg.GetChild(0).name : "none")}");
        s.AppendLine($"sounds: step {scene.stepSound.clip?.name} {(scene.stepSound.isPlaying ? "playing" : "stopped")}, warning {(scene.warningSound.isPlaying ? "playing" : "stopped")}");
        // Ads appear only as the request count that AdvertController keeps.
        s.Append($"ads: {scene.ads.requests} requested");
        return s.ToString();
    }
}
