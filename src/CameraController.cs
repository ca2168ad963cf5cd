using UnityEngine;

/// <summary>
/// Sits on the main camera and keeps where it started, so a new game can put it back there.
/// </summary>
public class CameraController : MonoBehaviour {

    Vector3 startPosition;

    void Awake() {
        startPosition = transform.position;
    }

    public void reset() {
        transform.position = startPosition;
    }
}
