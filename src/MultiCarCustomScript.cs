/*
 * Drives one car. Each call to Move turns accelerate, brake or reverse and handbrake input into a
 * speed, then moves and turns the transform by it and spins and steers the wheel objects. It also
 * updates engine pitch, skid effects and the speed readout. Start, for the player's car only,
 * activates the model saved as mycar and copies that model's six wheel objects into
 * wheelTransform, so AI cars must have these set beforehand. Collisions set a flag that Move reads
 * on its next call.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiCarCustomScript : MonoBehaviour {
	
	public float speed;
	public float MaxSpeed;
	public float accelrationValue;
	public float deaccelrationValue;
	public float brakeValue;
	public float handBrakeValue ;
	float steeringSensitivity;
	public float normalsteeringsensitivity ;
	public float powerBrakeSteeringSensitivity;

	/// <summary>
	/// Indices 0–3 spin with speed; 4 and 5 are both turned by the steering angle.
	/// </summary>
	public GameObject[] wheelTransform;
	public GameObject[] DodgeWheel;
	public GameObject[] MustangWheel;
	public GameObject[] CamaroWheel;
	public GameObject[] LambWheel;
	public GameObject[] BuggatiWheel;
	public GameObject[] choosedCar;
	float rotation;
	bool hbrake;
	float smoothTime=0.04f;
	float vel=0.1f;
	bool hitObstacle;
	bool hitObstacleAI;

	public GameObject hand;
	public GameObject[] carhand;

	private float m_SteerAngle;
	private AudioSource Saudio;
	public AudioSource audiocrash ;
	public AudioClip[] crash;
	public AudioSource audiobrake ;
	public GameObject[] skidObject;

	public bool AIcar;
	public Text speedText;
	public int carcurrspeed;
	int carNumber;

    void Start()
	{
		if(AIcar)
		{
		
		}
		else
		{
			carNumber = PlayerPrefs.GetInt ("mycar");
            // choosedCar, carhand and cockpitCam are indexed directly by carNumber, so each needs
            // an entry for it; only the wheel switch falls back to the Dodge set.
            GetComponent<MultiplayerUserControl>().camObj [1] = GetComponent<MultiplayerUserControl>().cockpitCam [carNumber];
            choosedCar [carNumber].SetActive (true);
			hand=carhand[carNumber];
			switch (carNumber){
			case 0:
				for(int i=0;i<6;i++)
				{
					wheelTransform[i]=DodgeWheel[i];
				}
				break;
			case 1:
				for(int i=0;i<6;i++)
				{
					wheelTransform[i]=MustangWheel[i];
				}
				break;
			case 2:
				for(int i=0;i<6;i++)
				{
					wheelTransform[i]=CamaroWheel[i];
				}
				break;
			case 3:
				for(int i=0;i<6;i++)
				{
					wheelTransform[i]=LambWheel[i];
				}
				break;
			case 4:
				for(int i=0;i<6;i++)
				{
					wheelTransform[i]=BuggatiWheel[i];
				}
				break;
			default:
				for(int i=0;i<6;i++)
				{
					wheelTransform[i]=DodgeWheel[i];
				}
				break;
			}
		}

		steeringSensitivity = normalsteeringsensitivity;
		Saudio = GetComponent<AudioSource> ();
	}


    void OnCollisionEnter(Collision other)
	{
		if(other.gameObject.layer==8)
		{
			hitObstacle=true;

			if (!AIcar)
			{
				// Random.Range with int bounds excludes 3, so crash needs clips at 0, 1 and 2.
				audiocrash.PlayOneShot (crash [Random.Range (0, 3)]);
			}
		}

		if(other.gameObject.layer==10)
		{
			hitObstacleAI=true;
			if (!AIcar)
			{
				audiocrash.PlayOneShot (crash [Random.Range (0, 3)]);
			}
		}
		if(AIcar && other.gameObject.layer==9)
		{
			hitObstacleAI=true;
			if (!AIcar)
			{
				audiocrash.PlayOneShot (crash [Random.Range (0, 3)]);
			}
		}
	}

    public void Move(float accel, float steering, bool handbrake)
	{
		
		// hbrake holds the previous call's handbrake state, so while the handbrake is held every
		// input falls to the coasting branch. Acceleration shrinks by fifths of MaxSpeed: full
		// rate below 20%, then 0.6, 0.4, 0.2 and 0.1 of it, and none at MaxSpeed. With MaxSpeed
		// 100 and accelrationValue 1, speed 50 gains 0.4 per call.
		if(accel>0 && !hbrake)
		{
			if (speed < MaxSpeed*0.2f)
			{
				speed = speed + accelrationValue;
			} 
			else if (speed < MaxSpeed*0.4f)
			{
				speed = speed + accelrationValue*0.6f;
			}
			else if (speed < MaxSpeed*0.6f)
			{
				speed = speed + accelrationValue*0.4f;
			}
			else if (speed < MaxSpeed*0.8f)
			{
				speed = speed + accelrationValue*0.2f;
			}
			else if (speed < MaxSpeed)
			{
				speed = speed + accelrationValue*0.1f;
			}
		}
		else if (accel<0 && !hbrake)
		{
			// Braking from forward speed can pass below 0. Reverse then grows only while speed is
			// at least -5, so it tops out just past -5.
			if(speed>=0)
			{
				speed=speed-brakeValue;
			}
			else if (speed >= -5 && speed <0)
			{
				speed = speed - accelrationValue;
			}
		}
		
		else
		{
			// Speed within 0.3 of zero snaps to 0, so coasting comes to a stop rather than
			// creeping.
			if(speed>0)
			{
				speed=speed-deaccelrationValue;
				if(speed<0.3f)
				{
					speed=0;
				}
			}


			else if (speed < 0)
			{
				speed = speed + deaccelrationValue;
				if(speed>-0.3f)
				{
					speed=0;
				}
			}
		}

		if (hitObstacle) 
		{
			// A hit on layer 8 keeps 65% of the speed; for example, 40 becomes 26.
			speed = speed - (speed * 0.35f);
			hitObstacle=false;
		}

		//carcontrol
		float tempSpeed = speed;
		Transform directionalWheel = wheelTransform[4].transform;
		Quaternion handleDirection;
		// The steered wheels turn half as far as the hand, clamped to ±30 degrees.
		handleDirection=Quaternion.Euler (0, Mathf.Clamp(steering * steeringSensitivity/2f, -30f, 30f),  0); //30 is max steerangle
		wheelTransform[5].transform.localRotation=handleDirection;
		directionalWheel.localRotation = handleDirection; //transform handle as player input

        hand.transform.localRotation= Quaternion.Euler(new Vector3(0, 0, -Mathf.Clamp(steering * steeringSensitivity, -45, 45)));

        //turning circle
        if (tempSpeed!=0)
        {
            rotation = steering * steeringSensitivity;
            if(tempSpeed<0)
            {
                // Reversing mirrors the turn direction.
                rotation = -rotation;
            }
        }	
		//horiz rotation for wheel
		for (int i=0;i<4;i++)
		{
			// Wheel spin is 3 degrees per unit of speed per call and is not scaled by frame time.
			// Movement below is scaled, so speed is in units per second.
			wheelTransform[i].transform.Rotate(3*tempSpeed, 0, 0); //3 is for wheel rotation
		}

		tempSpeed=tempSpeed*Time.deltaTime;
		rotation = rotation * Time.deltaTime;
		
		transform.Translate(0, 0, tempSpeed);
		transform.Rotate(0, rotation, 0);


        if (handbrake)
		{
			steeringSensitivity=powerBrakeSteeringSensitivity;
			hbrake=true;
			if(speed>0)
			{
				SkidAudio();
				speed=speed-handBrakeValue;
			}
			// While the handbrake is held, any speed below 0.9, reverse included, is zeroed at
			// once.
			if(speed<0.9f)
			{
				audiobrake.enabled = false;
				SkidDown();
				speed=0;
			}
		} 
		else 
		{
            audiobrake.enabled = false;
            SkidDown ();
			steeringSensitivity=normalsteeringsensitivity;
			hbrake=false;
		}

		// This smoothed tilt value only feeds m_SteerAngle for the skid check; the movement above
		// already used the steering argument.
		steering = Mathf.SmoothDamp (steering, Input.acceleration.x, ref vel, smoothTime);
		steering = Mathf.Clamp (steering, -1, 1);
		
		m_SteerAngle = steering*45;
		
		// Above 40 of a possible 45 degrees means a tilt beyond about 0.89 of full.
		if(Mathf.Abs(m_SteerAngle)>40 && speed>10)
		{
			SkidAudio();
		}
		
		// Pitch rises within each 20 units of speed and falls back at the next. With MaxSpeed 100,
		// speed 25 gives 5/100 + 1 = 1.05.
		Saudio.pitch = Mathf.Clamp ((Mathf.Abs(speed)%20)/MaxSpeed + 1, 1, 2);
		// Displayed speed is |speed| × 10 / 3, truncated, so speed 30 shows 100.
		carcurrspeed = (int)Mathf.Abs (speed*10/3);
		if (!AIcar) 
		{
			speedText.text = "" + carcurrspeed;
		}
    }

    void SkidAudio()
	{
		if (!AIcar) 
		{
			audiobrake.enabled = true;
			SkidUp();
		}
	}

	/// <summary>
	/// skidObject needs two entries.
	/// </summary>
	void SkidUp()
	{
		skidObject [0].SetActive (true);
		skidObject [1].SetActive (true);
	}

	void SkidDown()
	{
		if (!AIcar)
		{
			skidObject [0].SetActive (false);
			skidObject [1].SetActive (false);
		}
	}
}
