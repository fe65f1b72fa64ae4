using UnityEngine;
using UnityEngine.SceneManagement;

public class MySceneLoader {

	// as GameManager.Restart does: the game manager that outlives scene loads goes with the old scene
	public static void LoadLevel (string sceneName) {
		if (GameManager.Instance != null) {
			Object.Destroy (GameManager.Instance.gameObject);
		}
		SceneManager.LoadScene (sceneName);
	}
}
