/*
 * Creates pooledAmount inactive copies of pooledObject in Start and returns the first inactive one
 * on request, or null when all are in use. Awake publishes the instance through current, so if
 * several StagePoolers exist, the last one to wake is the one used.
 */
using System.Collections.Generic;
using UnityEngine;

public class StagePooler : MonoBehaviour {

	public static StagePooler current;
	public GameObject pooledObject;
	public int pooledAmount;

	List<GameObject> pooledObjects;

	void Awake(){
		current = this;
	}

	void Start(){
		pooledObjects = new List<GameObject> ();

		for (int i = 0; i < pooledAmount; i++) {
			GameObject mkObj = Instantiate(pooledObject);
			mkObj.SetActive(false);
			pooledObjects.Add (mkObj);
		}
	}

	public GameObject GetPooledObject(){
		for (int i = 0; i < pooledObjects.Count; i++) {
			if( ! pooledObjects[i].activeInHierarchy ){
				return pooledObjects[i];
			}
		}
		return null;
	}

}
