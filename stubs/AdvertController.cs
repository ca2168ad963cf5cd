// Stand-in for the ad service, which is not here: it shows no ad; it logs each request and counts
// it, so the host can read it.
using UnityEngine;

public class AdvertController : MonoBehaviour {

    public int requests;

    public void displayAd() {
        requests++;
        Debug.Log("ad requested");
    }
}
