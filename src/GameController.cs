/*
 * Runs one round of the game: Update advances the elapsed time and a separate idle timer, pushes
 * score, combo or time text to the UI, and ends the game once the idle timer reaches gameOverTime.
 * scored is the only thing that resets that idle timer, so in both modes the player loses after
 * six seconds without passing a step. The mode chosen with setGameMode takes effect only at
 * startGame. startGame does not clear score or timers, so reset must run between games.
 * Achievements are checked after each scored step in classic mode and every frame in survival
 * mode.
 */
using UnityEngine;

public class GameController : MonoBehaviour {

	public const int MODE_CLASSIC = 0;
	public const int MODE_SURVIVAL = 1;

	private UIController uiController;
	private AchievementController achievements;
	private HighscoreController2 highscoreController;
	private AudioController audioController;

	private int gameMode;
	/// <summary>
	/// Mode of the game in progress, copied from gameMode in startGame.
	/// </summary>
	private int activeGameMode;
	private bool gameRunning;
	public bool gameEnded; 
	private int score;
	private int comboLength;
	private float passedTime;
	/// <summary>
	/// Seconds since the last scored step, not since the game began.
	/// </summary>
	private float gameOvertimer;

	private bool gamePaused;

	private float gameOverTime = 6f;
	/// <summary>
	/// The countdown text appears only after this many idle seconds, so it shows the last three of
	/// the six seconds.
	/// </summary>
	private float showRemainingTimeAt = 3;

	private int pointsPerStep = 10;

	public int getRunningGameMode() {
		return this.activeGameMode;
	}
	public bool getGameRunning() {
		return this.gameRunning;
	}
	public int getScore() {
		return this.score;
	}
	public float getTime() {
		return this.passedTime;
	}
	public bool paused() {
		return gamePaused;
	}
	public void pauseGame() {
		this.gamePaused = true;
		// A time scale of zero makes Time.deltaTime zero, so Update adds no time to either timer
		// while paused.
		Time.timeScale = 0f;
	}
	public void unpauseGame() {
		this.gamePaused = false;
		Time.timeScale = 1f;
	}

	void Awake() {
		// UI and achievements come from the object tagged GameController, while highscore and
		// audio come from this object.
		uiController = GameObject.FindGameObjectWithTag ("GameController").GetComponent<UIController>();
		achievements = GameObject.FindGameObjectWithTag ("GameController").GetComponent<AchievementController>();
		highscoreController = GetComponent<HighscoreController2> ();
		audioController = GetComponent<AudioController> ();
	}


	void Start () {
		this.gameMode = GameController.MODE_CLASSIC;
		this.reset ();
	}

	void Update () {
		if (this.gameRunning) {
			passedTime += Time.deltaTime;
			gameOvertimer += Time.deltaTime;
			switch (activeGameMode) {
			case MODE_CLASSIC:
				uiController.setScoreText (score+"");
				if (comboLength > 1) {
					uiController.setComboText ("Combo x " + comboLength);
				
				} else {
					uiController.setComboText ("");
				}
				break;
			case MODE_SURVIVAL:
				string timeString = GameController.formatTime(passedTime);
				uiController.setScoreText (timeString);
				uiController.setComboText ("");
				unlockSurvivalAchievements ();
				break;
			}

			// Example: an idle timer of 4.5 gives remTime 1.5 and the text "Time left: 1.50s". The
			// audio call gets this value every running frame, before it is clamped.
			float remTime = gameOverTime - gameOvertimer;
			audioController.playGameOverIndication (remTime);
			if (gameOvertimer >= showRemainingTimeAt) {
				// gameOver clears gameRunning, so this frame shows 0.00 and the next frame skips
				// the whole block.
				if (remTime <= 0) {
					remTime = 0;
					gameOver ();
				}
				uiController.setTimeLeftText ("Time left: "+remTime.ToString("f2")+"s");
			} else {
				uiController.setTimeLeftText ("");
			}
		}
	}

	/// <summary>
	/// Example: 75.437 gives minutes 1, then seconds 15, then hundredths floor(43.7) = 43, which
	/// yields "01:15:43". Only values below ten get a leading zero, so 100 minutes prints three
	/// digits.
	/// </summary>
	public static string formatTime(float time) {
		float timeLeft = time;
		int minutes = (int)timeLeft / 60;
		timeLeft -= minutes * 60;
		float seconds = Mathf.FloorToInt (timeLeft);
		timeLeft -= seconds;
		float hundrets = Mathf.FloorToInt(timeLeft*100);
		string minuteText;
		if (minutes < 10) {
			minuteText = "0" + minutes;
		} else {
			minuteText = ""+minutes;
		}
		string secondText;
		if (seconds < 10) {
			secondText = "0" + seconds;
		} else {
			secondText = ""+seconds;
		}
		string hundretText;
		if (hundrets < 10) {
 			hundretText = "0" + hundrets;
		} else {
			hundretText = ""+hundrets;
		}

			
		string timeString = minuteText+":"+secondText+":"+hundretText;
		return(timeString);
	}

	/**
	 * set the game mode (CLASSIC or SURVIVAL)
	 */
	public void setGameMode(int mode) {
		this.gameMode = mode;
	}

	/**
	 * reset for a new game
	 */
	public void reset() {
		this.gameEnded = false;
		this.gameRunning = false;
		this.score = 0;
		this.comboLength = 0;
		this.passedTime = 0.0f;
		this.gameOvertimer = 0;
	}

	/**
	 * ends a game
	 */
	private void gameOver() {
		Debug.Log ("gameOver");
		gameRunning = false;
		gameEnded = true;
		uiController.gameOver ();
		// passedTime counts the whole game, so this holds only if the game ends within seven
		// seconds of starting.
		if (passedTime < 7f) {
			achievements.unlockAchievement ("ACHIEVEMENT_DI_VERY_FAST");
		}

	}

	/**
	 * starts a game in the mode set via setGameMode
	 */
	public void startGame() {
		Debug.Log ("game started");
		// A call while a game is running is ignored, so the mode cannot switch mid-game.
		if (!gameRunning) {
			this.activeGameMode = this.gameMode;
			this.gameRunning = true;
		}
	}

	/**
	 * called if the player passed a step
	 */
	public void scored(bool comboBroken) {
		if (this.gameRunning) {
			gameOvertimer = 0f;
			// A broken combo restarts at 1, not 0. Example: three unbroken steps score 10 + 20 +
			// 30 = 60.
			if (comboBroken) {
				this.comboLength = 0;
			} 
			comboLength++;
			this.score += pointsPerStep*comboLength;

			// Uses the latched activeGameMode, so a mode change mid-game only affects the next game.
			if (activeGameMode == GameController.MODE_CLASSIC) {
				unlockClassicAchievements ();
			}

			// Passes the zero-based position in the current combo.
			audioController.hitStep (comboLength-1);

		}
	}

	/**
	 * unlocks achievements in classic mode (according to score and combo)
	 */
	private void unlockClassicAchievements() {
		//score based achievements
		if (score >= 400) {
			// Thresholds are nested, so a high score calls unlockAchievement again for every lower
			// tier on each scored step.
			achievements.unlockAchievement ("ACHIEVEMENT_POINTS_1");
			if (score >= 1000) {
				achievements.unlockAchievement ("ACHIEVEMENT_POINTS_2");
				if (score >= 2500) {
					achievements.unlockAchievement ("ACHIEVEMENT_POINTS_3");
					if (score >= 5000) {
						achievements.unlockAchievement ("ACHIEVEMENT_POINTS_4");
						if (score >= 10000) {
							achievements.unlockAchievement ("ACHIEVEMENT_POINTS_5");
						}
					}
				}
			}
		}

		//combo based achievements
		if (comboLength >= 6) {
			achievements.unlockAchievement ("ACHIEVEMENT_COMBO_1");
			if (comboLength >= 12) {
				achievements.unlockAchievement ("ACHIEVEMENT_COMBO_2");
				if (comboLength >= 19) {
					achievements.unlockAchievement ("ACHIEVEMENT_COMBO_3");
					if (comboLength >= 27) {
						achievements.unlockAchievement ("ACHIEVEMENT_COMBO_4");
						if (comboLength >= 35) {
							achievements.unlockAchievement ("ACHIEVEMENT_COMBO_5");
						}
					}
				}
			}
		}
	}

	/**
	 * unlocks achievements in survival mode 
	 */
	private void unlockSurvivalAchievements() {
		// This runs every frame while in survival mode, so each reached tier is unlocked again on
		// every frame.
		if (passedTime >= 15) {
			achievements.unlockAchievement ("ACHIEVEMENT_SURVIVE_1");
			if (passedTime >= 25) {
				achievements.unlockAchievement ("ACHIEVEMENT_SURVIVE_2");
				if (passedTime >= 40) {
					achievements.unlockAchievement ("ACHIEVEMENT_SURVIVE_3");
					if (passedTime >= 60) {
						achievements.unlockAchievement ("ACHIEVEMENT_SURVIVE_4");
						if (passedTime >= 90) {
							achievements.unlockAchievement ("ACHIEVEMENT_SURVIVE_5");
						}
					}
				}
			}
		}
	}
}
