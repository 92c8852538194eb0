/*
 * Initializes the ad service at start; ShowAds shows an ad only when one is ready.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class AdsController : Singleton<AdsController> {
  void Start () {
		Advertisement.Initialize("YOUR_GAME_ID", true);
	}
	
	void Update () {
	}

  public void ShowAds() {
		if(Advertisement.IsReady()) {
			Advertisement.Show();
		}
	}
}
