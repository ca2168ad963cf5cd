/// <summary>
/// The tile of a spring skin; its prefab is the segment that the spring is built from.
/// </summary>
public class SkinUnlock : Unlock {

    public SkinUnlock() {
        classID = UNLOCK_SKIN_ID;
    }
}
