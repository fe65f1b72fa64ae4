/*
 * Runs on each stage tile. When the player enters a tile's square, the tile fills the empty cells
 * of the 3×3 grid around it with tiles taken from StagePooler. A tile deactivates itself once the
 * player is more than two grid sizes away, which makes it available to the pool again. alreadyDone
 * stops a tile from populating twice during one visit and is cleared when the player leaves or the
 * tile is disabled. Enabling a tile reactivates its children and randomly hides some of its
 * altObjects.
 */
using UnityEngine;

public class StagePopulate : MonoBehaviour {
	public GameObject[] allChildren;
	public GameObject[] altObjects;
	public float dist = 0;

	public bool alreadyDone = false;
	public bool vapaa;
	public float gridSize = 10f;
	int[] kulmat = new int[]{ 90, 180, -90, 0 };	// rotation

	void Update () {
		if ( GameManager.Instance.gameOver ) return ;

		Vector3 direction = GameManager.Instance.playerPos() - transform.position;
   		// Squared distances avoid a square root; with gridSize 10 the tile deactivates beyond 20
   		// units, that is, when sqrMagnitude exceeds 400.
   		float distanceToPlayer = direction.sqrMagnitude;
   		float maxDistance = 2f * gridSize;
      	if (distanceToPlayer > maxDistance * maxDistance) {
	      	Destroy ();
      	}

		if( !alreadyDone && IsPlayerInside() )		PlayerArrived( );
		if( alreadyDone && !IsPlayerInside() )		PlayerLeft( );
	}

	/// <summary>
	/// An open square of side gridSize centred on the tile in XZ; a player exactly on an edge
	/// counts as outside.
	/// </summary>
	bool IsPlayerInside () {
		float plusz = transform.position.z + gridSize / 2f;
		float minusz = transform.position.z - gridSize / 2f;
		float minusx = transform.position.x - gridSize / 2f;
		float plusx = transform.position.x + gridSize / 2f;

		return GameManager.Instance.playerPos().z > minusz &&
               GameManager.Instance.playerPos().z <  plusz &&
               GameManager.Instance.playerPos().x >  minusx &&
               GameManager.Instance.playerPos().x <  plusx ;
	}

	void PlayerArrived ( ) {
		// one is enough
		if ( alreadyDone ) return;

		alreadyDone = true;

		// Covers offsets -1 to 1 on both axes, the tile's own cell included, and Tarkista decides
		// whether each cell is occupied.
		for (int z = -1; z < 2; z++) {
			for (int x = -1; x < 2; x++) {
				Tarkista (z * gridSize, x * gridSize);
				if (vapaa) {
					Create (z * gridSize, x * gridSize, "stage_" + z + "_" + x);
				}
			}
		}
	}

	void PlayerLeft () {
		alreadyDone = false;
	}

	/// <summary>
	/// Casts a 10-unit ray along the tile's down direction, starting 5 units above the cell; any
	/// hit clears vapaa, so Create skips that cell.
	/// </summary>
	void Tarkista ( float x, float z ) {
		vapaa = true;

		Vector3 fwd = transform.TransformDirection(-Vector3.up);
           	if (Physics.Raycast(transform.position + new Vector3(x, 5, z), fwd, 10))
			{
				vapaa = false;
				return;
			}
		}
	
	void Create ( float x, float z, string nimi ) {
		GameObject go = StagePooler.current.GetPooledObject();
		if (go == null)		return;

		go.transform.position = transform.position + new Vector3 (x, 0, z);
		go.transform.rotation = Quaternion.identity;
		// Picks one of four quarter-turn rotations at random.
		go.transform.Rotate( Vector3.up * kulmat [Random.Range(0, kulmat.Length)] ); // allow rotation
		go.SetActive(true);
		go.name = nimi;
	}

	/// <summary>
	/// Hides each alt object independently with a probability of one half.
	/// </summary>
	void PerObject () {
		if (altObjects == null || altObjects.Length < 1)	return;
		for (int i = 0; i < altObjects.Length; i++) {
			if (Random.value < 0.5f) {
				altObjects [i].SetActive (false);
			}
		}
	}

	/// <summary>
	/// One coin flip decides whether all alt objects are shown or all are hidden.
	/// </summary>
	void AllObjects () {
		if (altObjects == null || altObjects.Length < 1)	return;
		bool setTo = false;
		if (Random.value < 0.5f) {
			setTo = true;
		}
		for (int i = 0; i < altObjects.Length; i++) {
			altObjects [i].SetActive ( setTo );
		}
	}

	void Destroy () {
		gameObject.SetActive(false);
	}

	void OnEnable () {
		for (int i = 0; i < allChildren.Length; i++) {
			allChildren [i].SetActive (true);
		}
		PerObject ();
	}

	void OnDisable () {
		alreadyDone = false;
	}
}
