/*
 * While the linked car or cop reports skid, builds one quad per frame on a pooled object and joins
 * it to the previous quad so the marks form a strip. The skidding field records whether a strip is
 * in progress.
 */
using UnityEngine;

public class SkidmarkerCS : MonoBehaviour {
	bool skidding;
	public CarCtrl carCtrl;
	public CopAI copAI;
	[SerializeField]private bool disabled;

	float markWidth = 0.2f; 
	Vector3[] lastPos = new Vector3[2];

	Vector2[] uvs = new Vector2[ ] {
		Vector2.right, Vector2.zero, Vector2.up, Vector2.one
	};

	public void DisableMe() {
		disabled = true;
	}

	void Update () {
		if ( disabled ) return;
		if (carCtrl && carCtrl.skid || copAI && copAI.skid) {
			SkidMesh ();
		}else{
			skidding = false;
		}
	}

	public bool isSkidding () {
		return skidding;
	}

	void SkidMesh () {

		if ( disabled || SkidPooler.current == null ) return ;
		GameObject go = SkidPooler.current.GetPooledObject();
		if ( go == null ) return;

		Mesh mesh = new Mesh ();
		Vector3[] verts = new Vector3[4];
		// Lists both windings of the quad's two triangles, so the mark is visible from either
		// side.
		int[] trilist = new int[] { 
			0, 1, 2, 
			0, 2, 3, 
			0, 3, 2, 
			0, 2, 1 };

		Quaternion rot = Quaternion.Euler( transform.eulerAngles.x, transform.eulerAngles.y, transform.eulerAngles.z );
		Vector3 vert1 = new Vector3(markWidth, 0.02F, 0);
		Vector3 vert2 = new Vector3(-markWidth, 0.02F, 0);
		Vector3 myPos = transform.position;

		// The first quad of a strip has zero area; its only job is to record the edge at the wheel
		// for the next frame.
		if (skidding == false) {
			verts[0] = myPos + rot * vert1;
			verts[1] = myPos + rot * vert2;
			verts[2] = myPos + rot * vert2;
			verts[3] = myPos + rot * vert1;

			lastPos[0] = verts[2];
			lastPos[1] = verts[3];
			skidding = true;
		} else {

			// The previous edge is reused only if it lies within markWidth * 10 (2 units). After a
			// larger jump, the new quad starts from a fresh edge instead of stretching across the
			// gap.
			if ((myPos - lastPos[1]).magnitude < markWidth * 10)	verts[0] = lastPos[1];
			else													verts[0] = myPos + rot * vert1;
			
			if ((myPos - lastPos[0]).magnitude < markWidth * 10)	verts[1] = lastPos[0];
			else													verts[1] = myPos + rot * vert2;
			
			verts[2] = myPos + rot * vert2;
			verts[3] = myPos + rot * vert1;

			lastPos[0] = verts[2];
			lastPos[1] = verts[3];
		}

		mesh.vertices = verts;
		mesh.triangles = trilist;
		mesh.RecalculateNormals ();

		mesh.uv = uvs;

		// Destroys the pooled object's old mesh before assigning the new one.
		Destroy (go.GetComponent<MeshFilter>().mesh);
		go.GetComponent<MeshFilter> ().mesh = mesh;
		go.SetActive (true);
	}
}
