/*
 * Keeps a single ad manager across scene loads and ties every ad to the purchased flag. Once
 * MakePurchase runs, the banner is destroyed, requests give null and shows do nothing.
 * Interstitial and rewarded ads are loaded by their Request method and shown later only if they
 * have loaded by then.
 */
using UnityEngine;
using AdNetwork;

// the game's ad manager
public class MainosManager : MonoBehaviour {
	public static MainosManager Instance = null;

	public int katkoVali = 3;		// an ad on every third restart

	Ad banner;
	Ad interstitial;
	Ad rewardBasedVideo;
	bool purchased = false;		// remove-ads, in memory only: the store's receipt brings it back at each start
	int restarts = 0;

	void Awake () {
		if( Instance == null ) {
			Instance = this;
		} else if (Instance != this) {
			Destroy ( gameObject );
		}
		DontDestroyOnLoad( gameObject );
	}

	public void MakePurchase () {
		purchased = true;
		DestroyBanner ();
	}

	public bool isAlreadyPurchased () {
		return purchased;
	}

	public void RequestBanner () {
		if (purchased || banner != null)	return;
		banner = new Ad (AdKind.Banner);
		banner.Load ();
		banner.Show ();
	}

	public void DestroyBanner () {
		if (banner == null)	return;
		banner.Destroy ();
		banner = null;
	}

	public void RequestInterstitial () {
		interstitial = Request (AdKind.Interstitial);
	}

	public void ShowInterstitial () {
		Show (interstitial);
	}

	public void RequestRewardBasedVideo () {
		rewardBasedVideo = Request (AdKind.RewardedVideo);
	}

	public void ShowRewardBasedVideo () {
		Show (rewardBasedVideo);
	}

	public bool MainosKatko () {
		if (purchased)	return false;
		restarts++;
		// With katkoVali 3, calls 1 and 2 give false and call 3 gives true. After a purchase, the
		// count stops.
		return restarts % katkoVali == 0;
	}

	Ad Request (AdKind kind) {
		if (purchased)	return null;
		Ad ad = new Ad (kind);
		ad.Load ();
		return ad;
	}

	void Show (Ad ad) {
		if (purchased || ad == null || !ad.IsLoaded ())	return;
		ad.Show ();
	}
}
