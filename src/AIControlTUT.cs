using System.Collections.Generic;
using UnityEngine;
 
/// <summary>
/// Each frame steers toward the current waypoint and lets ray sensors override that steering. It
/// reverses after sitting still with an obstacle ahead, and respawns at the previous waypoint after
/// a fall or roll.
/// </summary>
public class AIControlTUT : MonoBehaviour
{
    private CarCustomScript car; // the car controller we want to use

    private bool valueHB = false;

    private float waitToReverse = 2f;//time to wait before reverse
    private float waitToRespawn = 7f;//max time the car can be stuck
    private float reverFor = 2.5f;//duration of reverse

    public float sensorLength = 5f;
    public float frontSensorStartPoint = 2.5f;
    public float frontSensorSideDist = 5f;
    public float frontSensorAngle = 30;
    public float sidewaysSensorLength = 5f;

    public float maxsteer = 30;//the value to limit steering 
    public float distFromPath = 5f;//when to move to next point 
    public float avoidSpeed = 10;

    private float h_value; // the value of H axis
    private float v_brake; // the value of the brake accelerometer
    private float v_accel;//  the value of V axis
    
    private int control;
    private float h_value_fake; // the fake value of H axis just to manipulate it;
    private float v_accel_fake; // the fake value of V axis just to manipulate it;

    private int flag = 0;
    private bool reversing = false;/// indicate whether its reversing or not
    private float reverCounter = 0f;//counter of reversing 
    private float respwanCounter = 0f;//countr to respawn the car 

    public int currentPathObj;// the current target position of the AI car 
    private List<Transform> path;// a list of positions in the circuit
    public Transform pathgroup;// the group game object that holds all waypoints

    private bool brakestatus = false;// status variable to identify once if there is obstacle in front of the car 

    private float h;
    private float accel;
    private float footbrake;

    private bool handbrake; // handbrake state 

    public bool stop = false;

    private void Awake()
    {
        car = GetComponent<CarCustomScript>();
    }

    void Start()
    {
        GetPath();
    } 

    void GetPath()// get all waypoints from pathgroup
    {    
        // Returns pathgroup's own Transform plus all descendants in hierarchy order. That order is
        // the lap order, and the filter below drops pathgroup itself.
        Transform[] pathTransforms = pathgroup.GetComponentsInChildren<Transform>();
        path = new List<Transform>();
        foreach (Transform obj in pathTransforms)
        {
            if (obj != pathgroup)
            {
                path.Add(obj);
            }
        } 
    }

    void GetSteer()
    {       
        // The target takes the car's own height, so only the horizontal offset affects steering.
        Vector3 relative = transform.InverseTransformPoint(new Vector3(path[currentPathObj].position.x, transform.position.y, path[currentPathObj].position.z));
        // relative.x / magnitude lies in -1..1, which bounds the angle to ±maxsteer; a target at
        // local (3, 0, 4) gives 30 * 3/5 = 18.
        float _steerangle = maxsteer * (relative.x / relative.magnitude);

        // Smooth the raw steering input
        if (_steerangle > 1)
        {
            // Angles beyond ±1 are approached 0.05 per frame and may run up to 0.6 past the
            // target; within ±1 the value is taken directly.
            if(h_value < _steerangle + 0.6f)
                h_value += 0.05f;
            else
                h_value -= 0.05f;
        }
        else if (_steerangle < -1)
        {
            if (h_value > _steerangle - 0.6f)
                h_value -= 0.05f;
            else
                h_value += 0.05f;
        } 
        else
        {
            h_value = _steerangle;
        }

        if (relative.magnitude <= distFromPath)// when it crosses targeted object increment for new object
        {
            currentPathObj++;
            // Wraps to 0 once the last waypoint has been passed.
            if (currentPathObj >= path.Count) currentPathObj = 0;
        }
    } 

    void Sensor()// measures the distance between walls from fornt , fronstside (left and right) and sidway sensors
    {
        // Counts sensors hitting anything outside layer 9; only a nonzero count lets AvoidSteer
        // replace the waypoint steering.
        flag = 0;       
        float avoidSensitivity = 0.0f;//Used as a multiplier for our avoid speed.
        Vector3 sensorStartPos;
        RaycastHit hit;
 
        //Front right sensor direction
        Vector3 frontRSensorDir = Quaternion.AngleAxis(frontSensorAngle, transform.up) * transform.forward;
        //Front left sensor direction
        Vector3 frontLSensorDir = Quaternion.AngleAxis(-frontSensorAngle, transform.up) * transform.forward;
 
        sensorStartPos = transform.position;
        sensorStartPos += transform.forward * frontSensorStartPoint;
        //Front_Center_Sensor_Begin       
        if (Physics.Raycast(sensorStartPos, transform.forward, out hit, sensorLength + 4))
        {
            if (hit.transform.gameObject.layer != 9)
            {
            flag++;
                // The side is chosen from the normal as seen from the car.
                if (transform.InverseTransformDirection(hit.normal).x < 0)
                {
                    avoidSensitivity -= 0.03f;
                }
                else
                {
                    avoidSensitivity += 0.03f;
                }              
            Debug.DrawLine(sensorStartPos, hit.point, Color.blue);
            }
        }
        //Front_Center_Sensor_Middle
        if (Physics.Raycast(sensorStartPos, transform.forward, out hit, (sensorLength + 2)) && hit.transform.gameObject.layer != 9)
        {
            if (hit.transform.gameObject.layer != 9)
            {
                // Latched so the brake is applied once per obstacle; a miss on this ray, or a hit on
                // layer 9, clears the latch and restores full throttle.
                if(!brakestatus)
                {
                brakestatus = true;
                valueHB = true;
                v_accel = 0;
                }
                Debug.DrawLine(sensorStartPos, hit.point, Color.red);
            }
        }
        else
        {
            brakestatus = false;
            v_accel = 1f;
        }
        //Right_Side_Sensor
        if (Physics.Raycast(transform.position, transform.right, out hit, sidewaysSensorLength))
        {
            if (hit.transform.gameObject.layer != 9)
            {
                flag++;
                // Negative sensitivity steers left, matching GetSteer where a target to the right
                // gives positive h_value. Weights are centre 0.03, forward fallback 0.02, angled
                // 0.01, side 0.005.
                avoidSensitivity -= 0.005f;
                Debug.DrawLine(transform.position, hit.point, Color.white);
            }
        }
        //Left_Side_Sensor
        if (Physics.Raycast(transform.position, -transform.right, out hit, sidewaysSensorLength))
        {
            if (hit.transform.gameObject.layer != 9)
            {
                flag++;
                avoidSensitivity += 0.005f;
                Debug.DrawLine(transform.position, hit.point, Color.white);
            }
        }
        //Front_Right_Sensor
        sensorStartPos += transform.right * frontSensorSideDist;
        // The straight fallback ray runs only when this angled ray hits nothing at all; a hit on
        // layer 9 still skips it.
        if (Physics.Raycast(sensorStartPos, frontRSensorDir, out hit, sensorLength + 1))
        {
            if (hit.transform.gameObject.layer != 9)
            {
                flag++;
                avoidSensitivity -= 0.01f;
                Debug.DrawLine(sensorStartPos, hit.point, Color.white);
            }
        }
        else if (Physics.Raycast(sensorStartPos, transform.forward, out hit, sensorLength + 3))
        {
            if (hit.transform.gameObject.layer != 9)
            {
                flag++;
                avoidSensitivity -= 0.02f;
                Debug.DrawLine(sensorStartPos, hit.point, Color.white);
            }
        }
        //Front_Left_Sensor
        sensorStartPos = transform.position;
        // Rebuilt from the car position because the start point was shifted right for the
        // front-right sensor.
        sensorStartPos += transform.forward * frontSensorStartPoint;
        sensorStartPos -= transform.right * frontSensorSideDist;
        if (Physics.Raycast(sensorStartPos, frontLSensorDir, out hit, sensorLength + 1))
        {
            if (hit.transform.gameObject.layer != 9)
            {
                flag++;
                avoidSensitivity += 0.01f;
                Debug.DrawLine(sensorStartPos, hit.point, Color.white);
            }
        }
        else if (Physics.Raycast(sensorStartPos, transform.forward, out hit, sensorLength + 3))
        {
            if (hit.transform.gameObject.layer != 9)
            {
                flag++;
                avoidSensitivity += 0.02f;
                Debug.DrawLine(sensorStartPos, hit.point, Color.white);
            }
        }
        //to avoid stucking:
        if ((int)GetComponent<Rigidbody>().velocity.magnitude <= 0 && !reversing && brakestatus==true)//if the car is stucked for a sec 
        {
            // Speed is truncated to int, so anything under 1 counts as stopped; the timer runs
            // only while braking for an obstacle and not already reversing.
            reverCounter += Time.deltaTime;
            if (reverCounter >= waitToReverse)
            {
                // Reset so the reverse duration below is timed from zero.
                reverCounter = 0;
                v_accel = -1f;
                valueHB = false;
                reversing = true;
            }
        }
        if (reversing)//reverse the car to avoid hitting the wall
        {
            // Makes AvoidSteer run on every reversing frame, even with no sensor hits.
            flag++;
            valueHB = false;
            v_accel = -1f;
            avoidSensitivity *= -1f;//to reverse the car to the correct direction, as normaly the h value is reversed when  reversing the car
            reverCounter += Time.deltaTime;
            // Handbrake for the final 0.3 s (from 2.2 s with reverFor 2.5) to stop the backward
            // roll before driving forward.
            if (reverCounter >= (reverFor - 0.3f))
            {
                valueHB = true;
            }
            if (reverCounter >= reverFor)
            {
                v_accel = 1f;
                valueHB = false;
                h_value *= 1f;
                reverCounter = 0f;
                reversing = false;
            }
        }
        if(flag != 0) AvoidSteer(avoidSensitivity);
    }
    void AvoidSteer(float senstivity)//put the car in the right direction according to front and sides sensors 
    {
        // Replaces the waypoint steering rather than adding to it; with avoidSpeed 10, an angled
        // right hit plus a right side hit give 10 * -0.015 = -0.15.
        h_value = avoidSpeed * senstivity;
    }
    void Respawn()//respawn the car in the last point of the path
    {
        car.speed = 0;
        v_accel = 1f;
        valueHB = false;
        h_value *= 1f;
        reverCounter = 0f;
        reversing = false;
        respwanCounter = 0f;
        // Waypoint 0 has no predecessor, so the last entry in path is used.
        if (currentPathObj != 0)
        {
            transform.position = path[currentPathObj - 1].position;
            transform.rotation = path[currentPathObj - 1].rotation;
        }
        else
        {
            transform.position = path[path.Count - 1].position;
            transform.rotation = path[path.Count - 1].rotation;
        }
    }

    void Update()
    {
        GetSteer(); // method to get the H axis value

        // accel and h are read before Sensor runs, so sensor throttle and steering take effect one
        // frame later.
        accel = v_accel;
 
        if (reversing)
        {
            // Steering is held straight while reversing.
            h = 0;           
        }
        else
        {
            h = h_value * 1f;
        }

        if (currentPathObj >= path.Count - 1 && stop == true)
        {
            valueHB = true;
        }
        else
        {
            Sensor(); // method to get the sensor data from the AI car
        }

        // While currentPathObj is below Count - 1, any handbrake request is dropped when
        // carcurrspeed is under 100, so brake zones and obstacle braking hold the handbrake only
        // at or above it.
        if (valueHB==true && currentPathObj < path.Count-1     &&   car.carcurrspeed < 100)
        {
            gameObject.GetComponent<AIControlTUT>().valueHB = false;
        }

        handbrake = valueHB;
 
        car.Move(accel, h, handbrake); // passing values to the car controller 

        float _currentzRot = transform.localEulerAngles.z;
        // localEulerAngles is 0..360; mapping to -180..180 turns 350 into -10 so Abs gives the
        // tilt.
        if (_currentzRot > 180) _currentzRot -= 360;

        float _currentxRot = transform.localEulerAngles.x;
        if (_currentxRot > 180) _currentxRot -= 360;

        // The int cast truncates, so tilts just under 86 degrees still pass.
        if (transform.position.y < -5 || (int)Mathf.Abs(_currentzRot) > 85 || (int)Mathf.Abs(_currentxRot) > 85)//if the car position reset the game
        {
            Respawn(); // method to restart the car in case of going out of the circuit
        }       
    }
    private void OnTriggerEnter(Collider other)
    { 
        
        if (other.gameObject.GetComponent<Brake60>())// get the handbrake value when the car goes to break60 zone 
        {
            gameObject.GetComponent<AIControlTUT>().valueHB = true;
        }
    }
    void OnTriggerStay(Collider other)
    {
        // Reapplied every physics step inside the zone, since Update clears the request below
        // speed 100.
        if (other.gameObject.GetComponent<Brake60>())// get the handbrake value when the car goes to break60 zone 
        {
            gameObject.GetComponent<AIControlTUT>().valueHB = true;
        }
    }
}
