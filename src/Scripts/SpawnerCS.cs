/*
 * Creates maxCops inactive copies of enemyType[0] in advance (15 by default) and shuffles the
 * pool. Every 0.73 seconds it activates a free copy on a ring 90 units around the player, facing
 * the player when lookAtPlayer is set. Spawning stops while GameManager reports gameOver, and a
 * tick with every copy active places nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnerCS : MonoBehaviour {
    public GameObject[] enemyType;
    int mones = 0;
    public Transform player;

    [SerializeField] List<GameObject> mediumCops;
    float delay = 0.73f;
    public int maxCops = 15;
    public bool lookAtPlayer = true;

    void Start() {
        mediumCops = new List<GameObject>();
        for (int i = 0; i < maxCops; i++) {
            GameObject mkObj = Instantiate(enemyType[0]);
            mkObj.SetActive(false);
            mkObj.name = "ENEMY_" + i;
            mediumCops.Add(mkObj);
        }

        // shuffle the pool
        for (int t = 0; t < mediumCops.Count; t++) {
            GameObject tmp = mediumCops[t];
            int r = Random.Range(t, mediumCops.Count);
            mediumCops[t] = mediumCops[r];
            mediumCops[r] = tmp;
        }

        InvokeRepeating("StartSpawning", delay, delay);
    }

    void StartSpawning() {
        if (GameManager.Instance.gameOver)
            return;
        // The player is looked up by tag only when no player is set, and the result is kept.
        if ( !player) player = GameObject.FindWithTag("Player").transform;
        mones++;
        CircleSpawn();
    }

    void CircleSpawn() {
        // A random direction of length 90, laid onto the XZ plane; for example, (-1, 0) puts the
        // unit at player + (-90, 0, 0).
        Vector3 startPosition = Random.insideUnitCircle.normalized * 90f;
        Vector3 newPos = player.position + new Vector3 (startPosition.x, 0, startPosition.y);
        Vector3 lookPos = player.position - newPos;

        GameObject obj = GetPooledObject();
        if ( obj == null ) return ;

        obj.transform.position = newPos;
        if (lookAtPlayer) {
            // Turns the unit toward the player, using this spawner's up vector as up.
            obj.transform.rotation = Quaternion.LookRotation(lookPos, transform.up);
        }
        obj.SetActive(true);
    }

    public GameObject GetPooledObject() {
        for (int i = 0; i < mediumCops.Count; i++) {
            if( ! mediumCops[i].activeInHierarchy ) {
                if ( mediumCops[i].GetComponent<Rigidbody>() ) {
                    Rigidbody rb = mediumCops[i].GetComponent<Rigidbody>();
                    // Leaves the body non-kinematic, whatever state it was in before reuse.
                    rb.isKinematic = true;
                    rb.isKinematic = false;
                }
                return mediumCops[i];
            }
        }
        return null;
    }
}
