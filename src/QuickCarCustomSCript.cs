/*
 * Moves a car by translating and rotating its transform directly, not by applying physics forces.
 * Move is called with accel, steering and handbrake input, updates a single speed value through
 * tiered acceleration, braking and coasting, then spins the wheels, steers the front wheels and
 * the hand model, and drives engine pitch and the speed text. Start picks the player's car body
 * and wheel set from a saved index; AI cars skip that step. OnCollisionEnter only sets flags, and
 * Move applies them on its next call.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuickCarCustomSCript : MonoBehaviour
{
    public float speed;
    public float MaxSpeed;
    public float accelrationValue;
    public float deaccelrationValue;
    public float brakeValue;
    public float handBrakeValue;
    private float steeringSensitivity;
    public float normalsteeringsensitivity;
    public float powerBrakeSteeringSensitivity;
    public GameObject[] wheelTransform;
    public GameObject[] DodgeWheel;
    public GameObject[] MustangWheel;
    public GameObject[] CamaroWheel;
    public GameObject[] LambWheel;
    public GameObject[] BuggatiWheel;
    public GameObject[] choosedCar;
    float rotation;
    bool hbrake = false;
    bool hitObstacle = false;
    bool hitObstacleAI = false;
    public GameObject hand;
    public GameObject[] carhand;
    private float m_SteerAngle;
    float smoothTime = 0.04f;
    float vel = 0.1f;
    AudioSource Saudio;
    public AudioSource audiocrash;
    public AudioClip[] crash;
    public AudioSource audiobrake;
    public GameObject[] skidObject;
    public bool AIcar;
    public Text speedText;

    public int carcurrspeed;
    int carNumber;

    void Start()
    {
        if (AIcar)
        {

        }
        else
        {
            // This index is used directly for the cockpit camera, choosedCar and carhand, so each
            // of those arrays needs an entry at it; only the wheel switch below has a default.
            carNumber = PlayerPrefs.GetInt("mycar");
            GetComponent<QuickUserControl>().camObj[1] = GetComponent<QuickUserControl>().cockpitCam[carNumber];
            choosedCar[carNumber].SetActive(true);
            hand = carhand[carNumber];
            switch (carNumber)
            {
                case 0:
                    // Six wheels are copied: Move spins indices 0 to 3 and steers 4 and 5, so
                    // wheelTransform needs at least six slots.
                    for (int i = 0; i < 6; i++)
                    {
                        wheelTransform[i] = DodgeWheel[i];
                    }
                    break;
                case 1:
                    for (int i = 0; i < 6; i++)
                    {
                        wheelTransform[i] = MustangWheel[i];
                    }
                    break;
                case 2:
                    for (int i = 0; i < 6; i++)
                    {
                        wheelTransform[i] = CamaroWheel[i];
                    }
                    break;
                case 3:
                    for (int i = 0; i < 6; i++)
                    {
                        wheelTransform[i] = LambWheel[i];
                    }
                    break;
                case 4:
                    for (int i = 0; i < 6; i++)
                    {
                        wheelTransform[i] = BuggatiWheel[i];
                    }
                    break;
                default:
                    for (int i = 0; i < 6; i++)
                    {
                        wheelTransform[i] = DodgeWheel[i];
                    }
                    break;
            }
        }
        steeringSensitivity = normalsteeringsensitivity;
        // Saudio is the engine source whose pitch Move sets on every call.
        Saudio = GetComponent<AudioSource>();
    }

    void OnCollisionEnter(Collision other)
    {
        // A layer 8 hit sets hitObstacle, and the next Move call cuts speed by 35%. Random.Range
        // with int bounds excludes 3, so crash needs at least three clips.
        if (other.gameObject.layer == 8)
        {
            hitObstacle = true;
            if (!AIcar)
            {
                audiocrash.PlayOneShot(crash[Random.Range(0, 3)]);
            }
        }
        if (other.gameObject.layer == 10)
        {
            hitObstacleAI = true;
            if (!AIcar)
            {
                audiocrash.PlayOneShot(crash[Random.Range(0, 3)]);
            }
        }
        if (AIcar && other.gameObject.layer == 9)
        {
            hitObstacleAI = true;
            if (!AIcar)
            {
                audiocrash.PlayOneShot(crash[Random.Range(0, 3)]);
            }
        }
    }

    public void Move(float accel, float steering, bool handbrake)
    {
        // hbrake holds the previous call's handbrake state, so holding the handbrake blocks
        // throttle and braking on the next call. With MaxSpeed 100 and accelrationValue 1, the
        // step is 1 below 20, 0.6 below 40, 0.4 below 60, 0.2 below 80 and 0.1 below 100. Speed
        // can end slightly above MaxSpeed, for example 99.95 + 0.1.
        if (accel > 0 && hbrake == false)
        {
            if (speed < MaxSpeed * 0.2f)
            {
                speed += accelrationValue;
            }
            else if (speed < MaxSpeed * 0.4f)
            {
                speed += (accelrationValue * 0.6f);
            }
            else if (speed < MaxSpeed * 0.6f)
            {
                speed += (accelrationValue * 0.4f);
            }
            else if (speed < MaxSpeed * 0.8f)
            {
                speed += (accelrationValue * 0.2f);
            }
            else if (speed < MaxSpeed * 1f)
            {
                speed += (accelrationValue * 0.1f);
            }
        }
        else if (accel < 0 && hbrake == false)
        {
            // Braking at zero or forward speed subtracts brakeValue. Once speed is negative,
            // reverse only grows while speed is at least -5, so it stops one step past -5.
            if (speed >= 0)
            {
                speed -= brakeValue;
            }
            else if (speed >= -5 && speed < 0)
            {
                speed -= accelrationValue;
            }

        }
        else if (speed > 0)
        {
            // With no input, speed coasts toward zero and snaps to 0 below 0.3, so it doesn't flip
            // around zero. The negative branch below mirrors this.
            speed -= deaccelrationValue;
            if (speed < 0.3f)
            {
                speed = 0.0f;
            }
        }
        else if (speed < 0)
        {
            speed += deaccelrationValue;
            if (speed > -0.3f)
            {
                speed = 0.0f;
            }
        }


        if (hitObstacle == true)
        {
            // For example, a speed of 20 becomes 13.
            float hitSpeedSub = speed * 0.35f;
            speed = (speed - hitSpeedSub);
            hitObstacle = false;
        }


        float finalSpeed = speed;
        Transform wheel = wheelTransform[4].transform;
        // The front wheels get half the steering, clamped to ±30 degrees. The hand below gets the
        // full value, clamped to ±45 and negated about z.
        Quaternion stableWheelRatation = Quaternion.Euler(0,
           Mathf.Clamp((steering * steeringSensitivity) / 2, -30, 30), 0);
        wheelTransform[5].transform.localRotation = stableWheelRatation;
        wheel.localRotation = stableWheelRatation;

        hand.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -Mathf.Clamp(steering * steeringSensitivity, -45f, 45f)));
        // At zero speed, rotation keeps last call's value, which is already scaled by deltaTime.
        // It is then scaled again, so any leftover turn quickly dies out.
        if (finalSpeed != 0)
        {
            rotation = (steering * steeringSensitivity);
            if (finalSpeed < 0)
            {
                // When reversing, yaw is flipped so the car turns the way a reversing car would.
                rotation = -rotation;
            }
        }

        for (int i = 0; i < 4; i++)
        {
            // Wheel spin uses the unscaled speed, so spin per call does not depend on frame time.
            wheelTransform[i].transform.Rotate(3 * finalSpeed, 0, 0);
        }
        // Speed is in units per second. It is scaled here only for the translation and yaw.
        finalSpeed = finalSpeed * Time.deltaTime;
        rotation = rotation * Time.deltaTime;

        transform.Translate(0, 0, finalSpeed);
        transform.Rotate(0, rotation, 0);

        if (handbrake == true)
        {
            steeringSensitivity = powerBrakeSteeringSensitivity;
            hbrake = true;
            if (speed > 0)
            {
                SkidAudio();
                speed -= handBrakeValue;
            }
            // This also covers any negative speed, so holding the handbrake while reversing sets
            // speed to 0.
            if (speed < 0.9f)
            {
                audiobrake.enabled = false;
                SkidDown();
                speed = 0;
            }
        }
        else
        {
            audiobrake.enabled = false;
            SkidDown();
            steeringSensitivity = normalsteeringsensitivity;
            hbrake = false;
        }

        // The steering argument is replaced by smoothed device tilt, and here it is used only for
        // the skid check. vel carries the SmoothDamp velocity between calls.
        steering = Mathf.SmoothDamp(steering, Input.acceleration.x, ref vel, smoothTime);
        steering = Mathf.Clamp(steering, -1, 1);

        m_SteerAngle = steering * 45f;
        // 40 of 45 degrees means a tilt above about 0.89.
        if (Mathf.Abs(m_SteerAngle) > 40 && speed > 10)
        {
            SkidAudio();
        }
        // For example, speed 25 with MaxSpeed 100 gives 25 % 20 = 5, then 5 / 100 = 0.05, so pitch
        // is 1.05. Pitch repeats every 20 units of speed.
        Saudio.pitch = Mathf.Clamp(Mathf.Abs(speed) % 20 / MaxSpeed + 1, 1, 2);
        // For example, speed 30 shows 100.
        carcurrspeed = (int)(Mathf.Abs(speed * 10) / 3);
        if (!AIcar)
        {
            speedText.text = "" + carcurrspeed;
        }
    }

    /// <summary>
    /// Skid sound and skid objects turn on only for the player car.
    /// </summary>
    void SkidAudio()
    {
        if (!AIcar)
        {
            audiobrake.enabled = true;
            SkidUp();
        }
    }

    void SkidUp()
    {
        skidObject[0].SetActive(true);
        skidObject[1].SetActive(true);
    }

    void SkidDown()
    {
        if (!AIcar)
        {
            skidObject[0].SetActive(false);
            skidObject[1].SetActive(false);
        }
    }
}
