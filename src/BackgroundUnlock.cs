using UnityEngine;

/// <summary>
/// The tile of a background: a material for the background and, for some, a prefab shown on it.
/// </summary>
public class BackgroundUnlock : Unlock {

    public Material material;

    public BackgroundUnlock() {
        classID = UNLOCK_BACKG_ID;
    }
}
