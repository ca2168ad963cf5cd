using UnityEngine;

/// <summary>
/// Plays a step sound for each position in a combo, the last one for longer combos, and the
/// warning while a game is about to end.
/// </summary>
public class AudioController : MonoBehaviour {

    public AudioSource stepSource;
    public AudioSource warningSource;
    public AudioClip[] stepSounds;

    float warningTime = 3f;

    public void hitStep(int comboPosition) {
        stepSource.clip = stepSounds[Mathf.Min(comboPosition, stepSounds.Length - 1)];
        stepSource.Play();
    }

    public void playGameOverIndication(float remainingSeconds) {
        if(remainingSeconds > warningTime) {
            warningSource.Stop();
        } else if(!warningSource.isPlaying) {
            warningSource.Play();
        }
    }

    public void stopSound() {
        stepSource.Stop();
        warningSource.Stop();
    }
}
