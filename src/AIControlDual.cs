/*
 * Steers an AI car along a looping waypoint route. Each frame it computes a steering target, lets
 * raycast sensors brake, reverse out of a stall or override the steering, and passes the result to
 * CarCustomScript.Move. If the car falls or flips, it returns to the previous waypoint. Checkpoint
 * progress and laps go to RealTimeRanking every frame. Once lap_count reaches raceManager.max_lap,
 * the car's PlayerID goes to raceManager.Ranking and lap counting stops.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class AIControlDual : MonoBehaviour
{
	CarCustomScript car;
	bool valueHB;
	float h_value;
	float v_brake;
	float v_accel;
	int control;
	float h_value_fake;
	float v_accel_fake;

	int flag;

	bool reversing;
	/// <summary>
	/// Shared by the stall wait (up to waitToReverse) and the reverse itself (up to reverFor); it
	/// is reset to 0 between them.
	/// </summary>
	float reverCounter;
	float waitToReverse = 2;
	private float waitToRespawn = 7f;
	private float reverFor = 2.5f;
	float respwanCounter;

	/// <summary>
	/// Waypoint index being steered toward, wrapping to 0 after the last.
	/// </summary>
	public int currentPathObj;

	List<Transform> path;
	public Transform pathgroup;
	List<Transform> lapanalyze;
	public Transform lapanalyzegroup;

	public float sensorLength = 5f;
	public float frontSensorStartPoint = 2.5f;
	public float frontSensorSideDist = 5f;
	public float frontSensorAngle = 30f;
	public float sidewaysSensorLength = 5f;
	public float maxsteer = 30.0f;
	public float distFromPath = 5.0f;
	public float avoidSpeed = 10f;

	bool brakestatus;

	float h;
	float accel;
	float footbrake;
	bool handbrake;

	public bool stop;


	public DualRaceManager raceManager;

	/// <summary>
	/// Counted only by lap triggers in OnTriggerEnter.
	/// </summary>
	int lap_count;

	public int PlayerID;

	/// <summary>
	/// Set once the ranking is sent; after that, lap triggers are ignored.
	/// </summary>
	public bool ranksend;
	public int nextrackpos;
	/// <summary>
	/// Cumulative checkpoint count that never wraps, unlike nextrackpos.
	/// </summary>
	int nextrackposfake;

	public RealTimeRanking realTimeRanking;


	void Awake ()
	{
		car = GetComponent<CarCustomScript>();
	}

	void Start ()
	{
		GetPath ();
		GetlapAnalyze ();
	}

	void GetlapAnalyze ()
	{
		// The result includes the group itself, which is skipped; the hierarchy order of the
		// children sets the checkpoint order.
		Transform[] lapTransforms = lapanalyzegroup.GetComponentsInChildren<Transform> ();
		lapanalyze = new List<Transform> ();

		for (int i = 0; i < lapTransforms.Length; i++) 
		{
			if (lapTransforms [i] != lapanalyzegroup.transform) 
			{
				lapanalyze.Add (lapTransforms [i]);
			}
		}
	}

	void GetPath ()
	{
		Transform[] pathTransforms = pathgroup.GetComponentsInChildren<Transform> ();
		path = new List<Transform> ();

		for (int i = 0; i < pathTransforms.Length; i++) 
		{
			if (pathTransforms [i] != pathgroup.transform) 
			{
				path.Add (pathTransforms [i]);
			}
		}
	}



	void GetSteer ()
	{
		// Using the car's own y before converting to local space makes dir.x the sideways offset
		// to the waypoint.
		Vector3 dir = transform.InverseTransformPoint (new Vector3(path [currentPathObj].position.x,transform.position.y,path [currentPathObj].position.z));

		// A target at local (-4, 0, 3) gives 30 * -4/5 = -24, a left turn of about the bearing's
		// sine.
		float newSteer = maxsteer * (dir.x/dir.magnitude);

		// Large targets are chased in 0.05 steps toward 0.6 past newSteer; small ones within ±1
		// are copied directly.
		if (newSteer > 1) 
		{
			if (h_value < newSteer + 0.6f) 
			{
				h_value += 0.05f;
			}
			else
			{
				h_value -= 0.05f;
			}
		} 
		else if (newSteer < -1) 
		{
			if (h_value > newSteer - 0.6f) 
			{
				h_value -= 0.05f;
			}
			else
			{
				h_value += 0.05f;
			}
		}
		else 
		{
			h_value = newSteer;
		}


		// The waypoint counts as reached within distFromPath; the index wraps to 0 so the route
		// repeats.
		if (dir.magnitude <= distFromPath) 
		{
			currentPathObj++;
			if (currentPathObj >= path.Count) 
			{
				currentPathObj = 0;
			}
		}
	}

	void Sensor ()
	{
		// Rays that hit anything off layer 9 raise flag. Hits on the right lower sensitivity and
		// hits on the left raise it.
		flag = 0;
		float sensitivity = 0;
		Vector3 sensorStartPos;
		RaycastHit hit;
		Vector3 frontRSensorDir = Quaternion.AngleAxis (frontSensorAngle, transform.up) * transform.forward;
		Vector3 frontLSensorDir = Quaternion.AngleAxis (-frontSensorAngle, transform.up) * transform.forward;


		//Draw inner sensor first
		sensorStartPos = transform.position;
		sensorStartPos += transform.forward * frontSensorStartPoint;

		// Looks sensorLength + 4 ahead and nudges 0.03 away according to which side the hit
		// surface's normal faces.
		if(Physics.Raycast(sensorStartPos, transform.forward , out hit,sensorLength+4))
		{
			if (hit.transform.gameObject.layer != 9) 
			{
				flag++;

				if(transform.InverseTransformDirection(hit.normal).x < 0)
				{
					sensitivity -= 0.03f;
				}
				else
				{
					sensitivity += 0.03f;
				}

				Debug.DrawLine (sensorStartPos, hit.point, Color.blue);
			}
		}

		// Blocked within sensorLength + 2: the first such frame sets the handbrake and zero accel,
		// and a clear frame restores accel 1.
		if(Physics.Raycast(sensorStartPos, transform.forward , out hit,sensorLength+2) && hit.transform.gameObject.layer != 9)
		{
			if (hit.transform.gameObject.layer != 9)
			{
				if (brakestatus == false) 
				{
					brakestatus = true;

					valueHB = true;
					v_accel = 0;
				}

				Debug.DrawLine (sensorStartPos, hit.point, Color.red);

			}
		}
		else 
		{
			brakestatus = false;
			v_accel = 1;
		}


		//Draw Sensor Second
		//Draws front right sensor

		if(Physics.Raycast(transform.position, transform.right, out hit,sidewaysSensorLength ))
		{
			if (hit.transform.gameObject.layer != 9) 
			{
				flag++;
				sensitivity -= 0.005f;
				Debug.DrawLine (transform.position, hit.point, Color.white);
			}
		}

		//Draw front left sensor
		if(Physics.Raycast(transform.position, -transform.right, out hit,sidewaysSensorLength))
		{
			if (hit.transform.gameObject.layer != 9) 
			{
				flag++;
				sensitivity += 0.005f;
				Debug.DrawLine (transform.position, hit.point, Color.white);
			}
		}




		//Draw Sensors 60 Degree
		//Draws front right sensor 60 degree
		sensorStartPos += transform.right * frontSensorSideDist;
		// If the angled ray misses, a straight ray of sensorLength + 3 from the same offset point
		// nudges 0.02 instead of 0.01.
		if(Physics.Raycast(sensorStartPos, frontRSensorDir, out hit,sensorLength+1 ))
		{
			if (hit.transform.gameObject.layer != 9) 
			{
				flag++;
				sensitivity -= 0.01f;
				Debug.DrawLine (sensorStartPos, hit.point, Color.white);
			}
		}
		else if (Physics.Raycast (sensorStartPos, transform.forward, out hit, sensorLength + 3)) 
		{
			if (hit.transform.gameObject.layer != 9) 
			{
				flag++;
				sensitivity -= 0.02f;
				Debug.DrawLine (sensorStartPos, hit.point, Color.white);
			}
		}

		//Draws front left sensor 60 degree
		sensorStartPos = transform.position;
		// Recomputed from scratch because sensorStartPos still holds the right-side offset.
		sensorStartPos += transform.forward * frontSensorStartPoint;
		sensorStartPos -= transform.right * frontSensorSideDist;
		if(Physics.Raycast(sensorStartPos, frontLSensorDir, out hit,sensorLength+1 ))
		{
			if (hit.transform.gameObject.layer != 9) 
			{
				flag++;
				sensitivity += 0.01f;
				Debug.DrawLine (sensorStartPos, hit.point, Color.white);
			}
		}
		else if (Physics.Raycast (sensorStartPos, transform.forward, out hit, sensorLength + 3)) 
		{
			if (hit.transform.gameObject.layer != 9) 
			{
				flag++;
				sensitivity += 0.02f;
				Debug.DrawLine (sensorStartPos, hit.point, Color.white);
			}
		}



		// A truncated speed of 0 means under 1 unit per second. After 2 s blocked and stopped,
		// reversing starts with accel -1 at once.
		if ((int)GetComponent<Rigidbody> ().velocity.magnitude == 0 && reversing == false) 
		{
			if (brakestatus == true) 
			{

				reverCounter += Time.deltaTime;
			}
			if (reverCounter >= waitToReverse) 
			{	
				reverCounter = 0;
				v_accel = -1;
				valueHB = false;
				reversing = true;
			}
		}

		if (reversing) //special reverse method for no driver
		{
			// Forces AvoidSteer with inverted sensitivity while reversing. h stays 0 in Update
			// until the reverse ends.
			flag ++;
			valueHB = false;
			v_accel = -1;

			sensitivity = sensitivity * -1;

			reverCounter += Time.deltaTime;

			// The handbrake comes on 0.3 s before the reverse ends (2.2 s of 2.5 s), then drive
			// resumes forward.
			if (reverCounter >= reverFor-0.3f) 
			{
				valueHB = true;
			}

			if (reverCounter >= reverFor) 
			{
				v_accel = 1;
				valueHB = false;

				h_value = h_value * 1f;

				reverCounter = 0;
				reversing = false;
			}
		}



		// Any hit overwrites the steering from GetSteer for this frame.
		if (flag != 0) 
		{
			AvoidSteer (sensitivity);		
		}	
	}

	void AvoidSteer (float senstivity)
	{
		// For example, a right side ray hit alone gives 10 * -0.005 = -0.05.
		h_value = avoidSpeed * senstivity;	
	}


	void Respawn()
	{
		car.speed = 0;
		v_accel = 1f;
		valueHB =  false;

		h_value = h_value * 1f;

		reverCounter = 0;
		reversing = false;

		respwanCounter = 0;

		// Uses the waypoint before the target; at index 0 it wraps to the last waypoint.
		if (currentPathObj != 0) 
		{
			transform.position = path [currentPathObj-1].position;
			transform.rotation = path [currentPathObj-1].rotation;
		} 
		else 
		{
			transform.position = path [path.Count-1].position;
			transform.rotation = path [path.Count-1].rotation;
		}
	}

	void Update ()
	{
		// Steering and accel are captured before Sensor, so its changes to them take effect a
		// frame later; its handbrake change is used this frame.
		GetSteer ();
		accel = v_accel;


		if (reversing)
		{
			h = 0;
		} 
		else 
		{
			h = h_value * 1f;
		}


		// The stop flag parks the car at the last waypoint with the handbrake held and the sensors
		// off.
		if (currentPathObj >= path.Count-1 && stop == true) 
		{
			valueHB = true;
		} //stops at last obj
		else 
		{
			Sensor ();
		}

		// Below carcurrspeed 100, and before the last waypoint, the handbrake flag is cleared
		// before it reaches Move.
		if (valueHB == true && currentPathObj < path.Count - 1 && car.carcurrspeed < 100)
		{
			gameObject.GetComponent<AIControlDual> ().valueHB = false;
		}

		handbrake = valueHB;
		car.Move(accel, h, handbrake);

		//Respawn code
		float zRot = transform.localEulerAngles.z;
		// Wrapping maps 300 to -60. A roll or pitch past 85 either way, or falling below y -5,
		// triggers a respawn.
		zRot = (zRot > 180) ? zRot - 360 : zRot;

		float xRot = transform.localEulerAngles.x;
		xRot = (xRot > 180) ? xRot - 360 : xRot;

		// (int) truncation: 85.9 degrees does not respawn, 86 does.
		if(transform.position.y < -5 || (int)Mathf.Abs(zRot) > 85 || (int)Mathf.Abs(xRot) > 85)
		{
			Respawn ();
		}

		Nexttrack ();
		// Progress sent each frame: laps, checkpoints passed and the integer distance to the next
		// checkpoint.
		realTimeRanking.carstatus (PlayerID, lap_count, nextrackposfake,(int)(Vector3.Distance(transform.position,lapanalyze[nextrackpos].position)));
	}

	void Nexttrack ()
	{
		// Proximity advances checkpoints only after index 0; the lap trigger is what moves 0 to 1.
		if ((int)(Vector3.Distance(transform.position,lapanalyze[nextrackpos].position))<10 && nextrackpos!=0) 
		{
			nextrackpos++;
			nextrackposfake++;
			if (nextrackpos > lapanalyze.Count-1) 
			{
				nextrackpos = 0;
			}
		}
	}

	void OnTriggerEnter (Collider other)
	{

		if (other.gameObject.GetComponent<Brake60> ()) 
		{
			gameObject.GetComponent<AIControlDual> ().valueHB = true;
		}

		// Counts a lap only when the checkpoint index has wrapped back to 0 and the ranking is not
		// yet sent.
		if (ranksend == false && other.GetComponent<LapScript>() && nextrackpos==0) 
		{
			nextrackpos=1;

			lap_count++;

			// With max_lap 3, the third counted crossing sends the ranking once.
			if (lap_count >= raceManager.max_lap) 
			{
				raceManager.Ranking (PlayerID);
				ranksend = true;
			}

		}
	}

	void OnTriggerStay (Collider other)
	{
		// Held on every physics step inside the zone; Update still drops it below speed 100.
		if (other.gameObject.GetComponent<Brake60> ()) 
		{
			gameObject.GetComponent<AIControlDual> ().valueHB = true;
		}
	}
}
