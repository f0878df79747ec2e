/*
 * Drives the player's car and tracks its progress. Each Update reads input from tilt, on-screen
 * buttons or keyboard axes, depending on mobile and control. It forces a handbrake after long full
 * steering and passes the input to the car's Move. It then advances along two checkpoint lists
 * gathered at Start: lapanalyze feeds the real-time ranking, and wrongDir drives the wrong-way
 * warning and the respawn point. Lap triggers count laps; on the final lap the car reports to the
 * race manager and is handed to the AI controller.
 */
using UnityEngine;
using UnityEngine.UI;


public class QuickUserControl : MonoBehaviour
{
    public bool mobile;
    /// <summary>
    /// Only used when mobile is true: 0 means tilt steering with button throttle, and 1 means
    /// buttons for both, smoothed.
    /// </summary>
    public int control;
    private QuickCarCustomSCript car;
    int cam;
    public GameObject[] camObj;
    public GameObject[] contObj;
    bool handbrakestatus;
    /// <summary>
    /// Velocity state that Mathf.SmoothDamp updates by reference and carries between frames.
    /// </summary>
    float vel = 0.1f;
    float verticalVel = 0.1f;
    float smoothTime = 0.04f;
    private float vertical, horizontal;

    private bool handbrake;
    private float v_accel, h_steering;

    public QuickRacemanger raceManager;
    public int lap_count;
    public int PlayerID;
    public bool ranksend;
    public Text lap_Text;
    /// <summary>
    /// Index of the next lap checkpoint, where 0 means waiting for the lap trigger. nextrackposfake
    /// counts checkpoints passed and never wraps, so it keeps growing across laps for ranking.
    /// </summary>
    int nextrackpos;
    int nextrackposfake;
    System.Collections.Generic.List<Transform> lapanalyze;
    public Transform lapanalyzegroup;

    System.Collections.Generic.List<Transform> wrongDir;
    public Transform wrongDirgroup;
    public int currdistfromwrongtrack;
    /// <summary>
    /// Distance to the current wrongDir target, recorded when that target was chosen; moving
    /// farther away than this shows the warning.
    /// </summary>
    public int predistfromwrongtrack;
    public int nextWrongTrack;


    public RealTimeRanking realTimeRanking;
    int distfromanalyzer;

    public GameObject positionText;
    public Image wrongway;
    public GameObject[] cockpitCam;

    //Turn Problem Fix
    bool autoTurn;
    /// <summary>
    /// Seconds that steering has been held fully to one side.
    /// </summary>
    float turnCounter;
    /// <summary>
    /// noMove blocks input while the car is wrecked, and norespwan makes sure only one respawn is
    /// scheduled per wreck.
    /// </summary>
    bool noMove;
    bool norespwan;
    public GameObject explode;

    private void Start()

        
    {
        car = GetComponent<QuickCarCustomSCript>();
        // Shows completed/total laps with max_lap - 1 as the total; for example, max_lap 4 shows
        // "0/3".
        lap_Text.text = "0/" + (raceManager.max_lap - 1);
        GetlapAnalyze();
        GetwrongDir();
        wrongway.enabled = false;
    }

    void GetlapAnalyze()
    {
        // GetComponentsInChildren includes the group itself, so it is skipped. Children are kept
        // in hierarchy order as the checkpoint sequence.
        Transform[] lapGroup = lapanalyzegroup.GetComponentsInChildren<Transform>();
        lapanalyze = new System.Collections.Generic.List<Transform>();
        foreach (Transform item in lapGroup)
        {
            if (item != lapanalyzegroup)
            {
                lapanalyze.Add(item);
            }
        }
    }

    void GetwrongDir()
    {
        // Builds the wrong-way point sequence the same way, excluding the group transform.
        Transform[] wrongGroup = wrongDirgroup.GetComponentsInChildren<Transform>();
        wrongDir = new System.Collections.Generic.List<Transform>();
        foreach (Transform item in wrongGroup)
        {
            if (item != wrongDirgroup)
            {
                wrongDir.Add(item);
            }
        }
    }

    //Accel
    public void accelhold()
    {
        // The button handlers only set raw targets, which Update reads each frame.
        v_accel = 1;
    }

    public void accelrelease()
    {
        v_accel = 0;
    }

    //Brake
    public void brakehold()
    {
        // Brake writes -1 into the same value the accelerator uses.
        v_accel = -1;
    }

    public void brakerelease()
    {
        v_accel = 0;
    }


    //Handbrake
    public void handbrakehold()
    {
        handbrakestatus = true;
    }

    public void handbrakerelease()
    {
        handbrakestatus = false;
    }

    //Left Handling
    public void lefthold()
    {
        h_steering = -1f;
    }

    public void leftrelease()
    {
        h_steering = 0;
    }

    //Right Handling
    public void righthold()
    {
        h_steering = 1f;
    }

    public void rightrelease()
    {
        h_steering = 0;
    }

    public void CamPosition()
    {
        // Alternates between camObj 1 (cam = 1) and camObj 0 (cam reset to 0).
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
        // Toggles control between 1 and 0 and shows the matching on-screen control set.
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

    private void Update()
    {

        if (mobile && control == 0)
        {
            // Tilt is scaled by 1.5, so a reading of about 0.67 already targets full steering.
            horizontal = Mathf.SmoothDamp(horizontal, Input.acceleration.x * 1.5f, ref vel, smoothTime);
            vertical = v_accel;
            handbrake = handbrakestatus;
        }

        else if (mobile && control == 1)
        {
            horizontal = Mathf.SmoothDamp(horizontal, h_steering, ref vel, smoothTime);
            vertical = Mathf.SmoothDamp(vertical, v_accel, ref verticalVel, smoothTime);
            handbrake = handbrakestatus;
        }

        else
        {
            // pass the input to the car!
            vertical = Input.GetAxis("Vertical");
            horizontal = Input.GetAxis("Horizontal");
            handbrake = Input.GetKey(KeyCode.Space);
        }

        // autoTurn when steering some time
        if (horizontal > 0.99f || horizontal < -0.99f)
        {
            // If steering stays beyond ±0.99 for more than 0.7 seconds, the handbrake is forced
            // on. autoTurn records that this code set it, so the handbrake is cleared only in that
            // case when steering eases.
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
            if (autoTurn)
            {
                autoTurn = false;
                handbrake = false;
            }
        }

        if (!noMove){
			car.Move(vertical, horizontal, handbrake);	
		}

        // Checkpoints advance first, so the distance and ranking below use the current target.
        Nexttrack();
        NextWrongtrack();
        distfromanalyzer = (int)Vector3.Distance(transform.position, lapanalyze[nextrackpos].position);
        realTimeRanking.carstatus(PlayerID, lap_count, nextrackposfake, distfromanalyzer);
        // For example, a target 40 units away when chosen and now 43 away shows the warning. Below
        // speed 10, the reference is reset to 5 less than the current distance, so the warning
        // stays until the car gets 5 units closer.
        currdistfromwrongtrack = (int)Vector3.Distance(transform.position, wrongDir[nextWrongTrack].position);
        if (currdistfromwrongtrack > predistfromwrongtrack)
        {
            wrongway.enabled = true;
            if (car.speed < 10)
            {
                //Bug Fix
                predistfromwrongtrack = currdistfromwrongtrack - 5;
            }
        }
        else
        {
            wrongway.enabled = false;
        }




        // Euler angles come in 0–360; mapping values above 180 to negative gives a signed tilt, so
        // 350 becomes -10.
        float zAngle = transform.localEulerAngles.z;
        zAngle = (zAngle > 180) ? zAngle - 360 : zAngle;

        float xAngle = transform.localEulerAngles.x;
        xAngle = (xAngle > 180) ? xAngle - 360 : xAngle;

        // Falling below y = -5 or rolling or pitching past 30 degrees counts as a wreck.
        if (transform.position.y < -5 || (int)Mathf.Abs(zAngle) > 30 || (int)Mathf.Abs(xAngle) > 30)
        {
            if (!norespwan)
            {
                // Schedules a respawn in two seconds, stops the car, blocks input and attaches the
                // explosion at the car's position.
                Invoke("Respawn", 2);
                car.speed = 0;
                noMove = true;

                //Explosion Particle
                explode.transform.parent = transform;
                explode.transform.localPosition = new Vector3(0, 0, 0);
                explode.SetActive(true);

                norespwan = true;
            }
        }

    }

    void Respawn()
    {
        // Places the car at the wrongDir point before the current target and faces it toward that
        // target. A target of 0 wraps to the last point, so with 8 points it is placed at index 7.
        norespwan = false;
        explode.transform.parent = null;
        explode.SetActive(false);
        noMove = false;
        car.speed = 0;

        if (nextWrongTrack != 0)
        {
            transform.position = wrongDir[nextWrongTrack - 1].position;
            transform.LookAt(wrongDir[nextWrongTrack]);
        }
        else
        {
            transform.position = wrongDir[wrongDir.Count - 1].position;
            transform.LookAt(wrongDir[nextWrongTrack]);
        }
    }

    void Nexttrack()
    {
        // Within 10 units of the target, it advances and wraps to 0 after the last checkpoint.
        // Index 0 is never advanced here; only the lap trigger moves it on, so a new lap needs the
        // finish line.
        if (Vector3.Distance(transform.position, lapanalyze[nextrackpos].position) < 10)
        {
            if (nextrackpos != 0)
            {
                nextrackpos = nextrackpos + 1;
                nextrackposfake = nextrackposfake + 1;
                if (nextrackpos > lapanalyze.Count - 1)
                {
                    nextrackpos = 0;
                }
            }
        }
    }

    void NextWrongtrack()
    {
        // Within 10 units, it advances to the next point, wrapping to 0. The reference distance is
        // re-measured to the new target so the warning compares against a fresh baseline.
        if (Vector3.Distance(transform.position, wrongDir[nextWrongTrack].position) < 10)
        {
            nextWrongTrack = nextWrongTrack + 1;
            if (nextWrongTrack > wrongDir.Count - 1)
            {
                nextWrongTrack = 0;
            }
            //Bug Fix
            predistfromwrongtrack = (int)Vector3.Distance(transform.position, wrongDir[nextWrongTrack].position);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        //To Start The AI when the player Start 
        if (other.gameObject.GetComponent<FinishwithAI>())
        {
            // Touching a FinishwithAI object hands the car from this script to the AI controller.
            gameObject.GetComponent<QuickAIControl>().enabled = true;
            gameObject.GetComponent<QuickUserControl>().enabled = false;
        }


        // A lap counts only when nextrackpos is 0, meaning the last lap's checkpoints are done or
        // the race has just begun. The first crossing makes lap_count 1 but displays 0, so with
        // max_lap 4 the finish comes after three full laps.
        if (!ranksend && other.GetComponent<LapScript>() != null && nextrackpos == 0)
        {
            nextrackpos = 1;
            lap_count = lap_count + 1;
            lap_Text.text = "" + (lap_count - 1) + "/" + (raceManager.max_lap - 1);

            if (lap_count >= raceManager.max_lap)
            {
                raceManager.Ranking(PlayerID);
                SendReport();
            }
        }

    }

    public void SendReport()
    {
        // ranksend stops any further lap counting; the position display is hidden and the AI takes
        // over driving.
        ranksend = true;
        positionText.transform.localScale = Vector3.zero;
        gameObject.GetComponent<QuickUserControl>().enabled = false;
        gameObject.GetComponent<QuickAIControl>().enabled = true;
    }
}
