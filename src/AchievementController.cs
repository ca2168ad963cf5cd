/*
 * Registers the achievements in Start, each with the unlocked flag saved for its id, and only then
 * calls UnlockController.Initialize. unlockAchievement is the one path that changes a flag: it
 * saves the flag at once, asks UIController for the pop-up and tells UnlockController which id was
 * unlocked. UIController and UnlockController are fetched from the same GameObject in Awake, so
 * both must sit beside this component.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds every achievement by id, with a name and the threshold it asks for; an unlocked one is
/// kept in PlayerPrefs under its id. The skins and backgrounds depend on them, so they are set up
/// once the achievements are read.
/// </summary>
public class AchievementController : MonoBehaviour {

    /// <summary>
    /// Unlocked automatically by unlockAchievement once every other achievement is unlocked; it is
    /// itself left out of that check.
    /// </summary>
    public const string ACHIEVEMENT_ALL_ACHIEVEMENTS = "ACHIEVEMENT_ALL_ACHIEVEMENTS";

    /// <summary>
    /// Keyed by id; filled in Start, so it is empty before this component's Start has run.
    /// </summary>
    public Dictionary<string, Achievement> achievements = new Dictionary<string, Achievement>();
    public Sprite achievementImage;

    UIController uiController;
    UnlockController unlockController;

    /// <summary>
    /// Awake runs before any Start, so both references are ready by the time Start calls
    /// Initialize.
    /// </summary>
    void Awake() {
        uiController = GetComponent<UIController>();
        unlockController = GetComponent<UnlockController>();
    }

    /// <summary>
    /// The achievements must all be registered before Initialize runs; swapping these two steps
    /// would let the unlocks read an empty dictionary.
    /// </summary>
    void Start() {
        addAchievement("ACHIEVEMENT_POINTS_1", "Pointer", "Score 400 points in classic mode.");
        addAchievement("ACHIEVEMENT_POINTS_2", "Scorer", "Score 1000 points in classic mode.");
        addAchievement("ACHIEVEMENT_POINTS_3", "High Scorer", "Score 2500 points in classic mode.");
        addAchievement("ACHIEVEMENT_POINTS_4", "Point Hoarder", "Score 5000 points in classic mode.");
        addAchievement("ACHIEVEMENT_POINTS_5", "Point Master", "Score 10000 points in classic mode.");
        addAchievement("ACHIEVEMENT_COMBO_1", "Combo Starter", "Land a combo of 6 steps in classic mode.");
        addAchievement("ACHIEVEMENT_COMBO_2", "Combo Maker", "Land a combo of 12 steps in classic mode.");
        addAchievement("ACHIEVEMENT_COMBO_3", "Combo Breaker", "Land a combo of 19 steps in classic mode.");
        addAchievement("ACHIEVEMENT_COMBO_4", "Combo King", "Land a combo of 27 steps in classic mode.");
        addAchievement("ACHIEVEMENT_COMBO_5", "Combo God", "Land a combo of 35 steps in classic mode.");
        addAchievement("ACHIEVEMENT_SURVIVE_1", "Survivor", "Survive 15 seconds in survival mode.");
        addAchievement("ACHIEVEMENT_SURVIVE_2", "Stayer", "Survive 25 seconds in survival mode.");
        addAchievement("ACHIEVEMENT_SURVIVE_3", "Endurer", "Survive 40 seconds in survival mode.");
        addAchievement("ACHIEVEMENT_SURVIVE_4", "Marathon", "Survive 60 seconds in survival mode.");
        addAchievement("ACHIEVEMENT_SURVIVE_5", "Immortal", "Survive 90 seconds in survival mode.");
        addAchievement("ACHIEVEMENT_DI_VERY_FAST", "Die Very Fast", "End a game within 7 seconds.");
        addAchievement("ACHIEVEMENT_ADFREE_VERSION", "Supporter", "Buy the ad-free version.");
        addAchievement("ACHIEVEMENT_LEADERBOARD_WEEKLY", "Weekly Best", "Lead the weekly leaderboard.");
        addAchievement(ACHIEVEMENT_ALL_ACHIEVEMENTS, "Completionist", "Unlock every other achievement.");
        unlockController.Initialize();
    }

    /// <summary>
    /// Dictionary.Add throws on a repeated id. A saved value of exactly 1 counts as unlocked, and a
    /// missing key or any other value counts as locked.
    /// </summary>
    void addAchievement(string id, string name, string description) {
        achievements.Add(id, new Achievement(name, description, PlayerPrefs.GetInt(id, 0) == 1));
    }

    /// <summary>
    /// Unlocks a known, still locked achievement once: saves it, shows the pop-up and unlocks the
    /// items tied to it. The last of the others also unlocks ACHIEVEMENT_ALL_ACHIEVEMENTS.
    /// </summary>
    public void unlockAchievement(string id) {
        // An unknown id, or one already unlocked, returns without saving or showing anything, so a
        // repeated call is harmless.
        if(!achievements.ContainsKey(id) || achievements[id].unlocked) {
            return;
        }
        Achievement achievement = achievements[id];
        achievement.unlocked = true;
        // Saved before the pop-up so the flag persists even if a later step fails.
        PlayerPrefs.SetInt(id, 1);
        PlayerPrefs.Save();
        uiController.achievementUnlocked(achievementImage, achievement.name, achievement.description);
        unlockController.unlockedNewAchievement(id);

        // Returns as soon as any other achievement is still locked. Of the 19 achievements, 18
        // count here.
        foreach(KeyValuePair<string, Achievement> entry in achievements) {
            if(!entry.Value.unlocked && entry.Key != ACHIEVEMENT_ALL_ACHIEVEMENTS) {
                return;
            }
        }
        // Recurses once for the collective one; that call's guard stops further recursion after it
        // is unlocked, and it shows a second pop-up.
        unlockAchievement(ACHIEVEMENT_ALL_ACHIEVEMENTS);
    }
}

/// <summary>
/// Plain data holder; only unlocked changes after construction, and AchievementController is what
/// sets it.
/// </summary>
public class Achievement {
    public string name;
    public string description;
    public bool unlocked;

    public Achievement(string name, string description, bool unlocked) {
        this.name = name;
        this.description = description;
        this.unlocked = unlocked;
    }
}
