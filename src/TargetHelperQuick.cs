using UnityEngine;

public class TargetHelperQuick : MonoBehaviour {

	// Use this for initialization
	public QuickCarCustomSCript car;
	float value;
	float vel=0.1f;
	private float smoothtime = 0.2f;
	void Start () {
		car = transform.parent.GetComponent<QuickCarCustomSCript>();
	}
	
	// Update is called once per frame
	void LateUpdate () {
		// Same as the car camera target: the target z reaches -7 at MaxSpeed and -3.5 at half
		// speed.
		value = -car.speed/(car.MaxSpeed)*3.5f;
		// x and y are reset to 0 every frame, and only z eases over about 0.2 s.
		transform.localPosition = new Vector3(0,0,Mathf.SmoothDamp(transform.localPosition.z, value*2, ref vel, smoothtime));
	}
}
