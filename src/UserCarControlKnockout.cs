/*
 * Drives a player car in a knockout race. Each frame Update turns tilt, on-screen buttons or
 * keyboard into throttle, steering and handbrake for CarCustomScript.Move. It then checks two
 * checkpoint cursors over point lists built at Start from the children of lapanalyzegroup and
 * wrongDirgroup. The lap cursor feeds RealTimeRanking, and the direction cursor drives the
 * wrong-way image and chooses the respawn spot. Crossing a LapScript trigger after the lap cursor
 * has wrapped to 0 counts a lap for KnockOutManager, and at max_lap the car reports its result and
 * hands itself to AICarControlKnockout.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UserCarControlKnockout : MonoBehaviour
{
    bool handbrakestatus;
    float vertical;
    float horizontal;
    bool handbrake;

    /// <summary>
    /// Raw throttle target from the mobile buttons: 1, -1 or 0, with whichever hold or release call
    /// came last winning.
    /// </summary>
    float v_accel;       // Vertical Axis.
    float h_steering; // Horizontal Axis.


    public KnockOutManager knockoutManager;

    public int lap_count;
    public int PlayerID;
    public bool ranksend;

    public Knockouthelper helper;

    public Text lap_Text;

    //// obstaclecheck ////
    private int nextrackpos;
    /// <summary>
    /// Checkpoints passed in total; unlike nextrackpos it never wraps, so it keeps growing across
    /// laps and is the value ranking receives.
    /// </summary>
    private int nextrackposfake;
    private List<Transform> lapanalyze;
    public Transform lapanalyzegroup;

    private List<Transform> wrongDir;
    public Transform wrongDirgroup;
    public int currdistfromwrongtrack;
    /// <summary>
    /// Distance to the next direction point, captured when the previous point was reached; a
    /// current distance above it turns the wrong-way image on.
    /// </summary>
    public int predistfromwrongtrack;
    public int nextWrongTrack;

    public RealTimeRanking realTimeRanking;
    private int distfromanalyzer;

    public GameObject positionText;

    // sent wrong direction
    public Image wrongway;


    /// <summary>
    /// SmoothDamp velocity state; steering and throttle keep separate ones so damping one axis does
    /// not disturb the other.
    /// </summary>
    private float vel = 0.1F;
    private float verticalVel = 0.1F;
    private float smoothTime = 0.04F;

    CarCustomScript car;
    /// <summary>
    /// 0 selects tilt steering and 1 selects on-screen buttons; read only when mobile is set, and
    /// flipped by Contoller.
    /// </summary>
    public int control;
    int cam;

    // Input
    public GameObject[] camObj;
    public GameObject[] contObj;

    public bool mobile;

    /// <summary>
    /// Records that a held full-lock turn forced the handbrake, so ending the turn clears it
    /// exactly once.
    /// </summary>
    private bool autoTurn;
    private float turnCounter;

    /// <summary>
    /// noMove blocks Move while a respawn is pending; norespwan keeps a second Respawn from being
    /// scheduled meanwhile.
    /// </summary>
    private bool noMove;
    private bool norespwan;
    public GameObject explode;

    // Use this for initialization
    void Start()
    {
        // lap_count is copied to this helper on each counted lap.
        helper = gameObject.GetComponent<Knockouthelper>();
        car = GetComponent<CarCustomScript>();
        // The first start-line crossing only begins counting, so the displayed total is max_lap -
        // 1.
        lap_Text.text = "0/" + (knockoutManager.max_lap - 1);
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
        // Built the same way; these ordered points drive the wrong-way check and pick the respawn
        // spot.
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
        // Button handlers only set raw targets; Update reads them when mobile is set.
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
        // cam cycles 0, 1, 0: the first press shows camObj[1], the next shows camObj[0] and resets
        // the counter.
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
        // Same two-state toggle; the resulting control value chooses the input mode in Update.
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

        // Tilt mode: device x acceleration, scaled by 1.5 so less tilt gives more steering, is
        // smoothed over about 0.04 s while throttle is applied unsmoothed.
        if (mobile && control == 0)
        {
            horizontal = Mathf.SmoothDamp(horizontal, Input.acceleration.x * 1.5f, ref vel, smoothTime);
            vertical = v_accel;
            handbrake = handbrakestatus;
        }
        else if (mobile && control == 1)
        {
            // Button mode: both axes ease toward the -1, 0 or 1 targets instead of jumping.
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


        // Holding steering beyond ±0.99 for over 0.7 s in a row forces the handbrake, about 43
        // frames at 60 fps; any frame under the threshold resets the timer.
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
            // Clears the handbrake once when the forced turn ends, overriding a held handbrake
            // button for that frame.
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

        // Cursors advance before distances are measured, so both distances below refer to the
        // updated next points.
        Nexttrack();

        NextWrongtrack();

        // Truncated distance to the next lap checkpoint; together with laps and checkpoints passed
        // it lets ranking order cars on the same checkpoint.
        distfromanalyzer = (int)Vector3.Distance(this.transform.position, lapanalyze[nextrackpos].position);

        realTimeRanking.carstatus(PlayerID, lap_count, nextrackposfake, distfromanalyzer);

        currdistfromwrongtrack = (int)Vector3.Distance(this.transform.position, wrongDir[nextWrongTrack].position);

        if (currdistfromwrongtrack > predistfromwrongtrack)
        {
            wrongway.enabled = true;
            // While slow, the baseline drops to 5 under the current distance: current 40, baseline
            // 30, speed 6 gives baseline 35, and the image stays until the distance falls to 35 or
            // less.
            if (car.speed < 10)
            {
                predistfromwrongtrack = currdistfromwrongtrack - 5;
            }
        }
        else
        {
            wrongway.enabled = false;
        }

        // Off
        float Z_Axis = transform.localEulerAngles.z;
        // localEulerAngles run 0 to 360; folding values above 180 gives a signed tilt, so 350
        // becomes -10 rather than reading as a huge roll.
        Z_Axis = (Z_Axis > 180) ? Z_Axis - 360 : Z_Axis;

        float X_Axis = transform.localEulerAngles.x;
        X_Axis = (X_Axis > 180) ? X_Axis - 360 : X_Axis;

        // Falling below y -5, or rolling or pitching past 30 degrees, counts as a crash.
        if (transform.position.y < -5.0f || (int)Mathf.Abs(Z_Axis) > 30 || (int)Mathf.Abs(X_Axis) > 30)
        {
            if (!norespwan)
            {
                // Runs once per crash thanks to norespwan: the car stops, the explosion is
                // attached at its origin, and Respawn runs by name 2 s later.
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

    /// <summary>
    /// Undoes the crash state, unparenting the explosion before hiding it so it does not stay
    /// attached to the car.
    /// </summary>
    void Respawn()
    {
        norespwan = false;
        explode.transform.parent = null;
        explode.SetActive(false);
        noMove = false;

        car.speed = 0;


        if (nextWrongTrack != 0)
        {
            // Places the car on the direction point before the pending one and faces it toward
            // that pending one.
            transform.position = wrongDir[nextWrongTrack - 1].position;
            transform.LookAt(wrongDir[nextWrongTrack]);
        } 
        else  // start from 0 lap 
        {
            // With next index 0 the previous point is the last one: with 8 points the car sits at
            // index 7 looking at index 0.
            transform.position = wrongDir[wrongDir.Count - 1].position;
            transform.LookAt(wrongDir[nextWrongTrack]);
        }
    }

    void Nexttrack()
    {
        // Moves on within 10 units, but never past index 0; only the LapScript trigger moves 0 to
        // 1, so a lap counts only after every checkpoint was reached in order.
        if (Vector3.Distance(this.transform.position, lapanalyze[nextrackpos].position) < 10)
        {
            if (nextrackpos != 0)
            {
                nextrackpos++;
                nextrackposfake++;

                if (nextrackpos > lapanalyze.Count - 1)
                {
                    // After the last checkpoint the cursor rests at 0 until the start line is
                    // crossed.
                    nextrackpos = 0;
                }
            }
        }
    }

    // Wrong track
    void NextWrongtrack()
    {
        // This cursor wraps freely; on reaching a point the baseline becomes the distance to the
        // new next point, so the warning starts clear.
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
            // A FinishwithAI trigger enables AIcontrol and disables UserControl on this object.
            gameObject.GetComponent<AIcontrol>().enabled = true;
            gameObject.GetComponent<UserControl>().enabled = false;
        }

        if (!ranksend)
        {
            // With max_lap 4: the first crossing gives lap_count 1 and shows 0/3; three later
            // crossings reach 4, show 3/3 and report the result.
            if (other.GetComponent<LapScript>() && nextrackpos == 0)
            {
                nextrackpos = 1;
                lap_count++;
                helper.lapCount = lap_count;
                lap_Text.text = lap_count - 1 + "/" + (knockoutManager.max_lap - 1);

                // The opening crossing is not a completed lap, so it is not recorded.
                if (lap_count != 1)
                {
                    knockoutManager.lapfinishrecord(lap_count);
                }

                if (lap_count >= knockoutManager.max_lap)
                {
                    SendMyStatus();
                }
            }
        }
    }

    public void SendMyStatus()
    {
        // Reports laps completed; ranksend then stops further lap counting, the position text is
        // hidden by zero scale, and AICarControlKnockout takes over.
        knockoutManager.Ranking(lap_count - 1);
        ranksend = true;
        positionText.transform.localScale = Vector3.zero;
        gameObject.GetComponent<UserCarControlKnockout>().enabled = false;
        gameObject.GetComponent<AICarControlKnockout>().enabled = true;
    }
}
