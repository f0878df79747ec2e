/*
 * Reads the local player's input each frame, from tilt, on-screen buttons or keys, and drives the
 * car script with it. It tracks progress along two sets of child waypoints: one for laps and
 * ranking, and one for wrong-way warnings and respawn spots. Every frame it reports lap and
 * progress to RealTimeRanking, and LateUpdate broadcasts pose and speed to the room over Play
 * Games real-time messages. Crossing a LapScript trigger after the last ranking waypoint counts a
 * lap, and reaching max_lap passes PlayerID to Ranking.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using System;

public class MultiplayerUserControl : MonoBehaviour {
	public bool mobile;
	/// <summary>
	/// 0 steers by tilt and 1 by on-screen buttons; this only applies when mobile is true, and
	/// otherwise the input axes and Space are used.
	/// </summary>
	public int control;
	MultiCarCustomScript car;
	int cam;
	public GameObject[] camObj;
	public GameObject[] contObj;
	bool handbrakestatus;
	float vertical;
	float horizontal;
	bool handbrake;
	/// <summary>
	/// Set to -1, 0 or 1 by the hold and release button handlers.
	/// </summary>
	float v_accel;
	float h_steering;
	public MultiplayerRacemanger raceManager;
	public int lap_count;
	public int PlayerID;
	public bool ranksend;
	public Text lap_Text;
	/// <summary>
	/// Index of the next lap waypoint. It wraps to 0, and 0 means the car is waiting for the lap
	/// trigger.
	/// </summary>
	int nextrackpos;
	/// <summary>
	/// Counts every waypoint passed and never wraps, so RealTimeRanking can compare progress across
	/// laps.
	/// </summary>
	int nextrackposfake;
	List<Transform> lapanalyze;
	public Transform lapanalyzegroup;
	List<Transform> wrongDir;
	public Transform wrongDirgroup;
	public int currdistfromwrongtrack;
	public int predistfromwrongtrack;
	public int nextWrongTrack;
	public RealTimeRanking realTimeRanking;
	int distfromanalyzer;
	public GameObject positionText;
	public Image wrongway;
	/// <summary>
	/// SmoothDamp velocity state, carried between frames; horizontal uses vel in both mobile modes.
	/// </summary>
	float vel = 0.1f;
	float verticalVel = 0.1f;
	float smoothTime = 0.04f;
	
	private byte[] playerData;
	private byte[] carSelection;
	List<byte> dataList;
	int cartype;

	void Start ()	{
		cartype = PlayerPrefs.GetInt("mycar");
		switch(cartype){
		case 0:
			// Each car index has its own colour key, and an unknown index falls back to the first
			// key.
			carColor = PlayerPrefs.GetInt("CarColor");
			break;
		case 1:
			carColor = PlayerPrefs.GetInt("CarColor1");
			break;
		case 2:
			carColor = PlayerPrefs.GetInt("CarColor2");
			break;			
		case 3:
			carColor = PlayerPrefs.GetInt("CarColor3");
			break;
		case 4:
			carColor = PlayerPrefs.GetInt("CarColor4");
			break;
		default:
			carColor = PlayerPrefs.GetInt("CarColor");
			break;
		}

		car = GetComponent<MultiCarCustomScript>();
		// The first trigger crossing counts as lap 1, so the display shows lap_count minus 1. With
		// max_lap 4 it starts at "0/3" and the race ends after three full laps.
		lap_Text.text = ("0/" + (raceManager.max_lap-1));
		GetlapAnalyze();
		GetwrongDir();
		wrongway.enabled = false;
		dataList = new List<byte>();
		sendOncecarinfo(cartype,carColor);
	}
	
	public GameObject[] cockpitCam;
	bool autoTurn;
	float turnCounter;
	/// <summary>
	/// Collects every descendant Transform except the group itself, in hierarchy order, which sets
	/// the waypoint order.
	/// </summary>
	void GetlapAnalyze(){
		Transform[] lapanalyzer = lapanalyzegroup.GetComponentsInChildren<Transform>();
		lapanalyze =new List<Transform>();
		foreach(Transform lap in lapanalyzer){
			if(lap!=lapanalyzegroup){
				lapanalyze.Add(lap);
			}
		}
	}
	
	void GetwrongDir(){
		Transform[] wrondDirec = wrongDirgroup.GetComponentsInChildren<Transform>();
		wrongDir =new List<Transform>();
		foreach(Transform direc in wrondDirec){
			if(direc!=wrongDirgroup){
				wrongDir.Add(direc);
			}
		}
	}
	
	public void accelhold(){
		v_accel = 1;
	}
	
	public void accelrelease(){
		v_accel = 0;
	}
	
	public void brakehold(){
		v_accel = -1;
	}
	
	public void brakerelease(){
		v_accel = 0;
	}
	
	public void handbrakehold(){
		handbrakestatus = true;
	}
	
	public void handbrakerelease(){
		handbrakestatus = false;
	}
	
	public void lefthold(){
		h_steering = -1;
	}
	
	public void leftrelease(){
		h_steering = 0;
	}
	
	public void righthold(){
		h_steering = 1;
	}
	
	public void rightrelease(){
		h_steering = 0;
	}
	
	/// <summary>
	/// Alternates between camObj[0] and camObj[1], with cam cycling 1, 0, 1.
	/// </summary>
	public void CamPosition(){
		cam++;
		if(cam==1){
			camObj[0].SetActive(false);
			camObj[1].SetActive(true);
		}else{
			camObj[0].SetActive(true);
			camObj[1].SetActive(false);
			cam = 0;
		}
	}
	
	/// <summary>
	/// Alternates control between 1 and 0, showing contObj[1] for button steering and contObj[0]
	/// otherwise.
	/// </summary>
	public void Contoller(){
		control++;
		if(control==1){
			contObj[1].SetActive(true);
			contObj[0].SetActive(false);
		}else{
			control =0;
			contObj[1].SetActive(false);
			contObj[0].SetActive(true);
		}
	}

	bool noMove;
	bool norespwan;
	public GameObject explode;
	int carColor;
	void Update(){

		if(mobile && control == 0){
			// Tilt is scaled by 1.5, so about 0.67 of tilt on the x axis already gives full
			// steering.
			horizontal = Mathf.SmoothDamp(horizontal,Input.acceleration.x*1.5f, ref vel, smoothTime);
			vertical = v_accel;
			handbrake = handbrakestatus;
		}else if(mobile && control == 1){
			horizontal = Mathf.SmoothDamp(horizontal, h_steering, ref vel, smoothTime);
			vertical = Mathf.SmoothDamp(vertical, v_accel, ref verticalVel, smoothTime);
			handbrake = handbrakestatus;
		}
		else{
			vertical = Input.GetAxis("Vertical");
			horizontal = Input.GetAxis("Horizontal");
			handbrake = Input.GetKey(KeyCode.Space);	
		}

		// Equalize while turning at max
		
		if(horizontal>0.99f || horizontal<-0.99f){
			// Holding the steering past 0.99 for more than 0.7 seconds forces the handbrake on.
			// Straightening releases it only if it was applied automatically.
			turnCounter+=Time.deltaTime;
			if(turnCounter>0.7f){
				
				handbrake =true;
				autoTurn = true;
			}
		}
		else{
			turnCounter = 0;
			if(autoTurn){
				autoTurn = false;
				handbrake = false;
			}
		}
		// noMove blocks driving input from a crash until Respawn.
		if(!noMove){
			car.Move(vertical,horizontal,handbrake);
		}
		
		// race direction analyze
		
		Nexttrack();
		NextWrongtrack();
		// Distance to the next lap waypoint, truncated to an int; RealTimeRanking uses it as the
		// tie-breaker within a waypoint.
		distfromanalyzer = (int)Vector3.Distance(transform.position,lapanalyze[nextrackpos].position);
		
		
		realTimeRanking.carstatus(PlayerID,lap_count,nextrackposfake,distfromanalyzer);
		
		currdistfromwrongtrack = (int)Vector3.Distance(transform.position,wrongDir[nextWrongTrack].position);
		
		// The sign shows when the car moves away from its next wrong-way waypoint. While the car
		// is slower than 10, the reference is reset 5 below the current distance; from 40 it
		// becomes 35, and the sign clears once the car is 35 or closer.
		if(currdistfromwrongtrack > predistfromwrongtrack ){
			wrongway.enabled = true;
			if(car.speed <10){
				predistfromwrongtrack = currdistfromwrongtrack-5;
			}
		}else{
			wrongway.enabled = false;
		}
		
		// Euler angles come in 0 to 360, so 350 is mapped to -10 before the tilt test.
		float zVal = transform.localEulerAngles.z;
		
		zVal = zVal>180?zVal-360:zVal;
		float xVal = transform.localEulerAngles.x;
		
		xVal = xVal>180?xVal-360:xVal;
		
		// Falling under y -5 or rolling or pitching beyond 30 degrees counts as a crash;
		// norespwan makes sure only one respawn is queued per crash.
		if(transform.position.y<-5 || (int)Mathf.Abs(zVal) > 30 || (int)Mathf.Abs(xVal) > 30){
			
			if(!norespwan){
				Invoke("Respawn", 2);
				car.speed = 0;
				noMove = true;
				// The explosion is attached at the car's origin so it follows the car until
				// Respawn detaches it.
				explode.transform.parent = transform;
				explode.transform.localPosition = new Vector3(0,0,0);
				explode.SetActive(true);
				norespwan = true;
			}
		}
	}
	/// <summary>
	/// Puts the car on the wrong-way waypoint before its current target, facing that target. If the
	/// target is index 0, it uses the last waypoint, so the list is treated as a loop.
	/// </summary>
	void Respawn(){
		norespwan = false;
		explode.transform.parent = null;
		explode.SetActive(false);
		noMove = false;
		car.speed = 0;
		if(nextWrongTrack!=0){
			transform.position = wrongDir[nextWrongTrack-1].position;
			transform.LookAt(wrongDir[nextWrongTrack]);
		}else{
			transform.position = wrongDir[wrongDir.Count-1].position;
			transform.LookAt(wrongDir[nextWrongTrack]);
		}
	}
	
	void LateUpdate(){
		// The steer angle is horizontal times 35, capped at ±40; tilt of 1.2 gives 42, which
		// becomes 40.
		playerPos(transform.position.x,transform.position.y,transform.position.z,transform.rotation.eulerAngles.y, Mathf.Clamp(horizontal*35,-40,40), car.speed);
	}
	
	/// <summary>
	/// Builds a 9-byte message, 'C' followed by two 4-byte ints in the machine's byte order, and
	/// sends it unreliably to all peers.
	/// </summary>
	public void sendOncecarinfo(int cartype, int cc){
		dataList.Clear();
		dataList.Add((byte)'C');
		dataList.AddRange (BitConverter.GetBytes(cartype));
		dataList.AddRange (BitConverter.GetBytes(cc));
		carSelection = dataList.ToArray();
		PlayGamesPlatform.Instance.RealTime.SendMessageToAll (false,carSelection);
	}
	
	/// <summary>
	/// Builds a 25-byte message, 'P' followed by six floats, and sends it unreliably every frame
	/// from LateUpdate.
	/// </summary>
	public void playerPos(float posX, float posY, float posZ,float rotY, float steerY, float speedCar){
		dataList.Clear();
		dataList.Add((byte)'P');
		dataList.AddRange (BitConverter.GetBytes(posX));
		dataList.AddRange (BitConverter.GetBytes(posY));
		dataList.AddRange (BitConverter.GetBytes(posZ));
		dataList.AddRange (BitConverter.GetBytes(rotY));
		dataList.AddRange (BitConverter.GetBytes(steerY));
		dataList.AddRange (BitConverter.GetBytes(speedCar));
		playerData = dataList.ToArray();
		PlayGamesPlatform.Instance.RealTime.SendMessageToAll (false,playerData);
	}
	
	/// <summary>
	/// Advances within 10 units of the next waypoint, but never from index 0. Only the lap trigger
	/// moves the index from 0 to 1, so waypoint 0 marks the finish line.
	/// </summary>
	void Nexttrack(){
		if(Vector3.Distance(transform.position,lapanalyze[nextrackpos].position) < 10 && nextrackpos!=0){
			nextrackpos++;
			nextrackposfake ++;
			if(nextrackpos > lapanalyze.Count-1){
				nextrackpos = 0;
			}
		}
	}
	
	/// <summary>
	/// Advances and wraps the wrong-way target, then takes the distance to the new target as the
	/// new reference.
	/// </summary>
	void NextWrongtrack(){
		if(Vector3.Distance(transform.position,wrongDir[nextWrongTrack].position) < 10){
			nextWrongTrack++;
			if(nextWrongTrack>wrongDir.Count-1){
				nextWrongTrack = 0;
			}
			predistfromwrongtrack = (int)Vector3.Distance(transform.position,wrongDir[nextWrongTrack].position);
		}
	}

	void OnTriggerEnter(Collider other){
		if(other.gameObject.GetComponent<FinishwithAI>()){
			GetComponent<AIcontrol>().enabled = true;
			GetComponent<UserControl>().enabled = false;
		}
		
	
		// Counts a lap only before the rank is sent and only after every lap waypoint is passed,
		// which returns nextrackpos to 0.
		if( !ranksend && other.GetComponent<LapScript>() && nextrackpos == 0){
			nextrackpos= 1;
			lap_count++;
			
			lap_Text.text = ""+ (lap_count-1)+"/"+ (raceManager.max_lap-1);
			if(lap_count >= raceManager.max_lap){
				
				raceManager.Ranking(PlayerID);
				
			}
		}
	}
	
	/// <summary>
	/// Disabling this component stops Update and LateUpdate, which ends driving input, ranking
	/// reports and position broadcasts.
	/// </summary>
	public void SendReport(){
		ranksend = true;
		positionText.transform.localScale = Vector3.zero;
		gameObject.GetComponent<MultiplayerUserControl>().enabled = false;
	}
}
