/*
 * Abstract base for a selectable unlock tile, a button that shows a locked or unlocked sprite and
 * an outline that reflects its state. Whether the tile is unlocked comes from the achievement
 * named by achievementID in AchievementController. Clicks are passed to UnlockController together
 * with this GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class Unlock : MonoBehaviour {

    /// <summary>
    /// States passed to setOutline; STATE_DEFAULT is the only one drawn with a zero-width outline.
    /// </summary>
    public const int STATE_SELECTED = 0;
    public const int STATE_ACTIVE = 1;
    public const int STATE_NEW = 2;
    public const int STATE_DEFAULT = 3;

    public const int UNLOCK_SKIN_ID = 0;
    public const int UNLOCK_BACKG_ID = 1;


    Outline outline;
    Image image;
    AchievementController achievementController;
    UnlockController unlockController;

    Color outlineNew = new Color(1.0f, 0.874f, 0.0f);
    Color outlineActive = Color.cyan;
    Color outlineSelected = Color.white;

    float lineWidth = 7.0f;

    Button button;

    public int currentState;

    public Sprite sprite_locked;
    public Sprite sprite_unlocked;
    public bool unlocked;

    public int classID;
    public GameObject prefab;
    public string title;
    public string description;
    public string unlockCondition;
    public string achievementID;
    public string achievementName;
    public string unlockID;

    /// <summary>
    /// Takes the second Image found as the tile picture, so the child order of the prefab matters.
    /// SetValues writes to that picture, so Awake must have run before SetValues is called.
    /// </summary>
    void Awake() {
        //Get Generic Components
        Image[] images = GetComponentsInChildren<Image>();
        image = images[1];
        achievementController = GameObject.FindGameObjectWithTag("GameController").GetComponent<AchievementController>();
        unlockController = GameObject.FindGameObjectWithTag("GameController").GetComponent<UnlockController>();
        button = GetComponentInChildren<Button>();
        // The listener passes the whole GameObject so UnlockController can work out which tile was
        // clicked.
        button.onClick.AddListener(() => { unlockController.clickedOnUnlock(gameObject); });
        outline = GetComponent<Outline>();

        currentState = STATE_DEFAULT;
    }


    /// <summary>
    /// An achievementID that AchievementController does not know gives an empty achievementName,
    /// and the tile then counts as unlocked from the start; otherwise it copies that achievement's
    /// unlocked flag.
    /// </summary>
    public void SetValues(string title, string description, string unlockCondition, string achievementID, string unlockID, Sprite sprite_locked, Sprite sprite_unlocked,
        GameObject prefab) {
        this.prefab = prefab;
        this.title = title;
        this.description = description;
        this.unlockCondition = unlockCondition;
        this.achievementID = achievementID;
        if(achievementController.achievements.ContainsKey(achievementID)) {
            achievementName = achievementController.achievements[achievementID].name;
        } else {
            achievementName = string.Empty;
        }
        this.unlockID = unlockID;
        this.sprite_locked = sprite_locked;
        this.sprite_unlocked = sprite_unlocked;

        if(achievementName == string.Empty) {
            unlocked = true;
        } else {
            unlocked = achievementController.achievements[achievementID].unlocked;
        }

        if(unlocked) {
            image.sprite = sprite_unlocked;
        } else {
            image.sprite = sprite_locked;
        }

    }

    /// <summary>
    /// Returns true only on the call where a locked tile becomes unlocked; a tile that is already
    /// unlocked, or whose achievement is still locked, returns false.
    /// </summary>
    public bool unlock() {
        if(unlocked) {
            return false;
        }
        unlocked = achievementController.achievements[achievementID].unlocked;

        if(unlocked) {
            image.sprite = sprite_unlocked;
        }

        return unlocked;
    }

    // Update is called once per frame
    void Update () {
        
    }

    public void setOutline(int state) {
        currentState = state;
        switch(currentState) {
            case(STATE_DEFAULT ) :
                outline.effectDistance = new Vector2(0.0f, 0.0f);
                outline.effectColor = Color.white;
                
                break;
            case(STATE_NEW):
                // The offset of (7, -7) moves the outline right and down; a state outside the four
                // constants is still stored in currentState but leaves the outline unchanged.
                outline.effectDistance = new Vector2(lineWidth, -lineWidth);
                outline.effectColor = outlineNew;
                break;
            case(STATE_ACTIVE):
                outline.effectDistance = new Vector2(lineWidth, -lineWidth);
                outline.effectColor = outlineActive;
                break;
            case(STATE_SELECTED):
                outline.effectDistance = new Vector2(lineWidth, -lineWidth);
                outline.effectColor = outlineSelected;
                break;
        }
    }
}
