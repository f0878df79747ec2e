using UnityEngine;

public class TestCode : MonoBehaviour {
	public Vector3 a;

	public Vector3 b;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// The weight is fixed, so the rotation sits 30% of the way from a to b and never moves.
		// For example, a = 0 and b = (0,90,0) give a y of 27.
		transform.rotation = Quaternion.Euler(Vector3.Lerp(a,b,0.3f));
	}
}
