/*
 * Keeps a single instance across scene loads and wraps Unity's Social API. Start signs in, and the
 * leaderboard, score and achievement calls do nothing until the sign-in callback has reported
 * success; SignOut only clears that flag. LoadRank writes a placeholder rank to PlayerPrefs at
 * once. It overwrites it with the local user's rank if the loaded scores include that user.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

// the game's Play Games manager, through Unity's social API
public class GPManager : MonoBehaviour {
	public static GPManager Instance = null;

	bool signedIn = false;

	void Awake () {
		if( Instance == null ) {
			Instance = this;
		} else if (Instance != this) {
			Destroy ( gameObject );
		}
		DontDestroyOnLoad( gameObject );
	}

	void Start () {
		SignIn ();
	}

	public void SignIn () {
		Social.localUser.Authenticate ((bool success) => {
			signedIn = success;
			MyDebug.Log ("SignIn " + success);
		});
	}

	public void SignOut () {
		signedIn = false;
		MyDebug.Log ("SignOut");
	}

	public void ShowLeaderboardUI () {
		if (signedIn)	Social.ShowLeaderboardUI ();
	}

	public void ReportScore (string board, long score) {
		if (!signedIn)	return;
		Social.ReportScore (score, board, (bool success) => {
			MyDebug.Log ("ReportScore " + board + " " + score + " " + success);
		});
	}

	public void ReportAchievementProgress (string id, float progress) {
		if (!signedIn)	return;
		Social.ReportProgress (id, progress, (bool success) => {
			MyDebug.Log ("ReportAchievementProgress " + id + " " + success);
		});
	}

	public void LoadRank (string board) {
		string rankCode = "pakoforever_best_time_rank";
		PlayerPrefs.SetString (rankCode, "RANK ?");
		if (!signedIn)	return;
		Social.LoadScores (board, (IScore[] scores) => {
			foreach (IScore score in scores) {
				// The local user is matched by id, and a callback that arrives later still
				// replaces the placeholder written above.
				if (score.userID == Social.localUser.id) {
					PlayerPrefs.SetString (rankCode, "RANK " + score.rank);
				}
			}
		});
	}
}
