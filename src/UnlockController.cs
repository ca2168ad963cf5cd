/*
 * Builds the catalogue of unlockable spring skins and backgrounds, lays their thumbnails out in
 * two grids, and applies and saves the player's choice. Initialize must run first. It gathers
 * sibling components, creates every entry, positions the thumbnails and restores the saved skin
 * and background from PlayerPrefs. All entries live in one dictionary keyed by unlock ID, and
 * achievement-driven entries are also indexed by achievement ID, which is how
 * unlockedNewAchievement finds them. Clicks move a per-kind selection and enable the apply button.
 * ApplyChanges turns the selection into the active entry, hands its prefab or material to the
 * slinky and background controllers, and stores its ID.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UnlockController : MonoBehaviour {

    public Button ButtonApplyChanges;

    private GameController gameController;

    /// <summary>
    /// Each constant is an unlock ID. It serves as the key into names and is the string stored in
    /// PlayerPrefs, so changing a value stops an already saved choice from being found.
    /// </summary>
    public const string SKIN_DEFAULT = "SKIN_DEFAULT";
    public const string SKIN_RED = "SKIN_RED";
    public const string SKIN_GREEN = "SKIN_GREEN";
    public const string SKIN_CYAN = "SKIN_CYAN";
    public const string SKIN_PURPLE = "SKIN_PURPLE";
    public const string SKIN_YELLOW = "SKIN_YELLOW";
    public const string SKIN_FIRY = "SKIN_FIRY";
    public const string SKIN_ICY = "SKIN_ICY";
    public const string SKIN_DISCO = "SKIN_DISCO";
    public const string SKIN_YINGYANG = "SKIN_YINGYANG";
    public const string SKIN_BONES = "SKIN_BONES";
    public const string SKIN_GHOSTLY_APPARITION = "SKIN_GHOSTLY_APPARITION";
    public const string SKIN_TRIPPIN_RAINBOWS = "SKIN_TRIPPIN_RAINBOWS";
    public const string SKIN_BLINGKING = "SKIN_BLINGKING";
    public const string SKIN_ICEQUEEN = "SKIN_ICEQUEEN";
    public const string SKIN_BLOODYLARRY = "SKIN_BLOODYLARRY";
    public const string SKIN_ZEUS = "SKIN_ZEUS";
    public const string SKIN_HELLRYDER = "SKIN_HELLRYDER";

    public const string BG_WHITE = "BG_WHITE";
    public const string BG_BLUE = "BG_BLUE";
    public const string BG_RED = "BG_RED";
    public const string BG_GREEN = "BG_GREEN";
    public const string BG_PURPLE = "BG_PURPLE";
    public const string BG_YELLOW = "BG_YELLOW";
    public const string BG_FIRE_GRADIENT = "BG_FIRE_GRADIENT";
    public const string BG_ICE_GRADIENT = "BG_ICE_GRADIENT";
    public const string BG_SUPERMARIO = "BG_SUPERMARIO";
    /// <summary>
    /// The stored value differs from the constant's name; the string value is what gets saved and
    /// looked up.
    /// </summary>
    public const string BG_LANDSCAPE = "BG_LANDSCAPE_ABIRDS";


    private UIController uiController;
    private SlinkyController3 slinkyController;
    private AchievementController aController;
    private BackgroundController bgController;

    /// <summary>
    /// names holds every entry by unlock ID. unlockBgs and unlockSkins are keyed by achievement ID
    /// and only hold entries whose achievement ID exists in aController.achievements.
    /// Dictionary.Add throws on a repeated key, so two entries sharing an unlock ID, or sharing an
    /// achievement ID within one kind, would abort setup.
    /// </summary>
    private Dictionary<string, Unlock> names = new Dictionary<string, Unlock>();
    private Dictionary<string, Unlock> unlockBgs = new Dictionary<string, Unlock>();
    private Dictionary<string, Unlock> unlockSkins = new Dictionary<string, Unlock>();

    /// <summary>
    /// PlayerPrefs keys under which the active skin and background unlock IDs are stored.
    /// </summary>
    private string SAVENAME_SKINS = "SAVED_SKIN";
    private string SAVENAME_BACKGROUND = "SAVED_BACKGROUND";

    private float outlineSize = 5f;
    /// <summary>
    /// Grid metrics for createUI in UI units: thumbnails are 100 square with 15.5 gaps and must fit
    /// 480 wide, and every row is shifted 70 down from the holder's top.
    /// </summary>
    private float padding = 15.5f;
    private float thumbnailSize = 100f;
    private float contentWidth = 480f;
    private float topSetOff = -70f;

    private UnlockImages unlockImages;
    public Sprite sprite_locked;
    public Sprite sprite_unlocked;

    public GameObject skinPrefab;
    public GameObject backgroundPrefab;
    public GameObject skinHolder;
    public GameObject backgroundHolder;
    public GameObject skinInformation;
    public GameObject backgroundInformation;

    //selected (not saved)
    Unlock activeSkin;
    /// <summary>
    /// These stay null until the first click or ApplyChanges, which fill them from the active
    /// entries before comparing.
    /// </summary>
    Unlock selectedSkin;
    Unlock activeBackground;
    Unlock selectedBackground;

    /// <summary>
    /// Segment prefabs handed to slinkyController when the matching skin becomes active.
    /// </summary>
    public GameObject skin_default;
    public GameObject skin_red;
    public GameObject skin_green;
    public GameObject skin_cyan;
    public GameObject skin_purple;
    public GameObject skin_yellow;
    public GameObject skin_firy;
    public GameObject skin_icy;
    public GameObject skin_disco;
    public GameObject skin_yingyang;
    public GameObject skin_bones;
    public GameObject skin_ghostly_apparition;
    public GameObject skin_trippin_rainbows;
    public GameObject skin_blingking;
    public GameObject skin_bloodylarry;
    public GameObject skin_icequeen;
    public GameObject skin_hellryder;
    public GameObject skin_zeus;

    /// <summary>
    /// The only background prefabs. Every other background is material-only and gets a null prefab.
    /// </summary>
    public GameObject bg_supermario;
    public GameObject bg_landscape;

    public Material bg_blue_mat;
    public Material bg_red_mat;
    public Material bg_white_mat;
    public Material bg_green_mat;
    public Material bg_purple_mat;
    public Material bg_yellow_mat;
    public Material bg_ice_gradient;
    public Material bg_fire_gradient;


    /// <summary>
    /// The order matters. The components must be fetched before createSkins, which reads
    /// aController and unlockImages. createUI needs names filled, and loadBackgroundAndSkin needs
    /// both the lookups and the placed thumbnails. The apply button starts disabled because nothing
    /// is pending yet.
    /// </summary>
    public void Initialize()
    {
        ButtonApplyChanges.interactable = false;
        uiController = GetComponent<UIController>();
        aController = GetComponent<AchievementController>();
        slinkyController = GetComponent<SlinkyController3>();
        gameController = GetComponent<GameController>();
        bgController = GetComponent<BackgroundController>();
        unlockImages = GetComponent<UnlockImages>();
        createSkins();
        createBackgrounds();
        createUI();
        loadBackgroundAndSkin();
    }

    /// <summary>
    /// Both dictionaries are checked independently rather than with else-if, so one achievement
    /// could unlock a skin and a background together. Unknown IDs are ignored.
    /// </summary>
    public void unlockedNewAchievement(string achievementID)
    {
        if(unlockSkins.ContainsKey(achievementID))
        {
            Unlock u = unlockSkins[achievementID];
            // The new outline is only applied when unlock() returns true, so the highlight marks a
            // fresh unlock and isn't reapplied.
            if(u.unlock())
            {
                u.setOutline(Unlock.STATE_NEW);
            }
        }
        if(unlockBgs.ContainsKey(achievementID))
        {
            Unlock u = unlockBgs[achievementID];
            if(u.unlock())
            {
                u.setOutline(Unlock.STATE_NEW);
            }
        }
    }

    private void loadBackgroundAndSkin()
    {
        // If nothing has been saved, the defaults are the landscape background and the default
        // skin. A stored ID must be a key of names, otherwise the indexer throws.
        string b = PlayerPrefs.GetString(SAVENAME_BACKGROUND, BG_LANDSCAPE);
        string s = PlayerPrefs.GetString(SAVENAME_SKINS, SKIN_DEFAULT);

        setActive(names[s]);
        // The restored skin's prefab is handed over before reset() is called on the slinky.
        slinkyController.setSegmentPrefab(activeSkin.prefab);
        slinkyController.reset();
        setActive(names[b]);
        // names[activeBackground.unlockID] is activeBackground itself; GetComponent reaches its
        // BackgroundUnlock for the material and prefab fields.
        BackgroundUnlock u = names[activeBackground.unlockID].GetComponent<BackgroundUnlock>();
        bgController.setBackgroundMaterial(u.material);
        bgController.setPrefab(u.prefab);
        bgController.applyChanges();
        // Fills both information panels so they describe the restored choices before any click.
        displayInfo(activeSkin);
        displayInfo(activeBackground);
    }

    /// <summary>
    /// Skins and backgrounds share one pass over names but keep separate row and column counters,
    /// so each kind starts its own grid at the top-left of its holder. Grid order is the order in
    /// which names enumerates its entries.
    /// </summary>
    private void createUI() { 

        int row = 0;
        int column = 0;
        int rowBG = 0;
        int columnBG = 0;

        foreach(var entry in names)
        {
            Unlock u = entry.Value;
            GameObject go = u.gameObject;
            Vector3 p = go.transform.localPosition;
            Image img = go.GetComponent<Image>();

            if(u.classID == Unlock.UNLOCK_SKIN_ID)
            {
                // Worked example: columns 0 to 3 give x = 15.5, 131.5, 247 and 362.5. Row 0 gives
                // y = 0 - 1 - 70 = -71, and row 1 gives -100 - 16.5 - 70 = -186.5. Because padding
                // * row is computed before adding 1, the extra 1 is not scaled by the row.
                p.x = (column * thumbnailSize) + (padding * (column + 1));
                p.y = (-row * thumbnailSize) - (padding * row + 1f) + topSetOff;
                go.transform.localPosition = p;
                // worldPositionStays is false, so the localPosition just set is kept relative to
                // the holder rather than converted.
                go.transform.SetParent(skinHolder.transform, false);

                column += 1;
                // After a placement the check asks whether one more thumbnail would fit. With
                // column 3 it gives 400 + 77.5 = 477.5 < 480, so a fourth fits. With column 4 it
                // gives 500 + 93 = 593 ≥ 480, so it wraps, giving four thumbnails per row.
                if((column + 1) * thumbnailSize + (column + 2) * padding >= contentWidth)
                {
                    column = 0;
                    row += 1;
                }

            }else if(u.classID == Unlock.UNLOCK_BACKG_ID)
            {
                p.x = (columnBG * thumbnailSize) + (padding * (columnBG + 1));
                p.y = (-rowBG * thumbnailSize) - (padding * rowBG + 1f) + topSetOff;
                go.transform.localPosition = p;
                go.transform.SetParent(backgroundHolder.transform, false);
                columnBG += 1;
                if ((columnBG + 1) * thumbnailSize + (columnBG + 2) * padding >= contentWidth)
                {
                    columnBG = 0;
                    rowBG += 1;
                }
            }
        }

        Vector2 sizeSkin = skinHolder.GetComponent<RectTransform>().sizeDelta;
        // row is the index of the last row in use, so row + 1 rows are counted and the 70 offset
        // is added back. For example, 17 skins fill rows 0 to 4, giving 5 * 115.5 + 70 = 647.5.
        sizeSkin.y = (row + 1) * thumbnailSize + (row + 1) * padding - topSetOff;

        skinHolder.GetComponent<RectTransform>().sizeDelta = sizeSkin;

        Vector2 sizeBg = backgroundHolder.GetComponent<RectTransform>().sizeDelta;
        // Ten backgrounds fill rows 0 to 2 (4, 4, 2), so rowBG is 2 and the height is 3 * 115.5 +
        // 70 = 416.5.
        sizeBg.y = (rowBG + 1) * thumbnailSize + (rowBG + 1) * padding - topSetOff;
        backgroundHolder.GetComponent<RectTransform>().sizeDelta = sizeBg;
    }

    /// <summary>
    /// Each call adds one skin. The order of the calls is the order the thumbnails are created in.
    /// </summary>
    private void createSkins()
    {
        createSkin("Blu","A plain blue spring. Everyone has this one.", string.Empty, SKIN_DEFAULT, unlockImages.s_blue_l, unlockImages.s_blue, skin_default);
        createSkin("Red", "This one's red.", string.Empty, SKIN_RED, unlockImages.s_red_l, unlockImages.s_red, skin_red);
        createSkin("Green", "A green spring.", string.Empty, SKIN_GREEN, unlockImages.s_green_l, unlockImages.s_green, skin_green);
        createSkin("Cyan", "Cyan color.", "ACHIEVEMENT_POINTS_1", SKIN_CYAN, unlockImages.s_cyan_l, unlockImages.s_cyan, skin_cyan);
        createSkin("Purple", "Purple color.", "ACHIEVEMENT_COMBO_2", SKIN_PURPLE, unlockImages.s_purple_l, unlockImages.s_purple, skin_purple);
        createSkin("Yellow", "Yellow color", "ACHIEVEMENT_SURVIVE_1", SKIN_YELLOW, unlockImages.s_yellow_l, unlockImages.s_yellow, skin_yellow);
        createSkin("Firy hot", "A spring in firy red colors.", "ACHIEVEMENT_POINTS_2", SKIN_FIRY, unlockImages.s_firy_l, unlockImages.s_firy, skin_firy);
        createSkin("Icy Cold", "A spring in ice cold colors.", "ACHIEVEMENT_SURVIVE_3", SKIN_ICY, unlockImages.s_icy_l, unlockImages.s_icy, skin_icy);
        createSkin("Dark light", "A spring in dark purple shades.", "ACHIEVEMENT_POINTS_3", SKIN_DISCO, unlockImages.s_disco_l, unlockImages.s_disco, skin_disco);
        createSkin("Ying & Yang", "A spring representing light and shadow.", "ACHIEVEMENT_COMBO_4", SKIN_YINGYANG, unlockImages.s_yingyang_l, unlockImages.s_yingyang, skin_yingyang);
        createSkin("Bones", "Very spooky", "ACHIEVEMENT_SURVIVE_4", SKIN_BONES, unlockImages.s_bones_l, unlockImages.s_bones, skin_bones);
        createSkin("Bloody Larry", "This spring spreads \"tomato juice\" with every impact.", "ACHIEVEMENT_DI_VERY_FAST", SKIN_BLOODYLARRY, unlockImages.s_bloody_l, unlockImages.s_bloody, skin_bloodylarry);
        createSkin("Ghostly Apparition", "Even spookier", "ACHIEVEMENT_SURVIVE_5", SKIN_GHOSTLY_APPARITION, unlockImages.s_ghostly_l, unlockImages.s_ghostly, skin_ghostly_apparition);
        createSkin("Tripping rainbows", "Simulating the effect of certain mushrooms", "ACHIEVEMENT_POINTS_5", SKIN_TRIPPIN_RAINBOWS, unlockImages.s_rainbow_l, unlockImages.s_rainbow, skin_trippin_rainbows);
        createSkin("Bling King", "A spring for showing off your wealth.", "ACHIEVEMENT_ADFREE_VERSION", SKIN_BLINGKING, unlockImages.s_blingking_l, unlockImages.s_blingking, skin_blingking);
        createSkin("Ice Queen", "A spring spreading cold wherever it goes.", "ACHIEVEMENT_LEADERBOARD_WEEKLY", SKIN_ICEQUEEN, unlockImages.s_icequeen_l, unlockImages.s_icequeen, skin_icequeen);
        createSkin("Zeus", "Blessed by the god of thunder, this spring controls lightning.", "ACHIEVEMENT_ALL_ACHIEVEMENTS", SKIN_ZEUS, unlockImages.s_zeus_l, unlockImages.s_zeus, skin_zeus);
   }

    private void createSkin(string name, string description, string achievementId, string unlockID, Sprite locked, Sprite unlocked, GameObject prefab)
    {
        // Each skin gets its own thumbnail instance. createUI later parents and positions it.
        GameObject skin = Instantiate(skinPrefab);
        SkinUnlock s = skin.GetComponent<SkinUnlock>();

        string achievementName = string.Empty;
        // Only an achievement known to aController gets a display name and an entry in
        // unlockSkins. Others have no achievement text and cannot be reached by
        // unlockedNewAchievement.
        if(aController.achievements.ContainsKey(achievementId))
        {
            achievementName = aController.achievements[achievementId].name;
            unlockSkins.Add(achievementId, s);
        }

        s.SetValues(name, description, achievementName, achievementId, unlockID, locked, unlocked, prefab);
        // Every skin goes into names whatever its achievement, so it can be shown, clicked and
        // restored from a saved ID.
        names.Add(s.unlockID, s);

    }

    private void createBackgrounds()
    {
        // Landscape comes first and matches the fallback in loadBackgroundAndSkin. It and Oddly
        // Familiar pair a prefab with bg_blue_mat.
        createBackground("Landscape", "Hills and clouds.", string.Empty, BG_LANDSCAPE, unlockImages.b_landscape_l, unlockImages.b_landscape, bg_landscape, bg_blue_mat);
        createBackground("White", "The default background.", string.Empty, BG_WHITE, unlockImages.b_white_l, unlockImages.b_white, null, bg_white_mat);
        createBackground("Blue", "Dark and sinister blue.", string.Empty, BG_BLUE, unlockImages.b_blue_l, unlockImages.b_blue, null, bg_blue_mat);
        createBackground("Red", "Red and threatening.", string.Empty, BG_RED, unlockImages.b_red_l, unlockImages.b_red, null, bg_red_mat);
        createBackground("Green", "Green and peaceful.", string.Empty, BG_GREEN, unlockImages.b_green_l, unlockImages.b_green, null, bg_green_mat);
        createBackground("Purple", "Purple and mysterious.", string.Empty, BG_PURPLE, unlockImages.b_purple_l, unlockImages.b_purple, null, bg_purple_mat);
        createBackground("Yellow", "Yellow and energetic.", string.Empty, BG_YELLOW, unlockImages.b_yellow_l, unlockImages.b_yellow, null, bg_yellow_mat);
        createBackground("Firy", "Firy like a sunset.", string.Empty, BG_FIRE_GRADIENT, unlockImages.b_firy_l, unlockImages.b_firy, null, bg_fire_gradient);
        createBackground("Icy", "Cold blue.", string.Empty, BG_ICE_GRADIENT, unlockImages.b_icy_l, unlockImages.b_icy, null, bg_ice_gradient);
        createBackground("Oddly Familiar", "An image from a passed, but not forgotten time.", string.Empty, BG_SUPERMARIO, unlockImages.b_mario_l, unlockImages.b_mario, bg_supermario, bg_blue_mat);
    }

    private void createBackground(string name, string description, string achievementId, string unlockID, Sprite locked, Sprite unlocked, GameObject prefab, Material material)
    {
        GameObject background = Instantiate(backgroundPrefab);
        BackgroundUnlock b = background.GetComponent<BackgroundUnlock>();

        string achievementName = string.Empty;
        if(aController.achievements.ContainsKey(achievementId))
        {
            achievementName = aController.achievements[achievementId].name;
            unlockBgs.Add(achievementId, b);
        }

        b.SetValues(name, description, achievementName, achievementId, unlockID, locked, unlocked, prefab);
        // SetValues has no material parameter, so the material is set separately, before the entry
        // is registered.
        b.material = material;
        names.Add(b.unlockID, b);
    }

    /// <summary>
    /// Receives the clicked thumbnail's GameObject. The selections are filled lazily so that the
    /// comparisons below never see null after Initialize has run.
    /// </summary>
    public void clickedOnUnlock(GameObject gameObject)
    {
        if(selectedSkin == null)
        {
            selectedSkin = activeSkin;
        }
        if(selectedBackground == null)
        {
            selectedBackground = activeBackground;
        }
        
        // SkinUnlock and BackgroundUnlock are stored as Unlock in names, so this lookup finds
        // either kind.
        Unlock u = gameObject.GetComponent<Unlock>();
        Debug.Log("clicked on: " + u.title);
        setSelected(u);
        // Info is shown even for a locked entry, with its locked sprite, so the player can see
        // what unlocks it.
        displayInfo(u);

        // The button is enabled if either kind has an unlocked selection that differs from the
        // active entry. For example, with the default skin active, clicking a locked Cyan with the
        // background unchanged leaves the button disabled.
        if ((selectedSkin.unlockID != activeSkin.unlockID && selectedSkin.unlocked) || (selectedBackground.unlockID != activeBackground.unlockID && selectedBackground.unlocked))
        {
            ButtonApplyChanges.interactable = true;
        }
        else
        {
            ButtonApplyChanges.interactable = false;
        }
    }

    /// <summary>
    /// Demoting the previous active entry to the default outline first keeps at most one active
    /// outline per kind.
    /// </summary>
    private void setActive(Unlock u)
    {
        if (u.classID == Unlock.UNLOCK_SKIN_ID)
        {
            if (activeSkin != null)
            {
                activeSkin.setOutline(Unlock.STATE_DEFAULT);
            }
            activeSkin = u;
            activeSkin.setOutline(Unlock.STATE_ACTIVE);
        }
        else if (u.classID == Unlock.UNLOCK_BACKG_ID)
        {
            if (activeBackground != null)
            {
                activeBackground.setOutline(Unlock.STATE_DEFAULT);
            }
            activeBackground = u;
            activeBackground.setOutline(Unlock.STATE_ACTIVE);
        }
    }

    private void setSelected(Unlock u)
    {
        if (u.classID == Unlock.UNLOCK_SKIN_ID)
        {
            // The active item keeps its outline when selected or deselected, so
            // the active marker isn't overwritten.
            if (selectedSkin != null && selectedSkin.currentState != Unlock.STATE_ACTIVE)
            {
                selectedSkin.setOutline(Unlock.STATE_DEFAULT);
            }
            // Example: the first skin click starts from selectedSkin equal to activeSkin. That
            // entry keeps its active outline, and only the newly clicked entry turns selected.
            selectedSkin = u;
            if (selectedSkin.currentState != Unlock.STATE_ACTIVE)
            {
                selectedSkin.setOutline(Unlock.STATE_SELECTED);
            }
        }
        else if (u.classID == Unlock.UNLOCK_BACKG_ID)
        {
            if (selectedBackground != null && selectedBackground.currentState != Unlock.STATE_ACTIVE) {
                selectedBackground.setOutline(Unlock.STATE_DEFAULT);
            }
            selectedBackground = u;
            if (selectedBackground.currentState != Unlock.STATE_ACTIVE)
            {
                selectedBackground.setOutline(Unlock.STATE_SELECTED);

            }
        }
    }

    private void setDefault(Unlock u)
    {
    }
    
    /// <summary>
    /// The title and description are the first two Text components found under the panel, inactive
    /// ones included, so their order in the hierarchy must not change. The preview is the first
    /// Image found, searching the panel object itself before its children.
    /// </summary>
    private void displayInfo(Unlock u)
    {

        string description = u.description;

        Text titleText=null;
        Text descriptionText=null;
        Image previewImage=null;


        if(u.classID == Unlock.UNLOCK_SKIN_ID)
        {
            Text[] texts = skinInformation.GetComponentsInChildren<Text>(true);
            titleText = texts[0];
            descriptionText = texts[1];
            previewImage = skinInformation.GetComponentInChildren<Image>(true);
        }
        else if(u.classID == Unlock.UNLOCK_BACKG_ID)
        {
            Text[] texts = backgroundInformation.GetComponentsInChildren<Text>(true);
            titleText = texts[0];
            descriptionText = texts[1];
            previewImage = backgroundInformation.GetComponentInChildren<Image>(true);
        }
        
        titleText.text = u.title;
        // The achievement line is appended only when a name was resolved in createSkin or
        // createBackground.
        if(u.achievementName != string.Empty && u.achievementName != null)
        {
            description = description + "\nAchievement: " + u.achievementName;
        }      
        descriptionText.text = description;
        // The sprite follows the entry's current unlocked flag, so calling this again after an
        // unlock switches the preview.
        if (!u.unlocked)
        {
            previewImage.sprite = u.sprite_locked;
        }
        else
        {
            previewImage.sprite = u.sprite_unlocked;
        }
        
    }

    /// <summary>
    /// Applies the same checks as clickedOnUnlock, so a call while nothing valid is pending changes
    /// no selection or outline, though it still saves PlayerPrefs and may reset.
    /// </summary>
    public void ApplyChanges()
    {
        if (selectedSkin == null)
        {
            selectedSkin = activeSkin;
        }
        if (selectedBackground == null)
        {
            selectedBackground = activeBackground;
        }


        // The skin is compared by reference and the background by unlock ID. Both are equivalent
        // here because names holds exactly one object per ID.
        if (selectedSkin != activeSkin && selectedSkin.unlocked)
        {
            setActive(selectedSkin);
            slinkyController.setSegmentPrefab(activeSkin.prefab);
            // Only the kind that changed is written, and a locked selection is never made active
            // or saved.
            PlayerPrefs.SetString(SAVENAME_SKINS, activeSkin.unlockID);
        }
        if (selectedBackground.unlockID != activeBackground.unlockID && selectedBackground.unlocked)
        {
            setActive(selectedBackground);
            BackgroundUnlock u = names[activeBackground.unlockID].GetComponent<BackgroundUnlock>();
            bgController.setBackgroundMaterial(u.material);
            bgController.setPrefab(u.prefab);
            PlayerPrefs.SetString(SAVENAME_BACKGROUND, activeBackground.unlockID);
        }
        // Flushes PlayerPrefs to storage so a change survives a restart.
        PlayerPrefs.Save();
        // The game is reset and the background rebuilt only when no game is running and none has
        // just ended. Otherwise the new values are only handed to the controllers, and
        // applyChanges is not called here.
        if (!gameController.getGameRunning() && !gameController.gameEnded)
        {
            uiController.resetGame();
            bgController.applyChanges();
        }
    }
}
