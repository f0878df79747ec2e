/*
 * Runs an on-screen tutorial that asks the player to change the camera, then to tilt the device
 * left and right, then shows the drift hint and the finish step. Start schedules the camera
 * prompt, CamPosition swaps cameras and begins the tilt step, and FixedUpdate reads the
 * accelerometer to turn a hand graphic and advance the prompts. SkipTutorial jumps to the end
 * state.
 */
using UnityEngine;
using UnityEngine.UI;

public class Tutorialmanager : MonoBehaviour {

	// Use this for initialization
	public GameObject[] tut;
	public GameObject hand;
	public Animator handtutAnim;
	public GameObject image;
	public Text tuttext;
	float steering;
	float m_SteerAngle;
	float smoothTime = 0.04f;
	float vel = 0.1f;
	public GameObject[] camObj;
	int cam = 0;
	/// <summary>
	/// steeringStatus gates the tilt step, and the two tilt flags make each prompt fire once, with
	/// left required before right.
	/// </summary>
	bool steeringStatus;
	bool tiltLeftstatus;
	bool TiltRightstatus;
	public GameObject tutFinish;
	public Button camchangeButton;
	public GameObject cutsceneCam;
	public GameObject[] arrow;
	void Start () {
		Invoke("CamChange", 2);
	}
	public void SkipTutorial()
	{
		// CamReset and CamPosition each flip cam, so skipping from the start ends on camObj[0].
		// Needs at least eight tut entries and two arrows. The camera prompt and the tilt steps
		// are off after a skip.
		CancelInvoke("CamChange");
		CamReset();
		CamPosition();
		steeringStatus = false;
		tutFinishButton();
	}

	void CamChange()
	{
		image.SetActive(true);
		tuttext.text = "TRY TO CHANGE YOUR CAMERA VIEW";
		camchangeButton.interactable = true;
		arrow[0].SetActive(true) ;
	}
	public void CamPosition()
	{
		cutsceneCam.SetActive(false);
		// cam alternates between 1 and 0: from 0 it becomes 1 and shows camObj[1]; from 1 it
		// reaches 2, shows camObj[0] and resets to 0.
		cam++;
		if(cam == 1)
		{
			camObj[0].SetActive(false);
			camObj[1].SetActive(true);
		}
		else
		{	
			
			camObj[0].SetActive(true);
			camObj[1].SetActive(false);
			cam = 0;
		}
		
		tiltLeft();
		camchangeButton.interactable = false;
		arrow[0].SetActive(false);
	}

	void CamReset()
	{
		cam++;
		if(cam == 1)
		{
			camObj[0].SetActive(false);
			camObj[1].SetActive(true);
		}
		else
		{	
			
			camObj[0].SetActive(true);
			camObj[1].SetActive(false);
			cam = 0;
		}
		cutsceneCam.SetActive(false);
	}


	void tiltLeft()
	{
		tut[2].SetActive(true);
		handtutAnim.Play("tuthand");
		tuttext.text = "TILT LEFT";
		steeringStatus = true;
	}
	void tiltRight()
	{
		handtutAnim.Play("tuthandRight");
		tuttext.text = "TILT RIGHT";
	}
	void autoAccel()
	{
		arrow[1].SetActive(true) ;
		CamReset();
		tut[2].SetActive(false);
		tuttext.text = "USE HANDBRAKE FOR DRIFT THE CAR";
		tutFinish.SetActive(true);
	}

	public void tutFinishButton()
	{
		tut[0].SetActive(false);
		tut[1].SetActive(false);
		tut[2].SetActive(false);
		tut[3].SetActive(false);
		tut[4].SetActive(true);
		tut[5].SetActive(true);
		tut[6].SetActive(true);
		tut[7].SetActive(false);
		arrow[1].SetActive(false);
	}
	
	// Update is called once per frame
	void FixedUpdate () {
		if(steeringStatus)
		{
			// Smooths the sideways tilt and scales it to at most 45 degrees. A steady tilt x of
			// -0.6 settles at -27 degrees, which passes the -25 threshold, and the hand turns the
			// opposite way.
			steering = Mathf.SmoothDamp(steering,Input.acceleration.x,ref vel, smoothTime);
			steering = Mathf.Clamp(steering,-1,1);
				m_SteerAngle = steering*45;
			hand.transform.localRotation =  Quaternion.Euler(new Vector3(0,0,-m_SteerAngle));
			if(m_SteerAngle < -25 && !tiltLeftstatus)
			{
				tiltLeftstatus = true;
				tiltRight();
			}
			// Tilting right before left does nothing, and once both flags are set no later tilt
			// triggers another step.
			if(m_SteerAngle > 25 && tiltLeftstatus && !TiltRightstatus)
			{
				TiltRightstatus = true;
				autoAccel();
			}

		}
	}
}
