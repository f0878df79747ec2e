using UnityEngine;

public class TargetCameraHelper : MonoBehaviour {

	// Use this for initialization
	public CarCustomScript car;
	float value;
	float vel=0.1f;
	private float smoothtime = 0.2f;
	void Start () {
		car = transform.parent.GetComponent<CarCustomScript>();
	}
	
	// Update is called once per frame
	void LateUpdate () {
		// Speed as a fraction of MaxSpeed scaled to 3.5. The target z is twice that, so at full
		// speed it sits at -7 and at half speed at -3.5.
		value = -car.speed/(car.MaxSpeed)*3.5f;
		// x and y are reset to 0 every frame, and only z eases over about 0.2 s.
		transform.localPosition = new Vector3(0,0,Mathf.SmoothDamp(transform.localPosition.z, value*2, ref vel, smoothtime));
	}
}
