using UnityEngine;

public class MyDebug {

	public static void Log (string message) {
		Debug.Log (message);
	}
}
