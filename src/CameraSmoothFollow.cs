/*
 * Each LateUpdate, puts the camera on the target's position and eases only its yaw toward the
 * target's heading.
 */
using UnityEngine;

public class CameraSmoothFollow : MonoBehaviour {

	public Transform target;
	private float vel = 0.1f;
	private float smoothtime = 0.3f;
	void LateUpdate () {
		transform.position = target.position;
		// vel stores SmoothDampAngle's velocity between frames, so it must persist as a field.
		transform.rotation = Quaternion.Euler(transform.eulerAngles.x,Mathf.SmoothDampAngle(transform.eulerAngles.y, target.eulerAngles.y,ref vel, smoothtime),transform.eulerAngles.z);
	}
}
