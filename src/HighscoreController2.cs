/*
 * newGameOver merges a finished score into its mode's saved list, saves it and shows the score on
 * the game-over panel. displayScores rebuilds both list texts from PlayerPrefs, so the lists show
 * a new score only once it is called again. Each list is stored as invariant-culture numbers
 * joined by semicolons, under a key per mode.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Keeps the local highscores, best first, a list per game mode in PlayerPrefs; survival scores
/// are times. Shows a finished game's score on the game-over panel and the lists on the scores
/// panel.
/// </summary>
public class HighscoreController2 : MonoBehaviour {

    public GameObject gameOverPanel;
    public Text gameOverScoreText;
    public Text classicScoresText;
    public Text survivalScoresText;

    /// <summary>
    /// The mode number is appended, giving one key per mode.
    /// </summary>
    const string SAVENAME_SCORES = "HIGHSCORES_";
    /// <summary>
    /// At most ten scores are kept per mode.
    /// </summary>
    const int listLength = 10;

    public void newGameOver(float score, int mode) {
        List<float> scores = loadScores(mode);
        scores.Add(score);
        // An ascending sort followed by Reverse leaves the best score at index 0.
        scores.Sort();
        scores.Reverse();
        // Only one entry is cut, which keeps the list at ten because it holds at most ten before
        // the add. A new score lower than all ten lands at index 10 and is dropped, yet it is
        // still shown on the game-over panel.
        if(scores.Count > listLength) {
            scores.RemoveAt(listLength);
        }
        List<string> saved = new List<string>();
        foreach(float s in scores) {
            // Written in the invariant culture so the ';' join and the parse in loadScores
            // round-trip on every locale.
            saved.Add(s.ToString(CultureInfo.InvariantCulture));
        }
        PlayerPrefs.SetString(SAVENAME_SCORES + mode, string.Join(";", saved));
        PlayerPrefs.Save();

        gameOverScoreText.text = formatScore(score, mode);
        gameOverPanel.SetActive(true);
    }

    public void displayScores() {
        classicScoresText.text = listScores(GameController.MODE_CLASSIC);
        survivalScoresText.text = listScores(GameController.MODE_SURVIVAL);
    }

    public void hideGameOverPanel() {
        gameOverPanel.SetActive(false);
    }

    /// <summary>
    /// Clears only the game-over score text; the saved lists stay.
    /// </summary>
    public void reset() {
        gameOverScoreText.text = string.Empty;
    }

    List<float> loadScores(int mode) {
        List<float> scores = new List<float>();
        string saved = PlayerPrefs.GetString(SAVENAME_SCORES + mode, string.Empty);
        // A missing key gives an empty list rather than parsing an empty string.
        if(saved != string.Empty) {
            foreach(string s in saved.Split(';')) {
                scores.Add(float.Parse(s, CultureInfo.InvariantCulture));
            }
        }
        return scores;
    }

    string listScores(int mode) {
        string text = string.Empty;
        List<float> scores = loadScores(mode);
        for(int i = 0; i < scores.Count; i++) {
            // One "N. score" line per entry, best first, each ending in a newline.
            text += (i + 1) + ". " + formatScore(scores[i], mode) + "\n";
        }
        return text;
    }

    string formatScore(float score, int mode) {
        if(mode == GameController.MODE_SURVIVAL) {
            return GameController.formatTime(score);
        }
        // Classic scores are truncated, not rounded: 123.9 shows as "123".
        return ((int)score).ToString();
    }
}
