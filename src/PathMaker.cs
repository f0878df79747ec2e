/*
 * Draws an editor gizmo path through this object's child transforms in raycolor, joining each
 * point to the one before it with a line and marking it with a wire sphere.
 */
using UnityEngine;

public class PathMaker : MonoBehaviour {

	private System.Collections.Generic.List<Transform> path; 
	private Vector3 prev;
	public Color raycolor = Color.white;

	void OnDrawGizmos(){
		Gizmos.color = raycolor;
		Transform[] pathWay = GetComponentsInChildren<Transform> ();
		path = new System.Collections.Generic.List<Transform> ();
		foreach (Transform wayPoints in pathWay) {
			// GetComponentsInChildren also returns this object's own transform, so it is skipped
			// here.
			if (wayPoints != this.transform) {
				path.Add (wayPoints);
			}
		}

		for (int i = 0; i < path.Count; i++) {
			Vector3 currenPos = path [i].position;
			if (i > 0) {
				prev = path [i - 1].position;
				Gizmos.DrawLine (prev, currenPos);
				Gizmos.DrawWireSphere (currenPos, 0.5f);
			}
		}
	}
}
