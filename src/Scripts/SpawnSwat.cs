/*
 * Creates maxCops inactive copies of enemyPrefab in advance. Every second it may place a free copy
 * on a ring 90 units around the player. InvokeRepeating calls StartSpawning, which checks gameOver
 * and CallSwat before calling CircleSpawn. ScheduleNextSwat is called only after a unit has
 * actually been placed.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnSwat : MonoBehaviour {
    public GameObject enemyPrefab;
    public Transform player;

    [SerializeField] List<GameObject> swatList;
    float delay = 1f;
    public int maxCops = 1;
    public bool lookAtPlayer = true;

    void Start() {
        swatList = new List<GameObject>();
        for (int i = 0; i < maxCops; i++) {
            GameObject mkObj = Instantiate(enemyPrefab);
            mkObj.SetActive(false);
            mkObj.name = "SWAT_" + i;
            swatList.Add(mkObj);
        }
        
        InvokeRepeating("StartSpawning", delay, delay);
    }

    void StartSpawning() {
        if (GameManager.Instance.gameOver )             return;
        if ( ! GameManager.Instance.CallSwat() )        return ;
        // The player is looked up by tag only when no player is set, and the result is kept.
        if ( !player ) player = GameObject.FindWithTag("Player").transform;
        CircleSpawn();
    }

    void CircleSpawn() {

        // A random direction of length 90, laid onto the XZ plane; for example, (0.6, 0.8) puts
        // the unit at player + (54, 0, 72).
        Vector3 startPosition = Random.insideUnitCircle.normalized * 90f;
        Vector3 newPos = player.position + new Vector3 (startPosition.x, 0, startPosition.y);
        Vector3 lookPos = player.position - newPos;

        GameObject obj = GetPooledObject();
        // When every copy is active, nothing is placed and ScheduleNextSwat is not called.
        if ( obj == null ) return ;

        obj.transform.position = newPos;
        if (lookAtPlayer) {
            obj.transform.rotation = Quaternion.LookRotation(lookPos, transform.up);
        }
        obj.SetActive(true);

        GameManager.Instance.ScheduleNextSwat();
    }

    public GameObject GetPooledObject() {
        for (int i = 0; i < swatList.Count; i++) {
            if( ! swatList[i].activeInHierarchy ) {
                if ( swatList[i].GetComponent<Rigidbody>() ) {
                    Rigidbody rb = swatList[i].GetComponent<Rigidbody>();
                    // Setting isKinematic to true and then false leaves the body non-kinematic,
                    // whatever state it was in before reuse.
                    rb.isKinematic = true;
                    rb.isKinematic = false;
                }
                return swatList[i];
            }
        }
        return null;
    }
}
