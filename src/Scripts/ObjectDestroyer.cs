using UnityEngine;

// frees a pooled skid mark: deactivated, SkidPooler can lay it again
public class ObjectDestroyer : MonoBehaviour {

	public float lifetime = 2f;
	float laid;

	void OnEnable () {
		laid = Time.time;
	}

	void Update () {
		if (Time.time > laid + lifetime) {
			gameObject.SetActive (false);
		}
	}
}
