/*
 * Drives a car as a computer opponent by steering toward the next waypoint of a child-transform
 * path and passing throttle, steer and handbrake to the car's Move each frame. Raycast sensors can
 * override the steer, cut the throttle and start a timed reverse when the car is stuck. Progress
 * is tracked on a second list of checkpoint transforms and sent every frame to the ranking object,
 * while laps are counted in trigger callbacks. Start must build both lists before Update indexes
 * them. A fall or rollover puts the car back at the previous waypoint.
 */
using UnityEngine;
using System.Collections.Generic;
public class QuickAIControl : MonoBehaviour
{
    QuickCarCustomSCript car; // the car controller we want to use
    /// <summary>
    /// Handbrake request that the sensors, the braking triggers and the reverse routine set, and
    /// that Update copies into handbrake.
    /// </summary>
    private bool valueHB;
    private float h_value;
    private float v_brake;
    private float v_accel;
    private int control = 0;
    
    private float h_value_fake;
    private float v_accel_fake;
    /// <summary>
    /// Counts the sensor hits in the current Sensor call; avoidance steering is applied only when
    /// it is nonzero.
    /// </summary>
    int flag = 0;
    bool reversing = false;


    /// <summary>
    /// One timer serves two phases: first it counts seconds spent stopped before reversing, then
    /// seconds spent reversing, and it is reset between them.
    /// </summary>
    private float reverCounter = 0;
    private float waitToReverse = 2f;
    private float respwanCounter = 0;
    private float waitToRespawn = 7f;
    private float reverFor = 2.5f;

    /// <summary>
    /// Index into path of the waypoint being steered toward; it wraps to 0 after the last one.
    /// </summary>
    public int currentPathObj = 0;
    private List<Transform> path;
    public Transform pathgroup;

    private List<Transform> lapanalyze;
    public Transform lapanalyzegroup;
    
    private bool brakestatus = false;
    private float h;
    private float accel = 0;
    private float footbrake;
    private bool handbrake;
    public float sensorLength = 5f;
    public float frontSensorStartPoint = 2.5f;
    public float frontSensorSideDist = 5f;
    public float frontSensorAngle = 30f;

    public float sidewaysSensorLength = 5f;
    public bool stop = false;  

    public float maxsteer = 30;
    public float distFromPath = 5;
    
    public float avoidSpeed = 10f;

    public QuickRacemanger raceManager;
    private int lap_count = 0;
    public int PlayerID;
    /// <summary>
    /// Index into lapanalyze of the next checkpoint; while it is 0 only the lap trigger can move it
    /// on.
    /// </summary>
    public int nextrackpos = 0;
    /// <summary>
    /// Checkpoints passed in total across laps, never wrapped, so it keeps growing for the ranking.
    /// </summary>
    private int nextrackposfake = 0;

    public RealTimeRanking realTimeRanking;
    public bool ranksend = false;

    private void Awake()
    {
        car = GetComponent<QuickCarCustomSCript>();
    }
    void Start()
    {
        GetPath();
        GetlapAnalyze();
    }
    /// <summary>
    /// GetComponentsInChildren returns the group itself as well as its descendants, so the group is
    /// skipped and only the checkpoints remain, in hierarchy order. Update indexes this list, so it
    /// needs at least one entry.
    /// </summary>
    private void GetlapAnalyze()
    {
        var checkpoints = lapanalyzegroup.GetComponentsInChildren<Transform>();
        lapanalyze = new List<Transform>();
               
        foreach (var checkpoint in checkpoints)
        {
            if (checkpoint != lapanalyzegroup)
            {
                lapanalyze.Add(checkpoint);
            }
            
        }
    }
    private void GetPath()
    {
        var waypoints = pathgroup.GetComponentsInChildren<Transform>();
        path = new List<Transform>();
               
        foreach (var waypoint in waypoints)
        {
            if (waypoint != pathgroup)
            {
                path.Add(waypoint);
            }
            
        }
    }
    /// <summary>
    /// Sets h_value toward the current waypoint and advances the waypoint index once the car is
    /// close enough.
    /// </summary>
    void GetSteer()
    {
        var offsetSteerPos = transform.InverseTransformPoint(new Vector3(
                                path[currentPathObj].position.x,
                                transform.position.y,
                                path[currentPathObj].position.z));

        // The target is flattened to the car's height, so x over magnitude is the sine of the
        // angle to it and newSteer lies within plus or minus maxsteer. For example, a local offset
        // of (3, 0, 4) gives 3/5 = 0.6, so with maxsteer 30 newSteer is 18.
        float newSteer = maxsteer * (offsetSteerPos.x / offsetSteerPos.magnitude);
        // Large targets are approached 0.05 per frame, settling around newSteer plus or minus 0.6.
        // Targets within plus or minus 1 are copied directly.
        if(newSteer>1)
        {
            if(h_value < newSteer + 0.6f)
            {
                h_value += 0.05f;
            }else
            {
                h_value -= 0.05f;
            }
            
        }else if(newSteer< -1)
        {
            if(h_value > newSteer - 0.6f)
            {
                h_value -= 0.05f;
            }else
            {
                h_value += 0.05f;
            }
            
        }else
        {
            h_value = newSteer;
        }

        
        if(offsetSteerPos.magnitude <= distFromPath)
        {
            currentPathObj += 1;
            // The index wraps to 0 once it has passed the last index.
            if(currentPathObj >= path.Count)
            {
                currentPathObj = 0;
            }
    
        }
    }
    /// <summary>
    /// Builds a steering correction from raycasts. It also sets throttle and braking from a centre
    /// ray and runs the stuck-reverse timer.
    /// </summary>
    void Sensor()
    {
        flag = 0;
        
        float avoidSensitvity = 0;
        Vector3 sensorStartPos;
        RaycastHit hit;


        // The diagonal rays are the forward vector turned by plus and minus frontSensorAngle about
        // the car's up axis.
        Vector3 frontRightSensor = Quaternion.AngleAxis(
                                frontSensorAngle, transform.up) 
                                * transform.forward;

        Vector3 frontLeftSensor = Quaternion.AngleAxis(
                                -frontSensorAngle, transform.up) 
                                * transform.forward;

        sensorStartPos = transform.position;
        sensorStartPos += transform.forward * frontSensorStartPoint;

        

        // Layer 9 is ignored by every sensor. This long centre ray picks its steer direction from
        // the sign of the hit normal's x as seen from the car.
        if (Physics.Raycast(sensorStartPos, 
                            transform.forward, out hit,
                            sensorLength+4 )&& hit.transform.gameObject.layer != 9)
        {
            flag += 1;
            if(transform.InverseTransformDirection(hit.normal).x < 0)
            {
                avoidSensitvity -= 0.03f;
            
            }else
            {
                avoidSensitvity += 0.03f;
            }
             Debug.DrawLine(sensorStartPos, hit.point, Color.blue);
        }
        

        // A hit within sensorLength+2 latches brakestatus and sets handbrake with zero throttle
        // only on the first frame of the hit. A miss clears the latch and restores full throttle,
        // which is how normal driving resumes.
        if (Physics.Raycast(sensorStartPos,
                            transform.forward, out hit,
                            sensorLength+2 )&& hit.transform.gameObject.layer != 9)
        {
            if(hit.transform.gameObject.layer != 9)
            {
                if(!brakestatus)
                {
                    brakestatus = true;
                    this.valueHB = true;
                    v_accel = 0;
                }
                Debug.DrawLine(sensorStartPos, hit.point, Color.red);
            }
        }else
        {
            brakestatus = false;
            v_accel = 1f;
        }

        // Side rays start at the car's centre. A wall on the right lowers the correction, and one
        // on the left raises it.
        if (Physics.Raycast(transform.position,
                            transform.right, out hit,
                            sidewaysSensorLength)&& hit.transform.gameObject.layer != 9)
        {
            flag += 1;
            avoidSensitvity -= 0.005f;
            Debug.DrawLine(transform.position, hit.point, Color.white);
        }
        if (Physics.Raycast(transform.position, 
                            -transform.right, out hit,
                            sidewaysSensorLength)&& hit.transform.gameObject.layer != 9)
        {
            flag += 1;
            avoidSensitvity += 0.005f;
            Debug.DrawLine(transform.position, hit.point, Color.white);
        }



        //right angle sensors
        sensorStartPos += transform.right * frontSensorSideDist;
        // The right corner tries the angled ray first and falls back to a straight ray from the
        // same point only if the angled ray misses. An angled hit on layer 9 still takes this
        // branch and adds nothing.
        if (Physics.Raycast(sensorStartPos, 
                            frontRightSensor, out hit,
                            sensorLength+1 ))
        {
            if(hit.transform.gameObject.layer != 9)
            {
                flag += 1;
                avoidSensitvity -= 0.01f;
                Debug.DrawLine(sensorStartPos, hit.point, Color.white);
            }
        }else if(Physics.Raycast(sensorStartPos, 
                                    transform.forward, out hit,
                                    sensorLength+3 ))
        {
            if(hit.transform.gameObject.layer != 9)
            {
                flag += 1;
                avoidSensitvity -= 0.02f;
                Debug.DrawLine(sensorStartPos, hit.point, Color.white);
            }
        }else if(Physics.Raycast(sensorStartPos, 
                                    transform.forward, out hit,
                                    sensorLength+3 )&& hit.transform.gameObject.layer != 9)
        {
            avoidSensitvity -= 0.02f;
            flag += 1;
            Debug.DrawLine(sensorStartPos, hit.point, Color.white);
        }





        //left angle sensors
        sensorStartPos = transform.position;
        sensorStartPos += transform.forward * frontSensorStartPoint;
        sensorStartPos -= transform.right * frontSensorSideDist;
        // Mirrors the right corner with the signs reversed.
        if (Physics.Raycast(sensorStartPos, 
                            frontLeftSensor, out hit,
                            sensorLength+1 ))
        {
            if(hit.transform.gameObject.layer != 9)
            {
                flag += 1;
                avoidSensitvity += 0.01f;
                Debug.DrawLine(sensorStartPos, hit.point, Color.white);
            }
        }else if(Physics.Raycast(sensorStartPos, 
                                    transform.forward, out hit,
                                    sensorLength+3 ))
        {
            if(hit.transform.gameObject.layer != 9)
            {
                flag += 1;
                avoidSensitvity += 0.02f;
                Debug.DrawLine(sensorStartPos, hit.point, Color.white);
            }
            
        }else if(Physics.Raycast(sensorStartPos, 
                                    transform.forward, out hit,
                                    sensorLength+3 )&& hit.transform.gameObject.layer != 9)
        {
            flag += 1;
            avoidSensitvity += 0.02f;
            Debug.DrawLine(sensorStartPos, hit.point, Color.white);
        }

        //Reverse
        if(((int)GetComponent<Rigidbody>().velocity.magnitude == 0 && !reversing && brakestatus))
        {
            reverCounter += Time.deltaTime;
            if(reverCounter >= waitToReverse)
            {
                reverCounter = 0;
                v_accel = -1;
                valueHB  = false;
                reversing = true;
            }
            
        }   

        // While reversing, the correction is negated and flag is raised so AvoidSteer always runs.
        // With reverFor 2.5 the handbrake comes on from 2.2 seconds, and at 2.5 seconds forward
        // throttle returns and reversing ends.
        if(reversing== true)
        {
            flag += 1;
            valueHB  = false;
            v_accel = -1;
            avoidSensitvity *= -1;
            reverCounter += Time.deltaTime;
            if(reverCounter >= reverFor-0.3f)
            {
                valueHB = true;
            }
            if(reverCounter >= reverFor)
            {
                v_accel = 1;
                valueHB  = false;
                h_value = h_value* 1;
                reverCounter = 0;
                reversing = false;                
            }
        }

        // Replaces the waypoint steer outright. A lone centre hit gives 10 * 0.03 = 0.3 with the
        // default avoidSpeed, and GetSteer ramps on from there next frame.
        if(flag != 0 )
        {
            AvoidSteer(avoidSensitvity);
        }
    }
    void AvoidSteer(float senstivity)
    {
        h_value = avoidSpeed*senstivity;
    }

    /// <summary>
    /// Clears the reverse state and places the car on the previous waypoint, wrapping to the last
    /// waypoint when the current index is 0.
    /// </summary>
    void Respawn()
    {
        car.speed = 0;
        v_accel = 1;
        valueHB  = false;
        h_value = h_value* 1;
        reverCounter = 0;
        reversing = false;
        respwanCounter = 0;
        if(currentPathObj != 0)
        {
            transform.position = path[currentPathObj-1].position;
            transform.rotation = path[currentPathObj-1].rotation;

        }else
        {
            transform.position = path[path.Count-1].position;
            transform.rotation = path[path.Count-1].rotation;
        }
    }

    // Update is called once per frame
    private void Update()
    {
        // accel and h are read before Sensor runs, so sensor changes to throttle and steer take
        // effect on the next frame.
        GetSteer();
        accel= v_accel;
        if(reversing)
        {
            h = 0;
        }else
        {
            h = h_value* 1;
        }
        // With stop set, reaching the last waypoint index holds the handbrake and skips the
        // sensors.
        if(currentPathObj >= path.Count-1 && stop)
        {
            valueHB = true;

        }else
        {
            Sensor();
        }

        // Before the last waypoint, a handbrake request survives only while carcurrspeed is 100 or
        // more. Below that it is dropped before it reaches Move.
        if(valueHB && currentPathObj < path.Count-1 && car.carcurrspeed<100)
        {
            this.gameObject.GetComponent<QuickAIControl>().valueHB = false;
        }

        handbrake = valueHB;

        car.Move(accel, h, handbrake);
        float zRot = transform.localEulerAngles.z;
        // localEulerAngles.z is in [0, 360). It is mapped to (-180, 180], so 350 becomes -10 and
        // roll and pitch can be compared with 85.
        zRot = zRot > 180 ? zRot - 360 : zRot;

        float xRot = transform.localEulerAngles.x;
        xRot = xRot > 180 ? xRot - 360 : xRot;
        // Respawns when the car is below y -5 or when roll or pitch, truncated to whole degrees,
        // exceeds 85.
        if(transform.position.y< -5 || (int)Mathf.Abs(zRot) > 85 || (int)Mathf.Abs(xRot) >85)
        {
            Respawn();
        }

        Nexttrack();
        // Sends the player ID, laps, the cumulative checkpoint count and the truncated distance to
        // the next checkpoint.
        realTimeRanking.carstatus( PlayerID, lap_count, nextrackposfake, (int)Vector3.Distance(transform.position, lapanalyze[nextrackpos].position));

    }
    /// <summary>
    /// Advances once the car is within 10 units of the next checkpoint. For example, with 5
    /// checkpoints, passing index 4 gives 5, which wraps to 0 and then waits for the lap trigger.
    /// </summary>
    private void Nexttrack()
    {
        if( Vector3.Distance(transform.position, lapanalyze[nextrackpos].position) < 10 && nextrackpos != 0)
        {
            nextrackpos+=1;
            nextrackposfake += 1;
            if(nextrackpos > lapanalyze.Count-1)
            {
                nextrackpos = 0;
            }
        
        }
    }

    /// <summary>
    /// A Brake60 trigger requests the handbrake. The lap trigger counts a lap only when nextrackpos
    /// is 0, that is, at the start or after every checkpoint was passed.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        
        if(other.gameObject.GetComponent<Brake60>())
        {
            this.gameObject.GetComponent<QuickAIControl>().valueHB = true;
        }
        if(!ranksend)
        {
            if (other.GetComponent<LapScript> ()&&nextrackpos == 0)
            {
                nextrackpos = 1;
                lap_count += 1;

                // Ranking is reported once, and ranksend then stops all further lap counting.
                if(lap_count >= raceManager.max_lap)
                {
                    raceManager.Ranking(PlayerID);
                    ranksend = true;

                }
            }
        }
        
    }
    /// <summary>
    /// Requests the handbrake again on every stay callback, since Update drops the request whenever
    /// carcurrspeed falls below 100.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {

        

        if(other.gameObject.GetComponent<Brake60>())
        {
            this.gameObject.GetComponent<QuickAIControl>().valueHB = true;
        }
        
    }

}
