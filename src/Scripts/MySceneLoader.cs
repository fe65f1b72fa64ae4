using UnityEngine.SceneManagement;

public class MySceneLoader {

	public static void LoadLevel (string sceneName) {
		SceneManager.LoadScene (sceneName);
	}
}
