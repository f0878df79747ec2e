/*
 * Drives a player car in a two-player race. Update converts tilt, button or keyboard input into a
 * CarCustomScript.Move call, then checks lap and direction cursors over points collected at Start
 * from two scene groups. Lap progress goes to RealTimeRanking every frame, and the direction
 * cursor drives the wrong-way warning and crash respawns. A LapScript crossing after all
 * checkpoints counts a lap, and reaching max_lap reports PlayerID to DualRaceManager and passes
 * the car to AIControlDual.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UserControlDual : MonoBehaviour
{
    bool handbrakestatus;
    float vertical;
    float horizontal;
    bool handbrake;

    float v_accel;       // Vertical Axis.
    /// <summary>
    /// Raw steering target from the left and right buttons: -1, 0 or 1.
    /// </summary>
    float h_steering; // Horizontal Axis.

    public DualRaceManager raceManager;

    public int lap_count;
    public int PlayerID;
    public bool ranksend;

    public Text lap_Text;

    //// obstaclecheck ////
    private int nextrackpos;
    /// <summary>
    /// Unwrapped count of checkpoints passed, used for ranking so laps do not reset progress.
    /// </summary>
    private int nextrackposfake;
    private List<Transform> lapanalyze;
    public Transform lapanalyzegroup;

    private List<Transform> wrongDir;
    public Transform wrongDirgroup;
    public int currdistfromwrongtrack;
    /// <summary>
    /// Distance to the next direction point when it became the target; exceeding it triggers the
    /// warning.
    /// </summary>
    public int predistfromwrongtrack;
    public int nextWrongTrack;

    public RealTimeRanking realTimeRanking;
    private int distfromanalyzer;

    public GameObject positionText;

    // sent wrong direction
    public Image wrongway;


    /// <summary>
    /// Separate damping state for steering and throttle in button mode.
    /// </summary>
    private float vel = 0.1F;
    private float verticalVel = 0.1F;
    private float smoothTime = 0.04F;

    CarCustomScript car;
    public int control;
    int cam;


    // Input
    public GameObject[] camObj;
    public GameObject[] contObj;

    public bool mobile;


    /// <summary>
    /// autoTurn remembers a forced handbrake; turnCounter times how long full lock is held.
    /// </summary>
    private bool autoTurn;
    private float turnCounter;

    private bool noMove;
    private bool norespwan;
    public GameObject explode;

    // Use this for initialization
    void Start()
    {
        car = GetComponent<CarCustomScript>();
        // Displayed total is max_lap - 1 because the first crossing only starts counting.
        lap_Text.text = "0/" + (raceManager.max_lap - 1);
        GetlapAnalyze();
        GetwrongDir();
        wrongway.enabled = false;
    }

    void GetlapAnalyze()
    {
        // ANALYZE SYSTEM //
        // getting analyze position
        Transform[] obj = lapanalyzegroup.GetComponentsInChildren<Transform>();
        lapanalyze = new List<Transform>();
        foreach (Transform t in obj)
        {
            if (t == lapanalyzegroup)
            {
                continue;
            }
            lapanalyze.Add(t);
        }
    }

    void GetwrongDir()
    {
        // Ordered direction points; at least one is needed, since Update indexes the list every
        // frame.
        Transform[] obj = wrongDirgroup.GetComponentsInChildren<Transform>();
        wrongDir = new List<Transform>();
        foreach (Transform t in obj)
        {
            if (t == wrongDirgroup)
            {
                continue;
            }
            wrongDir.Add(t);
        }
    }

    // Mobile
    public void accelhold()
    {
        // Button handlers only set targets for Update's mobile modes.
        v_accel = 1;
    }

    public void accelrelease()
    {
        v_accel = 0;
    }

    public void brakehold()
    {
        v_accel = -1;
    }

    public void brakerelease()
    {
        v_accel = 0;
    }

    public void handbrakehold()
    {
        handbrakestatus = true;
    }

    public void handbrakerelease()
    {
        handbrakestatus = false;
    }


    public void lefthold()
    {
        h_steering = -1;
    }

    public void leftrelease()
    {
        h_steering = 0;
    }

    public void righthold()
    {
        h_steering = 1;
    }

    public void rightrelease()
    {
        h_steering = 0;
    }

    public void CamPosition()
    {
        // Shows camObj[1] on odd presses and camObj[0] on even ones.
        cam++;

        if (cam == 1)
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
    }

    public void Contoller()
    {
        // Toggles between tilt (0) and buttons (1) and swaps the visible controller object.
        control++;

        if (control == 1)
        {
            contObj[1].SetActive(true);
            contObj[0].SetActive(false);

        }
        else
        {
            control = 0;
            contObj[1].SetActive(false);
            contObj[0].SetActive(true);
        }
    }

    // Update is called once per frame
    void Update()
    {

        if (mobile && control == 0)
        {
            // Tilt mode scales x acceleration by 1.5 and smooths it over about 0.04 s.
            horizontal = Mathf.SmoothDamp(horizontal, Input.acceleration.x * 1.5f, ref vel, smoothTime);
            vertical = v_accel;
            handbrake = handbrakestatus;
        }
        else if (mobile && control == 1)
        {
            // Button mode eases both axes toward their targets with their own damping velocities.
            horizontal = Mathf.SmoothDamp(horizontal, h_steering, ref vel, smoothTime);
            vertical = Mathf.SmoothDamp(vertical, v_accel, ref verticalVel, smoothTime);
            handbrake = handbrakestatus;
        }
        else
        {
            vertical = Input.GetAxis("Vertical");
            horizontal = Input.GetAxis("Horizontal");
            handbrake = Input.GetKey(KeyCode.Space);
        }


        // After 0.7 s of continuous full lock the handbrake is forced on.
        if (horizontal > 0.99f || horizontal < -0.99f)
        {
            turnCounter += Time.deltaTime;
            if (turnCounter > 0.7f)
            {
                handbrake = true;
                autoTurn = true;
            }
        }
        else
        {
            turnCounter = 0;
            // Turns the forced handbrake off once when steering leaves full lock.
            if (autoTurn)
            {
                autoTurn = false;
                handbrake = false;
            }
        }


        if (!noMove)
        {
            car.Move(vertical, horizontal, handbrake);
        }

        // Updating cursors first keeps the distances below measured to the current targets.
        Nexttrack();

        NextWrongtrack();

        distfromanalyzer = (int)Vector3.Distance(this.transform.position, lapanalyze[nextrackpos].position);

        realTimeRanking.carstatus(PlayerID, lap_count, nextrackposfake, distfromanalyzer);

        currdistfromwrongtrack = (int)Vector3.Distance(this.transform.position, wrongDir[nextWrongTrack].position);

        // Warning shows while the car is farther from the next point than when that point became
        // the target.
        if (currdistfromwrongtrack > predistfromwrongtrack)
        {
            wrongway.enabled = true;
            if (car.speed < 10)
            {
                // Slow cars get a baseline 5 below the current distance.
                predistfromwrongtrack = currdistfromwrongtrack - 5;
            }
        }
        else
        {
            wrongway.enabled = false;
        }

        // Off
        float Z_Axis = transform.localEulerAngles.z;
        // Signed angle: values over 180 become negative, so 340 becomes -20.
        Z_Axis = (Z_Axis > 180) ? Z_Axis - 360 : Z_Axis;

        float X_Axis = transform.localEulerAngles.x;
        X_Axis = (X_Axis > 180) ? X_Axis - 360 : X_Axis;

        // Crash means falling below y -5 or tilting beyond 30 degrees.
        if (transform.position.y < -5.0f || (int)Mathf.Abs(Z_Axis) > 30 || (int)Mathf.Abs(X_Axis) > 30)
        {
            if (!norespwan)
            {
                // One Respawn is scheduled per crash; movement is blocked and the explosion is
                // shown until it runs.
                Invoke("Respawn", 2);
                car.speed = 0;
                noMove = true;

                explode.transform.parent = transform;
                explode.transform.localPosition = new Vector3(0, 0, 0);
                explode.SetActive(true);
                norespwan = true;
            }
        }
    }

    void Respawn()
    {
        norespwan = false;
        explode.transform.parent = null;
        explode.SetActive(false);
        noMove = false;

        car.speed = 0;


        // Respawns one direction point back from the pending one, facing forward; index 0 wraps to
        // the last point.
        if (nextWrongTrack != 0)
        {
            transform.position = wrongDir[nextWrongTrack - 1].position;
            transform.LookAt(wrongDir[nextWrongTrack]);
        }
        else  // start from 0 lap 
        {
            transform.position = wrongDir[wrongDir.Count - 1].position;
            transform.LookAt(wrongDir[nextWrongTrack]);
        }
    }

    void Nexttrack()
    {
        // Index 0 is passed only by the start-line trigger, so laps need every checkpoint in
        // order.
        if (Vector3.Distance(this.transform.position, lapanalyze[nextrackpos].position) < 10)
        {
            if (nextrackpos != 0)
            {
                nextrackpos++;
                nextrackposfake++;

                if (nextrackpos > lapanalyze.Count - 1)
                {
                    nextrackpos = 0;
                }
            }
        }
    }

    // Wrong track
    void NextWrongtrack()
    {
        // Reaching a direction point moves the cursor on and resets the wrong-way baseline.
        if (Vector3.Distance(this.transform.position, wrongDir[nextWrongTrack].position) < 10)
        {
            nextWrongTrack++;

            if (nextWrongTrack > wrongDir.Count - 1)
            {
                nextWrongTrack = 0;
            }

            predistfromwrongtrack = (int)Vector3.Distance(this.transform.position, wrongDir[nextWrongTrack].position);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.GetComponent<FinishwithAI>())
        {
            // A FinishwithAI trigger switches this car to AIControlDual.
            gameObject.GetComponent<AIControlDual>().enabled = true;
            gameObject.GetComponent<UserControlDual>().enabled = false;
        }

        if (!ranksend)
        {
            // Counts only when the lap cursor has wrapped to 0, meaning every checkpoint was
            // reached.
            if (other.GetComponent<LapScript>() && nextrackpos == 0)
            {
                nextrackpos = 1;
                lap_count++;
                lap_Text.text = lap_count - 1 + "/" + (raceManager.max_lap - 1);


                // With max_lap 5 this fires on the fifth crossing, after four completed laps.
                if (lap_count >= raceManager.max_lap)
                {
                    raceManager.Ranking(PlayerID);
                    SendReport();
                }
            }
        }
    }

    public void SendReport()
    {
        // Blocks further lap counting, hides the position text and gives control to AIControlDual.
        ranksend = true;
        positionText.transform.localScale = Vector3.zero;
        gameObject.GetComponent<UserControlDual>().enabled = false;
        gameObject.GetComponent<AIControlDual>().enabled = true;
    }
}
