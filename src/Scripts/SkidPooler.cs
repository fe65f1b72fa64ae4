/*
 * Builds a fixed pool of 290 inactive skid-mark objects, each with a mesh renderer using skidMat,
 * no shadows and an ObjectDestroyer component, and hands out inactive ones on request. Awake
 * publishes the instance through current so SkidmarkerCS can reach it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class SkidPooler : MonoBehaviour {

	public static SkidPooler current;
	public Material skidMat;

	List<GameObject> pooledSkidmark;
	int pooledAmount = 290;

	void Awake () {
		current = this;
	}

	void Start () {
		pooledSkidmark = new List<GameObject> ();

		for (int i = 0; i < pooledAmount; i++) {
			GameObject go = new GameObject ("skidmark_" + i);
			go.AddComponent<MeshFilter>();
			Renderer r = go.AddComponent<MeshRenderer>();

			r.shadowCastingMode = ShadowCastingMode.Off;
			r.material = skidMat;
			go.AddComponent<ObjectDestroyer>();

			go.SetActive(false);

			pooledSkidmark.Add(go);
		}
	}

	/// <summary>
	/// Returns the first inactive object found by a linear scan, or null when all 290 are active,
	/// in which case the caller draws no mark that frame.
	/// </summary>
	public GameObject GetPooledObject(){
		for (int i = 0; i < pooledSkidmark.Count; i++) {
			if( ! pooledSkidmark[i].activeInHierarchy ){
				return pooledSkidmark[i];
			}
		}
		return null;
	}
}
