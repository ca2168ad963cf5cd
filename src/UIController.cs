/*
 * Drives the game's on-screen interface: a logo that fades out, a score readout that fades in, an
 * achievement toast, and a set of mutually exclusive menu panels driven by toggle buttons. Public
 * methods such as fadeOutLogo, fadeInScore and achievementUnlocked only set flags and reset
 * timers. Update then advances each active fade by Time.deltaTime every frame until its timer runs
 * out. Awake looks up the other controllers, so it must run before any method that forwards to
 * them, and resetGame hands the reset on to each of those controllers in turn.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIController : MonoBehaviour {
    public GameObject achievementNotify;

    /// <summary>
    /// Panel ids accepted by openPanel; 0 is used by currentOpenPanel to mean no panel is open.
    /// </summary>
    public const int PANEL_ACHIEVEMENTS = 1;
    public const int PANEL_SKINS = 2;
    public const int PANEL_SCORES = 3;
    public const int PANEL_HELP = 4;
    public const int PANEL_OPTIONS = 5;

    /// <summary>
    /// Achievement toast timeline in seconds: fade in for achievement_fadeTime, hold at
    /// achievement_targetAlpha for achievement_displayTime, then fade out for another
    /// achievement_fadeTime.
    /// </summary>
    bool newAchievement;
    float achievementTimer;
    float achievement_fadeTime = 1.0f;
    float achievement_displayTime = 2.0f;
    float achievement_targetAlpha = 0.75f;

    //Logo and score handling
    public Image logo;
    
    bool logoHidden = false;
    bool fadingOutLogo = false;
    float logoTimer = 0.0f;
    float fadeOutTime_logo = 0.5f;

    public Text scoreText;

    /// <summary>
    /// The score starts hidden; fadeInScore clears scoreHidden and resetGame sets it again, so the
    /// fade-in can only run once per game.
    /// </summary>
    bool scoreHidden = true;
    bool fadingInScore = false;
    float scoreFadeTimer = 0.0f;
    float fadeInTime_score = 0.5f;

    public Toggle mode_classic;
    public Toggle mode_survival;

    public Toggle toggleUIButton;
    public Toggle toggleAchievementsButton;
    public Toggle toggleUnlocksButton;
    public Toggle toggleHighscoresButton;
    public Toggle toggleHelpButton;
    public Toggle toggleOptionsButton;

    public RectTransform topButtonHolder;
    public RectTransform rightButtonHolder;

    bool UIenabled = true;
    float toggleUITimer = 0.0f;
    float toggleUITime = 0.25f;
    bool UItransforming = false;
    float topUIDisplayPosY = 0.0f;
    float rightUIDisplayPosX = 0.0f;
    float topUIHiddenPosY = 100.0f;
    float rightUIHiddenPosX = 100.0f;
    float rightUIstartPosX = 0.0f;
    float topUIStartPosY = 0.0f;

    public GameObject panelAchievements;
    public GameObject panelSkins;
    public GameObject panelScores;
    public GameObject panelHelp;
    public GameObject panelOptions;

    bool panelOpen = false;

    /// <summary>
    /// Holds one of the PANEL_ ids, or 0 when hideAllPanels has closed everything.
    /// </summary>
    int currentOpenPanel = 0;

    public Text comboText;
    public Text timeLeftText;

    GameController gameController;
    SlinkyController3 slinkyController;
    GroundController groundController;
    CameraController cameraController;
    BackgroundController bgController;
    HighscoreController2 highscoreController;
    AudioController audioController;
    AdvertController adController;

    /// <summary>
    /// PlayerPrefs key that stays 0 until the first launch has shown the help panel.
    /// </summary>
    const string FIRSTSTART = "FIRSTGAMESTART";

    public Button gameOverPanel_retry;

    /// <summary>
    /// True while any panel opened through openPanel is showing; hideAllPanels resets it.
    /// </summary>
    public bool getPanelOpen() {
        return panelOpen;
    }

    /// <summary>
    /// The three lookups by the "GameController" tag expect one tagged object carrying
    /// GroundController, SlinkyController3 and GameController, while the other controllers must sit
    /// on this same GameObject.
    /// </summary>
    void Awake() {
        rightUIstartPosX = topButtonHolder.localPosition.x;
        topUIStartPosY = rightButtonHolder.localPosition.y;

        //Get components
        audioController = GetComponent<AudioController>();
        cameraController = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraController>();
        groundController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GroundController>();
        slinkyController = GameObject.FindGameObjectWithTag("GameController").GetComponent<SlinkyController3>();
        gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
        bgController = GetComponent<BackgroundController>();
        highscoreController = GetComponent<HighscoreController2>();
        adController = GetComponent<AdvertController>();

        // gameController is assigned just above, so toggleModes must not move before the lookups.
        // hideAllPanels leaves currentOpenPanel at 0 so the openPanel call below opens help rather
        // than toggling it shut.
        toggleModes();
        hideAllPanels();

        // A missing key reads as 0, so help opens on the very first launch and the flag is saved
        // at once so later launches skip it.
        int firstStart = PlayerPrefs.GetInt(FIRSTSTART, 0);

        if(firstStart == 0) {
            openPanel(PANEL_HELP);
            PlayerPrefs.SetInt(FIRSTSTART, 1);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Puts the HUD in its pre-game state: logo visible, score, combo and time texts hidden and
    /// empty, game-over panel and achievement toast hidden.
    /// </summary>
    void Start () {
        logo.enabled = true;
        scoreText.enabled = false;

        comboText.text = string.Empty;
        comboText.enabled = false;

        timeLeftText.text = string.Empty;
        timeLeftText.enabled = false;

        highscoreController.hideGameOverPanel();
        achievementNotify.SetActive(false);
    }
	
	void Update () {
        //Logo Fade
        if(fadingOutLogo) {
            logoTimer += Time.deltaTime;
            if(logoTimer > fadeOutTime_logo) {
                logo.enabled = false;
                fadingOutLogo = false;
                logoHidden = true;
            } else {
                Color c = logo.color;
                // Alpha falls linearly from 1 to 0; with the 0.5 s fade, logoTimer = 0.2 gives t =
                // 1 - 0.4 = 0.6.
                float t = 1.0f - (logoTimer/fadeOutTime_logo);
                c.a = t;
                logo.color = c;
            }
        }

        //Score Display fade
        if(fadingInScore) {
            scoreFadeTimer += Time.deltaTime;

            // Once the timer passes the fade time, the alpha is set to exactly 1.
            if(scoreFadeTimer > fadeInTime_score) {
                fadingInScore = false;
                Color c = scoreText.color;
                c.a = 1.0f;
                scoreText.color = c;
            } else {
                Color c = scoreText.color;
                // Alpha rises linearly; at 0.25 s of the 0.5 s fade the score is half opaque.
                float t = scoreFadeTimer/fadeInTime_score;
                c.a = t;
                scoreText.color = c;
            }
        }

        //Button Toggle
        if(UItransforming) {
            toggleUITimer += Time.deltaTime;

            if(toggleUITimer >= toggleUITime) {
                UItransforming = false;
                toggleUITimer = toggleUITime;
            }

            float rightX;
            float topY;

            if(UIenabled) {
                //hidden -> visible
                rightX = rightUIHiddenPosX - (toggleUITimer/toggleUITime)*rightUIHiddenPosX;
                topY = topUIHiddenPosY - (toggleUITimer/toggleUITime)*topUIHiddenPosY;
            } else {
                //visible -> hidden
                rightX = (toggleUITimer/toggleUITime)*rightUIHiddenPosX;
                topY = (toggleUITimer/toggleUITime)*topUIHiddenPosY;
            }

            Vector3 newTopPos = topButtonHolder.localPosition;
            newTopPos.y = topY + topUIStartPosY;
            topButtonHolder.localPosition = newTopPos;

            Vector3 newRightPos = rightButtonHolder.localPosition;
            newRightPos.x = rightX + rightUIstartPosX;
            rightButtonHolder.localPosition = newRightPos;
        }

        // Example with the defaults of 1 s fade, 2 s hold and 0.75 target: at 0.5 s alpha is
        // 0.375, from 1 to 3 s it holds 0.75, at 3.5 s it is back to 0.375, and at 4 s or later
        // the toast is switched off.
        if(newAchievement) {
            achievementTimer += Time.deltaTime;
            float alpha = 0.0f;

            if(achievementTimer < achievement_fadeTime) {
                alpha = achievement_targetAlpha*(achievementTimer/achievement_fadeTime);
            } else if(achievementTimer < achievement_fadeTime + achievement_displayTime) {
                alpha = achievement_targetAlpha;

            } else if(achievementTimer < ((2.0f*achievement_fadeTime) + achievement_displayTime)) {
                float t = (achievementTimer-(achievement_fadeTime+achievement_displayTime))/achievement_fadeTime;
                alpha = (1.0f-t)*achievement_targetAlpha;

            } else {
                // After SetActive(false) the child searches below skip inactive objects, so this
                // zero alpha is not applied; achievementUnlocked zeroes the alphas itself before
                // it shows the toast again.
                alpha = 0.0f;
                achievementTimer = 0.0f;
                newAchievement = false;
                achievementNotify.SetActive(false);
            }

            Text[] texts = achievementNotify.transform.GetComponentsInChildren<Text>();
            Image[] images = achievementNotify.GetComponentsInChildren<Image>();

            foreach(Image image in images) {
                Color c = image.color;
                c.a = alpha;
                image.color = c;
            }

            foreach(Text text in texts) {
                Color c = text.color;
                c.a = alpha;
                text.color = c;
            }
        }
    }

    /// <summary>
    /// Relies on the toast's child order: the second Image found receives the sprite, the first
    /// Text the name and the second Text the description. Restarting the timer lets a new
    /// achievement interrupt a toast that is still showing.
    /// </summary>
    public void achievementUnlocked(Sprite image, string name, string description) {
        Debug.Log("UI for Achievement called");
        // includeInactive is true because the toast is normally deactivated when this runs.
        Image[] images = achievementNotify.transform.GetComponentsInChildren<Image>(true);
        images[1].sprite = image;

        Text[] texts = achievementNotify.transform.GetComponentsInChildren<Text>(true);
        texts[0].text = name;
        texts[1].text = description;
        achievementTimer = 0.0f;
        newAchievement = true;

        
        // Every alpha is zeroed before activation so the first visible frame starts the fade-in
        // from transparent.
        foreach(Image i in images) {
            Color c = i.color;
            c.a = 0.0f;
            i.color = c;
        }

        foreach(Text t in texts) {
            Color c = t.color;
            c.a = 0.0f;
            t.color = c;
        }

        achievementNotify.SetActive(true);
    }

    /// <summary>
    /// Besides hiding each panel, it turns off every panel toggle button so the buttons match the
    /// empty state.
    /// </summary>
    public void hideAllPanels() {
        toggleAchievementsButton.isOn = false;
        toggleUnlocksButton.isOn = false;
        toggleHighscoresButton.isOn = false;
        toggleHelpButton.isOn = false;
        toggleOptionsButton.isOn = false;

        panelAchievements.SetActive(false);
        panelSkins.SetActive(false);
        panelScores.SetActive(false);
        panelHelp.SetActive(false);
        panelOptions.SetActive(false);
        panelOpen = false;
        currentOpenPanel = 0;
    }

    /// <summary>
    /// Works as a toggle: the panel showing now is hidden first, and asking for that same panel
    /// again closes everything. An id outside 1–5 activates no panel but still leaves panelOpen
    /// true.
    /// </summary>
    public void openPanel(int panelID) {
        panelOpen = true;
        //Stop the current one from displaying
        if(currentOpenPanel != 0) {
            switch(currentOpenPanel) {
            case PANEL_ACHIEVEMENTS:
                panelAchievements.SetActive(false);
                break;
            case PANEL_SKINS:
                panelSkins.SetActive(false);
                break;
            case PANEL_SCORES:
                panelScores.SetActive(false);
                break;
            case PANEL_HELP:
                panelHelp.SetActive(false);
                break;
            case PANEL_OPTIONS:
                panelOptions.SetActive(false);
                break;
            }
        }

        // hideAllPanels also sets panelOpen back to false, undoing the assignment at the top of
        // this method.
        if(currentOpenPanel == panelID) {
            //If it's the same panel that was already open, close it.
            hideAllPanels();
        } else {
            currentOpenPanel = panelID;

            //Set the new panel to active
            switch(panelID) {
            case PANEL_ACHIEVEMENTS:
                panelAchievements.SetActive(true);
                break;
            case PANEL_SKINS:
                panelSkins.SetActive(true);
                break;
            case PANEL_SCORES:
                // The game-over panel is hidden first, and the scores are filled in only after the
                // scores panel is active.
                highscoreController.hideGameOverPanel();
                panelScores.SetActive(true);
                highscoreController.displayScores();
                break;
            case PANEL_HELP:
                panelHelp.SetActive(true);
                break;
            case PANEL_OPTIONS:
                panelOptions.SetActive(true);
                break;
            }
        }
    }
    /// <summary>
    /// When toggleUIButton is on, the UI is treated as hidden: open panels close, both button
    /// holders are deactivated and the retry button is shown in their place. Turning it off
    /// reverses this but does not reopen any panel.
    /// </summary>
    public void toggleUI() {
        Debug.Log("hide UI " + toggleUIButton.isOn );
        if(toggleUIButton.isOn) {
            UIenabled = false;
            gameOverPanel_retry.gameObject.SetActive(true);
            hideAllPanels();
            topButtonHolder.gameObject.SetActive(false);
            rightButtonHolder.gameObject.SetActive(false);
        } else {
            UIenabled = true;
            gameOverPanel_retry.gameObject.SetActive(false);
            
            topButtonHolder.gameObject.SetActive(true);
            rightButtonHolder.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Classic takes precedence if both toggles are on; if neither is on, the text colours and the
    /// game mode are left unchanged.
    /// </summary>
    public void toggleModes() {
        if(mode_classic.isOn) {
            mode_classic.GetComponentInChildren<Text>().color = Color.white;
            mode_survival.GetComponentInChildren<Text>().color = Color.black;


            gameController.setGameMode(GameController.MODE_CLASSIC);

        } else if(mode_survival.isOn) {
            mode_classic.GetComponentInChildren<Text>().color = Color.black;
            mode_survival.GetComponentInChildren<Text>().color = Color.white;
            gameController.setGameMode(GameController.MODE_SURVIVAL);
        }
    }

    /// <summary>
    /// Starts the score at alpha 0 and enables the combo and time texts at once; only the score
    /// text actually fades.
    /// </summary>
    public void fadeInScore() {
        if(scoreHidden && !fadingInScore) {
            fadingInScore = true;
            scoreHidden = false;
            scoreFadeTimer = 0.0f;

            Color c = scoreText.color;
            c.a = 0.0f;
            scoreText.color = c;

            scoreText.enabled = true;
            comboText.enabled = true;
            timeLeftText.enabled = true;
        }
    }

    /// <summary>
    /// Nothing in this class sets logoHidden back to false, so the logo fades out at most once per
    /// component lifetime.
    /// </summary>
    public void fadeOutLogo() {
        if(!logoHidden && !fadingOutLogo) {
            fadingOutLogo = true;
            logoTimer = 0.0f;
        }
    }

    public void setScoreText(string text) {
        scoreText.text = text;
    }

    public void setComboText(string text) {
        comboText.text = text;
    }

    public void setTimeLeftText(string text) {
        timeLeftText.text = text;
    }

    public void gameOver() {
        float score;
        int mode = gameController.getRunningGameMode();
        // Classic submits the score. Any other mode submits the elapsed time as its score.
        if(mode == GameController.MODE_CLASSIC) {
            score = gameController.getScore();
        } else {
            score = gameController.getTime();
        }

        highscoreController.newGameOver(score, mode);
    }

    /// <summary>
    /// Clears the HUD and sets scoreHidden again so the next fadeInScore call can run. It then
    /// resets the highscore, game, ground, slinky and camera controllers, reapplies the background,
    /// stops sound and shows an ad.
    /// </summary>
    public void resetGame() {
        comboText.text = string.Empty;
        comboText.enabled = false;
        timeLeftText.text = string.Empty;
        timeLeftText.enabled = false;

        highscoreController.hideGameOverPanel();

        scoreText.text = string.Empty;

        scoreText.enabled = false;

        scoreHidden = true;
        fadingInScore = false;
        scoreFadeTimer = 0.0f;

        highscoreController.reset();
        gameController.reset(); 
        groundController.reset();
        slinkyController.reset();
        cameraController.reset();
        bgController.applyChanges();
        audioController.stopSound();
        adController.displayAd();
    }
}
