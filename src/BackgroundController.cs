using UnityEngine;

/// <summary>
/// Shows the chosen background: its material on the background renderer and, for backgrounds that
/// have one, an instance of its prefab. Changes are set first and shown by applyChanges.
/// </summary>
public class BackgroundController : MonoBehaviour {

    public MeshRenderer background;

    Material material;
    GameObject prefab;
    GameObject shownPrefab;

    public void setBackgroundMaterial(Material material) {
        this.material = material;
    }

    public void setPrefab(GameObject prefab) {
        this.prefab = prefab;
    }

    public void applyChanges() {
        background.material = material;
        if(shownPrefab != null) {
            Destroy(shownPrefab);
            shownPrefab = null;
        }
        if(prefab != null) {
            shownPrefab = Instantiate(prefab);
            shownPrefab.transform.SetParent(background.transform, false);
        }
    }
}
