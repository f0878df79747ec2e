/*
 * Drives an AI car around a looped route of waypoint transforms and lets raycast obstacle
 * avoidance override the steering. Each Update first computes a steering target in GetSteer and
 * reads the accel and steer inputs. It then runs Sensor, which may brake, start a timed reverse
 * after the car stalls behind an obstacle, or replace the steering value; all three inputs then go
 * to CarCustomScript.Move. A flipped or fallen car is put back on the previous waypoint. Progress
 * through a second set of checkpoint transforms and the lap count go to RealTimeRanking every
 * frame, and laps after the first go to KnockOutManager.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class AICarControlKnockout : MonoBehaviour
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
	/// One timer serves two phases: it counts stalled-and-blocked time up to waitToReverse, is
	/// reset to 0, and then counts reversing time up to reverFor.
	/// </summary>
	float reverCounter;
	float waitToReverse = 2;
	private float waitToRespawn = 7f;
	private float reverFor = 2.5f;
	float respwanCounter;

	/// <summary>
	/// Index into path of the waypoint being steered toward; it wraps to 0 after the last.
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

	/// <summary>
	/// True from the frame the short forward ray first hits until a frame where it misses.
	/// </summary>
	bool brakestatus;

	float h;
	float accel;
	float footbrake;
	bool handbrake;

	public bool stop;


	public KnockOutManager knockoutManager;

	public int lap_count;

	public int PlayerID;

	public bool ranksend;
	public int nextrackpos;
	/// <summary>
	/// Total checkpoints passed, never wrapped, so it keeps growing across laps while nextrackpos
	/// wraps back to 0.
	/// </summary>
	int nextrackposfake;

	public RealTimeRanking realTimeRanking;

	public Knockouthelper helper;



	void Awake ()
	{
		car = GetComponent<CarCustomScript>();
	}

	void Start ()
	{
		// Fetched from the same GameObject in Start, so it replaces any value assigned in the
		// inspector.
		helper = GetComponent<Knockouthelper> ();
		GetPath ();
		GetlapAnalyze ();
	}

	void GetlapAnalyze ()
	{
		// GetComponentsInChildren returns the group itself plus all descendants in hierarchy
		// order. The group is skipped, and the child order becomes the checkpoint order.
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
		// Child order under pathgroup becomes the driving order of the waypoints.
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
		// The target is flattened to the car's height before conversion to local space, so dir.x
		// is the sideways offset and dir.magnitude is roughly the ground distance.
		Vector3 dir = transform.InverseTransformPoint (new Vector3(path [currentPathObj].position.x,transform.position.y,path [currentPathObj].position.z));

		// maxsteer times the sine of the bearing: a target at local (3, 0, 4) gives 30 * 3/5 = 18.
		// Straight ahead gives 0.
		float newSteer = maxsteer * (dir.x/dir.magnitude);

		// Beyond ±1, h_value moves 0.05 per frame toward newSteer + 0.6 (or - 0.6) and then hovers
		// there. Within ±1 it snaps exactly to newSteer.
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


		// Within distFromPath of the waypoint the car targets the next one; wrapping to 0 makes
		// the route loop.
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
		// flag counts rays that hit something off layer 9 this frame. In sensitivity, hits on the
		// right side subtract and hits on the left add.
		flag = 0;
		float sensitivity = 0;
		Vector3 sensorStartPos;
		RaycastHit hit;
		Vector3 frontRSensorDir = Quaternion.AngleAxis (frontSensorAngle, transform.up) * transform.forward;
		Vector3 frontLSensorDir = Quaternion.AngleAxis (-frontSensorAngle, transform.up) * transform.forward;


		//Draw inner sensor first
		sensorStartPos = transform.position;
		sensorStartPos += transform.forward * frontSensorStartPoint;

		// Longest ray, sensorLength + 4 (9 by default). It nudges by the hit normal's local x:
		// -0.03 when the normal faces left, +0.03 otherwise.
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

		// Shorter ray, sensorLength + 2. Handbrake and zero accel are set only on the first
		// blocked frame, and a miss restores accel 1.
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
		// Angled ray from a point frontSensorSideDist to the right. If it misses, a straight ray
		// of sensorLength + 3 from the same point nudges twice as hard (0.02 vs 0.01).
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
		// The start point is rebuilt because the right-side offset was added to sensorStartPos
		// above.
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



		// Speed is truncated to int, so under 1 counts as stopped. Time accrues only while the
		// short ray is blocked. After waitToReverse (2 s), reversing begins, and the block below
		// runs in this same call.
		if ((int)GetComponent<Rigidbody> ().velocity.magnitude == 0 && reversing == false) 
		{
			if (brakestatus == true) 
			{

				reverCounter += Time.deltaTime;
			}
			if (reverCounter >= waitToReverse) 
			{	
				reverCounter = 0;

				valueHB = false;

				reversing = true;
			}
		}

		if (reversing) //special reverse method for no driver
		{
			// Raising flag makes AvoidSteer run every reversing frame with the sign flipped.
			// Update sends h = 0 while reversing, so this h_value is used only after reversing
			// ends.
			flag ++;
			valueHB = false;
			v_accel = -1;

			sensitivity = sensitivity * -1;

			reverCounter += Time.deltaTime;

			// With reverFor 2.5, the handbrake is on from 2.2 s, and at 2.5 s accel returns to 1
			// and reversing ends.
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



		// Any hit replaces GetSteer's h_value outright; on the next frame GetSteer eases from that
		// value.
		if (flag != 0) 
		{
			AvoidSteer (sensitivity);		
		}	
	}

	void AvoidSteer (float senstivity)
	{
		// For example, avoidSpeed 10 with the long ray (+0.03) and the left angled ray (+0.01)
		// gives 0.4.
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

		// The car is placed on the previous waypoint with its rotation. With currentPathObj 0 and
		// 20 waypoints, it goes to path[19].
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
		// accel and h are read before Sensor runs, so Sensor's accel and steering changes reach
		// Move on the next frame, while its handbrake change applies this frame.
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


		// With stop set, reaching the last waypoint holds the handbrake and skips the sensors.
		if (currentPathObj >= path.Count-1 && stop == true) 
		{
			valueHB = true;
		} //stops at last obj
		else 
		{
			Sensor ();
		}

		// A handbrake set by Sensor or by a Brake60 trigger is dropped here below carcurrspeed
		// 100. Before the last waypoint, it therefore reaches Move only at speed 100 or more.
		if (valueHB == true && currentPathObj < path.Count - 1 && car.carcurrspeed < 100)
		{
			gameObject.GetComponent<AICarControlKnockout> ().valueHB = false;
		}

		handbrake = valueHB;
		car.Move(accel, h, handbrake);

		//Respawn code
		float zRot = transform.localEulerAngles.z;
		// localEulerAngles run from 0 to 360, and wrapping maps 300 to -60. A roll or pitch past 85
		// either way counts as flipped, as does falling below y -5.
		zRot = (zRot > 180) ? zRot - 360 : zRot;

		float xRot = transform.localEulerAngles.x;
		xRot = (xRot > 180) ? xRot - 360 : xRot;

		// (int) truncates, so 85.9 degrees passes and 86 respawns.
		if(transform.position.y < -5 || (int)Mathf.Abs(zRot) > 85 || (int)Mathf.Abs(xRot) > 85)
		{
			Respawn ();
		}

		Nexttrack ();
		// Reports lap count, total checkpoints passed and the truncated distance to the next
		// checkpoint.
		realTimeRanking.carstatus (PlayerID, lap_count, nextrackposfake,(int)(Vector3.Distance(transform.position,lapanalyze[nextrackpos].position)));

	}

	void Nexttrack ()
	{
		// Coming within 10 units of the current checkpoint advances it, but never from checkpoint
		// 0; only a lap trigger moves it from 0 to 1. After the last index it wraps to 0 and waits
		// for the next lap trigger.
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
			gameObject.GetComponent<AICarControlKnockout> ().valueHB = true;
		}

		// A lap trigger counts only while the car waits at checkpoint 0, so each lap needs the
		// whole checkpoint sequence between crossings.
		if (ranksend == false && other.GetComponent<LapScript>() && nextrackpos==0) 
		{
			nextrackpos=1;

			lap_count++;
			helper.lapCount = lap_count;

		    // The first counted crossing raises lap_count to 1 and is not reported; later
		    // crossings are recorded with KnockOutManager.
		    if(lap_count!=1)
			{
				knockoutManager.lapfinishrecord(lap_count);
			}

		}
	}

	void OnTriggerStay (Collider other)
	{
		// This is reasserted each physics step inside the zone, though Update still clears it
		// below speed 100.
		if (other.gameObject.GetComponent<Brake60> ()) 
		{
			gameObject.GetComponent<AICarControlKnockout> ().valueHB = true;
		}
	}
}
