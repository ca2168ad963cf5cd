// The host's part of the start: builds the scene that Unity would load from the game's scene
// file, with the objects, prefabs and references that the scripts expect, wires the menu's
// buttons and toggles as the scene would, and loads it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Scene
{
    /// <summary>
    /// Handles kept so Program can read state without searching the hierarchy; Build sets each one.
    /// </summary>
    public GameObject controller, camera, gameOverPanel, achievementNotify, skinInformation, backgroundInformation;
    public GameController game;
    public UIController ui;
    public GroundController ground;
    public SlinkyController3 slinky;
    public AchievementController achievements;
    public UnlockController unlocks;
    public AdvertController ads;
    public AudioSource stepSound, warningSound;
    public MeshRenderer background;
    public Text gameOverScore, classicScores, survivalScores;
    /// <summary>
    /// Panels by short name, such as "skins" or "scores"; filled by Panel and listed by Show.
    /// </summary>
    public readonly Dictionary<string, GameObject> panels = new Dictionary<string, GameObject>();
    /// <summary>
    /// Every button and toggle that Click can press, by label name. Several can share a name, like
    /// the two "retry" buttons, and they are tried in the order they were added.
    /// </summary>
    readonly List<(string name, Selectable control, Action press)> controls = new List<(string, Selectable, Action)>();

    /// <summary>Builds and loads the scene on an empty stage and runs its first frame.</summary>
    public static Scene Load()
    {
        // Order matters: the stage is emptied before anything is built, every object and reference
        // exists before Host.Load, and one frame runs so the first command meets a started scene.
        Host.Reset();
        Scene scene = new Scene();
        scene.Build();
        Host.Load();
        Host.Frame(1 / 60f);
        return scene;
    }

    static GameObject Make(string name, Transform parent, params Type[] components)
    {
        GameObject go = new GameObject(name, components);
        // With worldPositionStays false, the local position, rotation and scale stay as set
        // relative to the parent; a null parent gives a root object.
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// RectTransform is listed first, so UI objects are created with it in place of a plain
    /// Transform.
    /// </summary>
    static GameObject Ui(string name, Transform parent, params Type[] components) =>
        Make(name, parent, [typeof(RectTransform), .. components]);

    static Text Label(string name, Transform parent, string text = "")
    {
        Text label = Ui(name, parent, typeof(Text)).GetComponent<Text>();
        label.text = text;
        return label;
    }

    static GameObject Prefab(GameObject go)
    {
        // Returns the same object so a prefab can be made and assigned in one expression.
        Host.MakePrefab(go);
        return go;
    }

    Toggle AddToggle(string name, Transform parent, bool on, Action<Toggle> press)
    {
        // The child label shows the toggle's name, the same name Click looks it up by.
        Toggle toggle = Ui(name, parent, typeof(Image), typeof(Toggle)).GetComponent<Toggle>();
        Label(name + " label", toggle.transform, name);
        toggle.isOn = on;
        // The press action receives the toggle itself, so handlers can read or flip isOn; Click
        // calls this action rather than any toggle event.
        controls.Add((name, toggle, () => press(toggle)));
        return toggle;
    }

    Button AddButton(string name, Transform parent, Action press)
    {
        Button button = Ui(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
        Label(name + " label", button.transform, name);
        // Click presses through onClick.Invoke, so every listener on the button runs, not only
        // this one.
        button.onClick.AddListener(() => press());
        controls.Add((name, button, button.onClick.Invoke));
        return button;
    }

    Toggle PanelToggle(string name, Transform parent, int panel) =>
        AddToggle(name, parent, false, t => { t.isOn = !t.isOn; ui.openPanel(panel); });

    GameObject Panel(string name, Transform canvas)
    {
        // A second Panel call with the same name would replace the entry; each name is used once
        // here.
        panels[name] = Ui(name + " panel", canvas, typeof(Image));
        return panels[name];
    }

    GameObject Information(string name, Transform parent)
    {
        // Title and Description labels plus a Preview image; Show reads them back in this order.
        GameObject info = Ui(name, parent);
        Label("Title", info.transform);
        Label("Description", info.transform);
        Ui("Preview", info.transform, typeof(Image));
        return info;
    }

    static GameObject Tile(string name, Type unlock)
    {
        // Built without a parent and made into a prefab; the Unlock subtype passed in sets its
        // classID, as BackgroundUnlock's constructor does.
        GameObject tile = Ui(name, null, typeof(Image), typeof(Button), typeof(Outline), unlock);
        Ui("Art", tile.transform, typeof(Image));
        return Prefab(tile);
    }

    static GameObject SegmentPrefab(string name, string start, string end, bool impact, bool updateColor)
    {
        // Carries two SpringJoint2D components besides the rigid body, line renderer and collider.
        GameObject go = Make(name, null, typeof(Segment), typeof(Rigidbody2D), typeof(SpringJoint2D), typeof(SpringJoint2D),
            typeof(LineRenderer), typeof(MeshRenderer), typeof(BoxCollider2D));
        // This tag is what Segments searches for, so every spring segment must carry it.
        go.tag = "SlinkySegment";
        go.layer = 9;
        // Only the skins flagged for impact get a ParticleSystem.
        if (impact)
            go.AddComponent<ParticleSystem>();
        Segment segment = go.GetComponent<Segment>();
        segment.startColor = Step.hexToColor(start);
        segment.endColor = Step.hexToColor(end);
        segment.updateColor = updateColor;
        // The line material is named after the skin field, which is how Show reports the skin the
        // spring wears.
        go.GetComponent<LineRenderer>().material = new Material { name = name };
        return Prefab(go);
    }

    /// <summary>
    /// A background material is a plain colour, named so Show can report which one is applied.
    /// </summary>
    static Material Mat(string name, string hex) => new Material { name = name, color = Step.hexToColor(hex) };

    /// <summary>
    /// Creates every object the scripts reference and assigns each reference. The skin prefabs are
    /// written into UnlockController's fields by reflection, and only the rainbow skin gets
    /// updateColor.
    /// </summary>
    void Build()
    {
        // SlinkyController3 updates before GroundController, so the stair is shifted by the spring's
        // position in this frame, not the last one (after a retry that one is stale).
        controller = Make("GameController", null, typeof(GameController), typeof(UIController), typeof(SlinkyController3),
            typeof(GroundController), typeof(AchievementController), typeof(HighscoreController2), typeof(AudioController),
            typeof(BackgroundController), typeof(UnlockController), typeof(UnlockImages), typeof(AdvertController),
            typeof(AudioSource), typeof(AudioSource));
        controller.tag = "GameController";
        for (int i = 0; i < 3; i++)
            Make("Step outline " + i, controller.transform, typeof(LineRenderer));
        game = controller.GetComponent<GameController>();
        ui = controller.GetComponent<UIController>();
        ground = controller.GetComponent<GroundController>();
        slinky = controller.GetComponent<SlinkyController3>();
        achievements = controller.GetComponent<AchievementController>();
        unlocks = controller.GetComponent<UnlockController>();
        ads = controller.GetComponent<AdvertController>();

        // The camera starts at z -10; CameraController stores this position in Awake, so its reset
        // returns here.
        camera = Make("Main Camera", null, typeof(Camera), typeof(CameraController));
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 0, -10);
        Make("Last liner", null, typeof(LineRenderer)).tag = "Slinky_lastlinerenderer";
        background = Make("Background", null, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
        // BackgroundController puts the material on this renderer and parents prefab instances to
        // it.
        controller.GetComponent<BackgroundController>().background = background;

        GameObject stair = Make("Stair", null, typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider2D), typeof(Step));
        stair.tag = "Step";
        stair.layer = 8;
        // A unit quad centred on the origin: vertices 0 and 1 are the left edge, bottom then top,
        // and 2 and 3 the right edge. The transform's scale gives each step its size, which Land
        // relies on to find the top face.
        stair.GetComponent<MeshFilter>().mesh = new Mesh
        {
            vertices = [new Vector3(-0.5f, -0.5f, 0), new Vector3(-0.5f, 0.5f, 0), new Vector3(0.5f, -0.5f, 0), new Vector3(0.5f, 0.5f, 0)]
        };
        Step step = stair.GetComponent<Step>();
        step.inactiveStart = Step.hexToColor("#D8D8D8");
        step.inactiveEnd = Step.hexToColor("#808080");
        step.successStart = Step.hexToColor("#A8F0A0");
        step.successEnd = Step.hexToColor("#2E8B22");
        step.failedStart = Step.hexToColor("#F0A0A0");
        step.failedEnd = Step.hexToColor("#8B2222");
        ground.stairPrefab = Prefab(stair);

        AudioSource[] sources = controller.GetComponents<AudioSource>();
        AudioController audio = controller.GetComponent<AudioController>();
        // The controller carries two AudioSources in the order they were added: the first plays
        // steps, the second the warning.
        audio.stepSource = stepSound = sources[0];
        audio.warningSource = warningSound = sources[1];
        warningSound.clip = new AudioClip { name = "warning" };
        // Five step clips, "step 1" to "step 5". AudioController.hitStep clamps the combo position
        // to the last index, so position 7 plays "step 5".
        audio.stepSounds = Enumerable.Range(1, 5).Select(i => new AudioClip { name = "step " + i }).ToArray();

        // One segment prefab a skin: its colour ramp, and an impact effect for some.
        foreach ((string field, string start, string end, bool impact) in new[] {
            ("skin_default", "#0000FF", "#00A0FF", false), ("skin_red", "#FF0000", "#800000", false),
            ("skin_green", "#00FF00", "#008000", false), ("skin_cyan", "#00FFFF", "#008080", false),
            ("skin_purple", "#A020F0", "#500070", false), ("skin_yellow", "#FFFF00", "#C0A000", false),
            ("skin_firy", "#FFD000", "#FF2000", false), ("skin_icy", "#FFFFFF", "#40C0FF", false),
            ("skin_disco", "#400060", "#C040FF", false), ("skin_yingyang", "#FFFFFF", "#000000", false),
            ("skin_bones", "#F0F0E0", "#909080", false), ("skin_bloodylarry", "#C00000", "#400000", true),
            ("skin_ghostly_apparition", "#FFFFFFC0", "#A0A0FF40", false), ("skin_trippin_rainbows", "#FF0000", "#0000FF", false),
            ("skin_blingking", "#FFD700", "#B8860B", true), ("skin_icequeen", "#E0FFFF", "#4080FF", true),
            ("skin_zeus", "#FFFFA0", "#4040FF", true) })
            typeof(UnlockController).GetField(field).SetValue(unlocks, SegmentPrefab(field, start, end, impact, field == "skin_trippin_rainbows"));
        // Two backgrounds come with a prefab; the others only set a material.
        unlocks.bg_landscape = Prefab(Make("Landscape", null, typeof(MeshRenderer)));
        unlocks.bg_supermario = Prefab(Make("Oddly familiar", null, typeof(MeshRenderer)));
        unlocks.bg_white_mat = Mat("white", "#FFFFFF");
        unlocks.bg_blue_mat = Mat("blue", "#203080");
        unlocks.bg_red_mat = Mat("red", "#802020");
        unlocks.bg_green_mat = Mat("green", "#208040");
        unlocks.bg_purple_mat = Mat("purple", "#602080");
        unlocks.bg_yellow_mat = Mat("yellow", "#E0C020");
        unlocks.bg_fire_gradient = Mat("fire gradient", "#FF6020");
        unlocks.bg_ice_gradient = Mat("ice gradient", "#A0E0FF");
        UnlockImages images = controller.GetComponent<UnlockImages>();
        foreach (var field in typeof(UnlockImages).GetFields())
            field.SetValue(images, new Sprite { name = field.Name });
        // Skin and background tiles share one layout and differ only in their Unlock component.
        unlocks.skinPrefab = Tile("Skin tile", typeof(SkinUnlock));
        unlocks.backgroundPrefab = Tile("Background tile", typeof(BackgroundUnlock));
        achievements.achievementImage = new Sprite { name = "achievement" };

        Transform canvas = Ui("Canvas", null).transform;
        ui.logo = Ui("Logo", canvas, typeof(Image)).GetComponent<Image>();
        ui.scoreText = Label("Score", canvas);
        ui.comboText = Label("Combo", canvas);
        ui.timeLeftText = Label("Time left", canvas);
        ui.topButtonHolder = Ui("Top buttons", canvas).GetComponent<RectTransform>();
        ui.topButtonHolder.localPosition = new Vector3(0, 300, 0);
        ui.rightButtonHolder = Ui("Right buttons", canvas).GetComponent<RectTransform>();
        ui.rightButtonHolder.localPosition = new Vector3(400, 0, 0);
        Transform top = ui.topButtonHolder, right = ui.rightButtonHolder;
        // Makes the pressed mode toggle the only one on, then lets UIController act. Clicking
        // survival turns classic off and survival on; clicking classic while it is on leaves it
        // on.
        Action<Toggle> mode = t =>
        {
            ui.mode_classic.isOn = t == ui.mode_classic;
            ui.mode_survival.isOn = t == ui.mode_survival;
            ui.toggleModes();
        };
        ui.mode_classic = AddToggle("classic", top, true, mode);
        ui.mode_survival = AddToggle("survival", top, false, mode);
        AddToggle("pause", top, false, t =>
        {
            // The toggle's state decides the call: turned on pauses, turned off resumes.
            t.isOn = !t.isOn;
            if (t.isOn) game.pauseGame(); else game.unpauseGame();
        });
        ui.toggleUIButton = AddToggle("ui", canvas, false, t => { t.isOn = !t.isOn; ui.toggleUI(); });
        ui.toggleAchievementsButton = PanelToggle("achievements", right, UIController.PANEL_ACHIEVEMENTS);
        ui.toggleUnlocksButton = PanelToggle("skins", right, UIController.PANEL_SKINS);
        ui.toggleHighscoresButton = PanelToggle("scores", right, UIController.PANEL_SCORES);
        ui.toggleHelpButton = PanelToggle("help", right, UIController.PANEL_HELP);
        ui.toggleOptionsButton = PanelToggle("options", right, UIController.PANEL_OPTIONS);

        ui.panelAchievements = Panel("achievements", canvas);
        ui.panelSkins = Panel("skins", canvas);
        // The skins panel holds both tile grids, both information blocks and the apply button, so
        // while the panel is hidden Click refuses the button and ClickTile reports hidden tiles.
        unlocks.skinHolder = Ui("Skins", ui.panelSkins.transform);
        unlocks.backgroundHolder = Ui("Backgrounds", ui.panelSkins.transform);
        unlocks.skinInformation = skinInformation = Information("Skin information", ui.panelSkins.transform);
        unlocks.backgroundInformation = backgroundInformation = Information("Background information", ui.panelSkins.transform);
        // Show reports whether this button is interactable, and Click refuses it when it is not.
        unlocks.ButtonApplyChanges = AddButton("apply", ui.panelSkins.transform, unlocks.ApplyChanges);
        HighscoreController2 highscores = controller.GetComponent<HighscoreController2>();
        ui.panelScores = Panel("scores", canvas);
        Transform scores = ui.panelScores.transform;
        // Each text is shared with HighscoreController2, which writes the lists that Show reads
        // back.
        highscores.classicScoresText = classicScores = Label("Classic scores", scores);
        highscores.survivalScoresText = survivalScores = Label("Survival scores", scores);
        ui.panelHelp = Panel("help", canvas);
        Label("Help", ui.panelHelp.transform, "Flick the spring from its top, then shape the coming steps by dragging them.");
        ui.panelOptions = Panel("options", canvas);

        highscores.gameOverPanel = gameOverPanel = Ui("Game over panel", canvas, typeof(Image));
        highscores.gameOverScoreText = gameOverScore = Label("Game over score", gameOverPanel.transform);
        // One retry button sits on the game-over panel, and another on the canvas starts hidden.
        // Both call ui.resetGame, and Click presses whichever is visible and clickable first.
        AddButton("retry", gameOverPanel.transform, ui.resetGame);
        ui.gameOverPanel_retry = AddButton("retry", canvas, ui.resetGame);
        ui.gameOverPanel_retry.gameObject.SetActive(false);

        // The Icon image comes before the Name and Description labels, so the pop-up's Text
        // children are name then description.
        ui.achievementNotify = achievementNotify = Ui("Achievement pop-up", canvas, typeof(Image));
        Ui("Icon", achievementNotify.transform, typeof(Image));
        Label("Name", achievementNotify.transform);
        Label("Description", achievementNotify.transform);
    }

    /// <summary>Presses a visible, clickable button or toggle; else says why not.</summary>
    public string Click(string name)
    {
        // Matches the exact, case-sensitive name.
        var found = controls.Where(c => c.name == name).ToList();
        if (found.Count == 0)
            return "no button or toggle called " + name;
        // Presses only the first match that is active in the hierarchy and interactable, so a
        // hidden parent panel blocks it too. If none qualifies, nothing runs.
        foreach (var c in found)
            if (c.control.gameObject.activeInHierarchy && c.control.interactable)
            {
                c.press();
                return "";
            }
        return "refused: " + name + " is hidden or not clickable";
    }

    /// <summary>
    /// Includes inactive tiles, so a hidden tile is reported as hidden rather than missing; skins
    /// come before backgrounds.
    /// </summary>
    public IEnumerable<Unlock> Tiles() =>
        unlocks.skinHolder.GetComponentsInChildren<Unlock>(true).Concat(unlocks.backgroundHolder.GetComponentsInChildren<Unlock>(true));

    public string ClickTile(string id)
    {
        // The first tile with that ID is used.
        Unlock tile = Tiles().FirstOrDefault(t => t.unlockID == id);
        if (tile == null)
            return "no tile " + id;
        if (!tile.gameObject.activeInHierarchy)
            return "refused: tile " + id + " is hidden";
        // Runs the tile button's listeners directly, as a real click would.
        tile.GetComponent<Button>().onClick.Invoke();
        return "";
    }

    /// <summary>The steps in their slots, the wall (slot -1) first.</summary>
    public List<Step> Steps() =>
        GameObject.FindGameObjectsWithTag("Step").Select(g => g.GetComponent<Step>())
            .OrderBy(s => s.name == GroundController.WALLNAME ? -1 : s.index).ToList();

    /// <summary>The spring's segments in the spring's order, top first.</summary>
    public List<Segment> Segments() =>
        GameObject.FindGameObjectsWithTag("SlinkySegment").Select(g => g.GetComponent<Segment>()).OrderBy(s => s.getIndex()).ToList();

    /// <summary>The step in the slot, not the wall; null if there is none.</summary>
    public Step Slot(int slot) => Steps().FirstOrDefault(s => s.index == slot && s.name != GroundController.WALLNAME);

    /// <summary>
    /// Stands in for the fall: sets the spring upright on top of the step in the slot, its last
    /// segment one segment height above the step.
    /// </summary>
    public string Land(int slot)
    {
        // Slot never returns the wall, even when the wall's index matches.
        Step step = Slot(slot);
        if (step == null)
            return "no step in slot " + slot;
        List<Segment> segments = Segments();
        // The top face is the centre plus half the world height, since the mesh spans -0.5 to 0.5.
        float top = step.transform.position.y + step.transform.lossyScale.y / 2;
        for (int i = 0; i < segments.Count; i++)
        {
            // Segment i goes 0.1 × (count − i) above the face, so the last sits lowest: with 10
            // segments and a step top of 0.5, segment 0 goes to 1.5 and segment 9 to 0.6, all at
            // the step's x.
            segments[i].transform.position = new Vector3(step.transform.position.x, top + 0.1f * (segments.Count - i), 0);
            // Only position and rotation are set; the rigid bodies' velocities are left as they
            // are.
            segments[i].transform.rotation = Quaternion.identity;
        }
        return "";
    }
}
