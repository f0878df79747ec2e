/*
 * Shows a car whose position, rotation, steering and wheel speed arrive in the public recieve
 * fields instead of from input. LateUpdate moves the Rigidbody and eases the rotation and steered
 * wheels toward those values. Update follows the car along the ordered checkpoints under
 * lapanalyzegroup and reports its lap, checkpoints passed and distance to the next one to
 * RealTimeRanking. Passing a LapScript trigger once every checkpoint is done counts a lap, and
 * reaching manager.max_lap sends the ranking once.
 */
using UnityEngine;
using System.Collections.Generic;

public class MultiplayerCar : MonoBehaviour 
{
	public int lap_count;
	public int PlayerID;
	public bool ranksend;
	int nextrackpos;
	/// <summary>
	/// Counts checkpoints passed without wrapping, so it keeps growing across laps for the ranking.
	/// </summary>
	int nextrackposfake;
	List<Transform> lapanalyze;
	public Transform lapanalyzegroup;
	public RealTimeRanking realTimeRanking;
	int distfromanalyzer;
	public MultiplayerRacemanger manager;
	Vector3 newpos;
	Vector3 newsteer;
	Vector3 newrot;
	Vector3 oldpos;
	Vector3 oldrot;
	Vector3 oldsteer;
	public GameObject[] carstype;
	public Vector3 recievepos;
	public Vector3 recieverot;
	public Vector3 recievesteer;
	public float recievespeed;

    public GameObject[] WheelTransform;
    public GameObject[] DodgeWheel;
    public GameObject[] MustangWheel;
    public GameObject[] CamaroWheel;
    public GameObject[] LambWheel;
    public GameObject[] BuggatiWheel;

	public Texture[] texMain;
	public Transform nextPosFake;

	// Use this for initialization
	void Start () 
	{
		GetlapAnalyze ();
	
		// The car faces 269 degrees on y until a received rotation replaces this.
		recieverot = new Vector3 (0, 269, 0);
        transform.rotation = Quaternion.Euler(recieverot);
	}

	/// <summary>
	/// carType is the car model and color the colour; each model uses six textures, so model 2
	/// colour 1 reads texMain[13].
	/// </summary>
	public void carseletion(int carType, int color)
	{
		carstype [carType].SetActive (true);
		switch(carType)
        {
		case 0:
			// sharedMaterial changes the material asset itself, so every renderer using it takes
			// the new texture.
			carstype [carType].transform.FindChild ("body").GetComponent<Renderer> ().sharedMaterial.mainTexture = texMain [color];
			for(int i=0;i<6;i++)
			{
				WheelTransform[i]=DodgeWheel[i];
			}
			break;
		case 1:
			carstype [carType].transform.FindChild ("body").GetComponent<Renderer> ().sharedMaterial.mainTexture = texMain [6 + color];
			for(int i=0;i<6;i++)
			{
				WheelTransform[i]=MustangWheel[i];
			}
			break;
		case 2:
			carstype [carType].transform.FindChild ("body").GetComponent<Renderer> ().sharedMaterial.mainTexture = texMain [12 + color];
			for(int i=0;i<6;i++)
			{
				WheelTransform[i]=CamaroWheel[i];
			}
			break;
		case 3:
			carstype [carType].transform.FindChild ("body").GetComponent<Renderer> ().sharedMaterial.mainTexture = texMain [18 + color];
			for(int i=0;i<6;i++)
			{
				WheelTransform[i]=LambWheel[i];
			}
			break;
		case 4:
			carstype [carType].transform.FindChild ("body").GetComponent<Renderer> ().sharedMaterial.mainTexture = texMain [24 + color];
			for(int i=0;i<6;i++)
			{
				WheelTransform[i]=BuggatiWheel[i];
			}
			break;
		default:
			carstype [carType].transform.FindChild ("body").GetComponent<Renderer> ().sharedMaterial.mainTexture = texMain [ color];
			for(int i=0;i<6;i++)
			{
				WheelTransform[i]=DodgeWheel[i];
			}
			break;
		}
			
	}
			
	void GetlapAnalyze()
	{
		// GetComponentsInChildren includes the group's own transform, hence the skip. The rest,
		// grandchildren too, keep hierarchy order as the checkpoint order.
		Transform[] tr =lapanalyzegroup.GetComponentsInChildren<Transform> ();
		lapanalyze = new List<Transform> ();
		foreach (Transform r in tr) 
		{
			if(r!=lapanalyzegroup)
			lapanalyze.Add (r);
		}
	}

	// Update is called once per frame
	void Update () 
	{
		Nexttrack ();
		// Distance is truncated to whole units.
		distfromanalyzer = (int)Vector3.Distance (transform.position, lapanalyze [nextrackpos].position);
		realTimeRanking.carstatus (PlayerID, lap_count,nextrackposfake, distfromanalyzer);
	
	}

	void LateUpdate()
	{
		oldpos = newpos;
		newpos = recievepos;
		// The Rigidbody moves only when a new position has arrived. If none has and the received
		// speed is above 1, the position is replaced by nextPosFake, so the next frame moves the
		// car there.
		if (oldpos != newpos) 
		{
			gameObject.GetComponent<Rigidbody> ().MovePosition (newpos);
		} 
		else if(recievespeed>1)
		{
			recievepos = nextPosFake.position;
		}
		oldrot = newrot;
		newrot = recieverot;
		if (transform.rotation != Quaternion.Euler (newrot))
		{
			// Each frame turns 0.3 of the way that is left toward the received angles instead of
			// snapping, the short way round.
			transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.Euler (newrot), .3f);
		}

		oldsteer = newsteer;
		newsteer = recievesteer;
		// Steering eases with the same 0.3 factor as the body, and wheel 5 copies wheel 4.
		if (WheelTransform [4].transform.localRotation != Quaternion.Euler (newsteer))
		{
			Transform directionalWheel = WheelTransform [4].transform;
			Quaternion handleDirection=Quaternion.Slerp (directionalWheel.localRotation, Quaternion.Euler (newsteer), .3f);
			WheelTransform[5].transform.localRotation=handleDirection;
			directionalWheel.localRotation = handleDirection;

		}
		for (int i=0;i<4;i++)
		{
			
			// Wheels spin recievespeed degrees each frame.
			WheelTransform[i].transform.Rotate(recievespeed, 0, 0);
		}
	}


	void Nexttrack()
	{
		// A checkpoint counts once the car is within 10 units of it. At index 0 nothing advances
		// until the lap trigger sets it to 1, so after the last checkpoint the car must cross the
		// finish. With 12 checkpoints, passing index 11 wraps to 0.
		if (Vector3.Distance (transform.position, lapanalyze [nextrackpos].position) < 10 && nextrackpos != 0) 
		{
			nextrackpos++;
			nextrackposfake++;
			if(nextrackpos>lapanalyze.Count-1)
			{
				nextrackpos=0;
			}
		}
	}

	void OnTriggerEnter(Collider other)
	{
		// ranksend stops lap counting once the ranking has been sent.
		if (!ranksend && other.GetComponent<LapScript>() && nextrackpos==0) 
		{
			nextrackpos = 1;
			lap_count++;
			if(lap_count>=manager.max_lap)
			{
				manager.Ranking(PlayerID);
				ranksend=true;
			}
		}
	}
}
