/*
 * Drives a car on its own: each frame it steers toward the next child of a waypoint group, casts
 * rays around the car to steer away from or brake for obstacles, and passes throttle, steering and
 * handbrake to CarCustomScript.Move. Update runs GetSteer first, then Sensor, which can overwrite
 * the steering and throttle held in the shared fields. If the car stalls while braking it backs up
 * for a set time, and if it falls or tips over it is put back at the previous waypoint. A second
 * group of checkpoints, together with lap trigger colliders, tracks laps and progress, which are
 * reported to RealTimeRanking every frame and to RacemanagerMain once the lap limit is reached.
 */
using System.Collections.Generic;
using UnityEngine;

public class AIcontrol : MonoBehaviour
{
private CarCustomScript car;
public float sensorLength = 5f;
public float frontSensorStartPoint = 2.5f;
public float frontSensorSideDist = 5f;
public float frontSensorAngle = 30f;
public float sidewaysSensorLength = 5f;
private bool valueHB;
private float h_value;
private float v_brake;
private float v_accel;
private int control;
private float h_value_fake;
private float v_accel_fake;


public float maxsteer = 30f;
public float distFromPath = 5f;
/// <summary>
/// Counts the sensors that hit during the current Sensor call; any nonzero count lets AvoidSteer
/// replace the path steering.
/// </summary>
private int flag;
private bool reversing;
/// <summary>
/// Shared by two timers: the wait before reversing and the length of the reverse. It is reset to 0
/// between the two phases.
/// </summary>
private float reverCounter;
float waitToReverse = 2f;
public int currentPathObj;
private List<Transform> path;
public Transform pathgroup;
private List<Transform> lapanalyze;
public Transform lapanalyzegroup;
private float respwanCounter;
float waitToRespawn = 7f;
float reverFor = 2.5f;
private bool brakestatus;

private float h;
private float accel;
private float footbrake;
private bool handbrake;
public float avoidSpeed = 10f;
public bool stop;

public RacemanagerMain raceManager;
private int lap_count;
public int PlayerID;
public bool ranksend;
/// <summary>
/// Index into lapanalyze; 0 means progress waits for a lap trigger before checkpoints count again.
/// </summary>
public int nextrackpos;
/// <summary>
/// Rises with every checkpoint passed and never wraps, so it keeps growing across laps.
/// </summary>
private int nextrackposfake;

public RealTimeRanking realTimeRanking;

private void Awake()
{
car = GetComponent<CarCustomScript>();

}

void Start()
{
GetPath();
GetlapAnalyze();
}

void GetlapAnalyze()
{
Transform[] analyze = lapanalyzegroup.GetComponentsInChildren<Transform>();

lapanalyze = new List<Transform>();
foreach (Transform singleAnalyze in analyze)
{
// GetComponentsInChildren also returns the group's own transform, so it is skipped here and in
// GetPath.
if (singleAnalyze != lapanalyzegroup)
{
lapanalyze.Add(singleAnalyze);
}
}
}

void GetPath()
{
// define the path
Transform[] pathTransforms = pathgroup.GetComponentsInChildren<Transform>();

// Add path to a list
path = new List<Transform>();
foreach (Transform waypoint in pathTransforms)
{
if (waypoint != pathgroup)
{
path.Add(waypoint);
}
}
}

// Calculate how much the AI has to steer for the current path object
void GetSteer()
{
// Get a local vector for the target
Vector3 relativeVector = transform.InverseTransformPoint(new Vector3(path[currentPathObj].position.x, transform.position.y, path[currentPathObj].position.z));
// Calculate how much to steer by
float steerValue = maxsteer * (relativeVector.x / relativeVector.magnitude);

// Apply a smooth rotation
if (steerValue > 1f)
{
// h_value moves 0.05 per frame toward steerValue + 0.6 and then flips direction, so it hovers
// around that offset. Starting from 0 with steerValue 18, it needs about 372 frames to get there.
if (h_value < steerValue+0.6f) {
h_value += 0.05f;
}
else {
h_value -= 0.05f;
}
}
else if (steerValue < -1f)
{
if (h_value > steerValue - 0.6f)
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
// Inside ±1 the value is applied at once, with no easing.
h_value = steerValue;
}
// If close to the next point pursue to the next one
if (relativeVector.magnitude <= distFromPath)
{
currentPathObj++;
// The index wraps to 0 once it passes the last path child, which is also the respawn point when
// the index is 0.
if (currentPathObj >= path.Count)
{
currentPathObj = 0;
}
}
}

void Sensor()
{
flag = 0;
var sensorStartPos = transform.position;
float avoidSensitivity = 0f;

// Ray-Cast
Vector3 right = Quaternion.AngleAxis(frontSensorAngle, transform.up) * transform.forward;
Vector3 left = Quaternion.AngleAxis(-frontSensorAngle, transform.up) * transform.forward;

RaycastHit hit;
sensorStartPos = transform.position;
sensorStartPos += transform.forward * frontSensorStartPoint;
// Target car distance
if (Physics.Raycast(sensorStartPos, transform.forward, out hit, sensorLength + 4))
{
    if (hit.transform.gameObject.layer != 9)
    {

        flag++;
        // The sign of the hit normal's x, seen from the car, picks which way to steer away.
        if (transform.InverseTransformDirection(hit.normal).x <0)
        {
            avoidSensitivity -= 0.03f;
        }
        else {
            avoidSensitivity += 0.03f;
        }
    Debug.DrawLine(sensorStartPos, hit.point, Color.blue);
    }
}

// Brake if too close
if (Physics.Raycast(sensorStartPos, transform.forward, out hit, sensorLength +2) && hit.transform.gameObject.layer != 9)
{

if (hit.transform.gameObject.layer != 9) {
if(brakestatus == false){
brakestatus = true;
valueHB = true;
v_accel = 0f;
}


Debug.DrawLine(sensorStartPos, hit.point, Color.red);
}
}
else{
brakestatus = false;
v_accel = 1f;
}

// Side rays start from the car's centre and push the steering 0.005 away from the hit.
if (Physics.Raycast(transform.position, transform.right, out hit, sidewaysSensorLength))
{
if (hit.transform.gameObject.layer != 9)
{

    flag++;
    avoidSensitivity -= 0.005f;
Debug.DrawLine(transform.position, hit.point, Color.white);
}
}
if (Physics.Raycast(transform.position, -transform.right, out hit, sidewaysSensorLength))
{
if (hit.transform.gameObject.layer != 9)
{


    flag++;
    avoidSensitivity += 0.005f;

Debug.DrawLine(transform.position, hit.point, Color.white);
}
}
// Right sensor
sensorStartPos += transform.right * frontSensorSideDist;
if (Physics.Raycast(sensorStartPos, right, out hit, sensorLength+1))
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
else if (Physics.Raycast(sensorStartPos, transform.forward, out hit, sensorLength + 3))
{
    if (hit.transform.gameObject.layer != 9)
    {
        avoidSensitivity -= 0.02f;

        flag++;
    Debug.DrawLine(sensorStartPos, hit.point, Color.white);
    }
}

// Left sensor
sensorStartPos = transform.position;
sensorStartPos += transform.forward * frontSensorStartPoint;
sensorStartPos -= transform.right * frontSensorSideDist;
if (Physics.Raycast(sensorStartPos, left, out hit, sensorLength+1))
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
else if (Physics.Raycast(sensorStartPos, transform.forward, out hit, sensorLength + 3))
{
    if (hit.transform.gameObject.layer != 9)
    {


        flag++;
        avoidSensitivity += 0.02f;
    Debug.DrawLine(sensorStartPos, hit.point, Color.white);
    }
}
// Reverse
if ((int)GetComponent<Rigidbody>().velocity.magnitude == 0 && !reversing && brakestatus)
{
    reverCounter += Time.deltaTime;
if (reverCounter >= waitToReverse)
{
    
reverCounter = 0f;
v_accel = -1f;
valueHB = false;
reversing = true;
}
}
    // Reverse
    if (reversing)
{
        flag++;
        valueHB = false;
    v_accel = -1f;
    // Flips the avoidance steering stored in h_value. Update sends h = 0 to Move for as long as
    // reversing lasts.
    avoidSensitivity *= -1f;

    // Forward
    reverCounter += Time.deltaTime;
// With reverFor at 2.5, the handbrake comes on from 2.2 s, and at 2.5 s the throttle returns to
// forward.
if (reverCounter >= reverFor - 0.3f)
{
valueHB = true;

}
if (reverCounter >= reverFor)
{
v_accel = 1f;
valueHB = false;


h_value = h_value * 1f;
reverCounter = 0f;
reversing = false;
}
}

    {
        if (flag != 0)
    {
        AvoidSteer(avoidSensitivity);
    }
    }
}

/// <summary>
/// Replaces the path steering rather than adding to it. For example, a front hit with negative
/// normal x plus a right side hit gives 10 * (-0.03 - 0.005) = -0.35.
/// </summary>
void AvoidSteer(float senstivity)
{
   
h_value = avoidSpeed * senstivity;
   
   
}


/// <summary>
/// Needs a non-empty path. Index 0 goes back to the last waypoint, because the index wraps from
/// there.
/// </summary>
void Respawn()
{
car.speed = 0f;
v_accel = 1f;
valueHB = false;
h_value = h_value * 1f;

reverCounter = 0f;
reversing = false;
respwanCounter = 0f;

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
GetSteer();

accel = v_accel;
if (reversing)
{
h = 0;
}
else
{
h = h_value * 1f;
}

// On the final waypoint with stop set, the sensors are skipped and the handbrake is held.
if (currentPathObj >= path.Count - 1 && stop)
{
valueHB = true;
}
else
{
Sensor();
}

// Before the final waypoint, a handbrake request is dropped while carcurrspeed is under 100.
// Brake60 triggers and the braking ray therefore only hold it at or above that speed.
if (valueHB && currentPathObj < path.Count - 1 && car.carcurrspeed <100)
{
GetComponent<AIcontrol>().valueHB = false;
}




// Move the vehicle
handbrake = valueHB;
car.Move(accel, h, handbrake);

// Respawn if flipped
float xRot = transform.localEulerAngles.x;
xRot = (xRot > 180) ? xRot - 360 : xRot;
float zRot = transform.localEulerAngles.z;
zRot = (zRot > 180) ? zRot - 360 : zRot;
if (transform.position.y < -5f || (int)Mathf.Abs(xRot) > 85 || (int)Mathf.Abs(zRot) > 85)
{
Respawn();
}

Nexttrack();

// The distance to the current checkpoint is truncated to int.
realTimeRanking.carstatus(PlayerID, lap_count, nextrackposfake, (int)Vector3.Distance(transform.position, lapanalyze[nextrackpos].position));
}

void Nexttrack()
{
// Index 0 never advances here; it waits for OnTriggerEnter. After the last checkpoint the index
// wraps to 0.
if (Vector3.Distance(transform.position, lapanalyze[nextrackpos].position) < 10f && nextrackpos != 0)
{
nextrackpos++;
nextrackposfake++;
if (nextrackpos > lapanalyze.Count - 1)
{
nextrackpos = 0;

}
}
}

void OnTriggerEnter(Collider other)
{

if (other.gameObject.GetComponent<Brake60>())
{
GetComponent<AIcontrol>().valueHB = true;
}

// Once the ranking has been sent, laps are no longer counted.
if (!ranksend)
{
// A lap counts only after the checkpoints have wrapped to 0, so a second pass through the trigger
// is ignored. Setting the index to 1 restarts checkpoint tracking.
if (other.GetComponent<LapScript>() && nextrackpos== 0)
{
nextrackpos = 1;
lap_count++;
if (lap_count >=raceManager.max_lap)
{
raceManager.Ranking(PlayerID);
ranksend = true;
}
}
}
}

/// <summary>
/// Requests the handbrake on every frame inside a Brake60 trigger, since Update can clear it.
/// </summary>
void OnTriggerStay(Collider other)
{
     if (other.gameObject.GetComponent<Brake60>())
  {
      GetComponent<AIcontrol>().valueHB = true;
  }
}
}
