/*
 * Drives the player car in a tutorial with no laps or ranking. Update turns tilt, on-screen
 * buttons or keyboard into a CarCustomScript.Move call. It also updates a respawn point and
 * detects crashes, and Respawn puts the car back after two seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserControlTUT : MonoBehaviour
{
    bool handbrakestatus;
    float vertical;
    float horizontal;
    bool handbrake;

    float v_accel;       // Vertical Axis.
    float h_steering; // Horizontal Axis.


    public GameObject respawnPosition;
    /// <summary>
    /// Where Respawn places the car: the start position at first, then respawnPosition once the car
    /// has come within 35 units of it.
    /// </summary>
    public Vector3 respawPositionVec;

    /// <summary>
    /// Separate damping velocities keep steering and throttle smoothing independent.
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
    /// Used to force the handbrake during a long full-lock turn and to release it once afterwards.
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
        // Captured at Start, so a crash before reaching respawnPosition returns the car to where
        // it began.
        respawPositionVec = car.gameObject.transform.position;
    }

    // Mobile
    public void accelhold()
    {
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
        // control 1 selects buttons, 0 selects tilt; only read when mobile is set.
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
            // Tilt steering uses x acceleration times 1.5, smoothed over about 0.04 s.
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
            vertical = Input.GetAxis("Vertical");
            horizontal = Input.GetAxis("Horizontal");
            handbrake = Input.GetKey(KeyCode.Space);
        }


        // Full lock held beyond 0.7 s forces the handbrake; any gentler frame resets the timer.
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
            if (autoTurn)
            {
                autoTurn = false;
                handbrake = false;
            }
        }


        if (!noMove)
        {
            // vertical , horizontal,  Drift
            car.Move(vertical, horizontal, handbrake);
        }


        // The switch is one-way: once the car has been near respawnPosition, the saved point stays
        // there after it drives away.
        if (Vector3.Distance(transform.position, respawnPosition.transform.position) < 35)
        {
            respawPositionVec = respawnPosition.transform.position;
        }


        // Off
        float Z_Axis = transform.localEulerAngles.z;
        // Folds 0 to 360 degrees into signed values, so 330 becomes -30 and does not count as a
        // crash.
        Z_Axis = (Z_Axis > 180) ? Z_Axis - 360 : Z_Axis;

        float X_Axis = transform.localEulerAngles.x;
        X_Axis = (X_Axis > 180) ? X_Axis - 360 : X_Axis;

        // A crash is falling below y -5 or tilting past 30 degrees on x or z.
        if (transform.position.y < -5.0f || (int)Mathf.Abs(Z_Axis) > 30 || (int)Mathf.Abs(X_Axis) > 30)
        {
            if (!norespwan)
            {
                // norespwan limits this to one scheduled Respawn; the car is frozen while the
                // explosion plays.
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

        transform.position = respawPositionVec;

        // Identity rotation sets the car upright facing world +Z, whatever its heading before the
        // crash.
        transform.rotation = Quaternion.identity;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.GetComponent<FinishwithAI>())
        {
            // A FinishwithAI trigger hands the car to AIControlTUT and disables this script.
            gameObject.GetComponent<AIControlTUT>().enabled = true;
            gameObject.GetComponent<UserControlTUT>().enabled = false;
        }
    }
}
