using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Moves the car by translating and rotating its transform each Move call; speed is in units per
/// second and is scaled by deltaTime only when applied.
/// </summary>
public class CarCustomScript : MonoBehaviour {
    public float speed, MaxSpeed, accelrationValue, deaccelrationValue,brakeValue,handBrakeValue, normalsteeringsensitivity, powerBrakeSteeringSensitivity;
    float steeringSensitivity;
    public GameObject[] wheelTransform, skidObject; //getting transform of the wheel model components
    float rotation;
    float smoothTime = 0.04f;
    bool hbrake,hitObstacle, hitObstacleAI;
    public GameObject hand;
    public bool AIcar;
    float vel = 0.1f;
    float m_SteerAngle;
    AudioSource Saudio;
    public AudioSource audiocrash;
    public AudioClip[] crash;
    public AudioSource audiobrake;
    public Text speedText;
    public int carcurrspeed;
    void Start() {
        steeringSensitivity = normalsteeringsensitivity;
        Saudio = GetComponent<AudioSource>();
    }
    void OnCollisionEnter(Collision other) {
        if (other.gameObject.layer == 8) //obstacle layer
        {
            hitObstacle = true;
            if (!AIcar)
            {
                // Random.Range with ints excludes the upper bound, so indexes 0 to 2 are picked
                // and crash needs at least three clips.
                audiocrash.PlayOneShot(crash[Random.Range(0, 3)]);
            }
        }
        if (other.gameObject.layer == 10) //ai layer
        {
            hitObstacleAI = true;
            if (!AIcar)
            {
                audiocrash.PlayOneShot(crash[Random.Range(0, 3)]);
            }
        }
        if (AIcar && other.gameObject.layer == 9) //useCar layer
        {
            hitObstacleAI = true;
            if (!AIcar)
            {
                audiocrash.PlayOneShot(crash[Random.Range(0, 3)]);
            }
        }
    }
    public void Move(float accel, float steering, bool handbrake) { //method to handle user input and for applying it on user car
        if (accel > 0 && !hbrake) { //if the user presses Up key on input or picking up the speed for AI cars
            // Gain shrinks as speed rises. With MaxSpeed 100 and accelrationValue 1: below 20 adds
            // 1, 40 to 60 adds 0.4, 80 to 100 adds 0.1. Nothing is added at or above MaxSpeed, but
            // one step can overshoot it.
            if (speed < MaxSpeed * 0.2f)
                speed += accelrationValue;
            else if (speed < MaxSpeed * 0.4f)
                speed += accelrationValue * 0.6f;
            else if (speed < MaxSpeed * 0.6f)
                speed += accelrationValue * 0.4f;
            else if (speed < MaxSpeed * 0.8f)
                speed += accelrationValue * 0.2f;
            else if (speed < MaxSpeed) //Post 80% of the MaxSpeed
                speed += accelrationValue * 0.1f;
        }
        else if (accel < 0 && !hbrake) {  //if the user presses Down key on input or braking for AI cars
            // Braking can carry speed below zero, and reverse then keeps growing until it passes
            // -5.
            if (speed >= 0)
                speed -= brakeValue;
            else if (speed >= -5 && speed < 0)
                speed -= accelrationValue;
        }
        else
        {
            if (speed > 0)
            {
                speed -= deaccelrationValue;  //autobrake for users
                // Snapping to zero stops speed from bouncing around zero when the step is larger
                // than what is left.
                if (speed < 0.3f)
                {
                    speed = 0;
                }
            }
            else if (speed < 0)
            {
                speed += deaccelrationValue;  // autobrak for reverse
                if (speed > -0.3f)
                {
                    speed = 0;
                }
            }
        }
        if (hitObstacle) //if car hit the obstacle then reduce speed by 35%
        {
            // One hit cuts speed once, e.g. 40 becomes 26, because the flag is cleared here.
            speed = speed - (speed * 35 / 100);
            hitObstacle = false;
        }
        float tempSpeed = speed;                                //Holding in tempority the actual speed
        // Indexes 0 to 3 are spun and 4 and 5 are steered, so wheelTransform needs at least six
        // entries.
        Transform lwheel = wheelTransform[4].transform;                       //accessing the front wheel object from the rigged car
        Quaternion rot = Quaternion.Euler(0, Mathf.Clamp(steering * steeringSensitivity / 2, -30, 30), 0);
        wheelTransform[5].transform.localRotation = rot;
        lwheel.localRotation = rot;
        hand.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -Mathf.Clamp(steering * steeringSensitivity, -45, 45)));
        if (tempSpeed != 0) {
            rotation = steering * steeringSensitivity;
            // Flipped so the car turns the other way when reversing.
            if (tempSpeed < 0)
                rotation = -rotation;
        }
        for (int i = 0; i < 4; i++) {
            // Three degrees per unit of speed on every frame.
            wheelTransform[i].transform.Rotate(3 * tempSpeed, 0, 0);          //rotating wheels according to the speed
        }
        tempSpeed *= Time.deltaTime;
        rotation *= Time.deltaTime;
        transform.Translate(0, 0, tempSpeed);       //using tempSpeed to access speed without changing user speed
        transform.Rotate(0, rotation, 0);           //rotating the the main GameObject container to move everything else
        // hbrake blocks throttle and brake on the next Move call. The 0.9 check also zeroes any
        // reverse speed.
        if (handbrake == true) { 
            steeringSensitivity = powerBrakeSteeringSensitivity;  //changing to power brake Steering Sensitivity
            hbrake = true;
            if (speed > 0)
            {
                SkidAudio();
                speed =speed- handBrakeValue;
                 
            }
            if (speed < 0.9f)
            {
                audiobrake.enabled = false;
                SkidDown();
                speed = 0;
            }
        }
        else {
            audiobrake.enabled = false;
            SkidDown();
            steeringSensitivity = normalsteeringsensitivity;  //changing back to original Steering Sensitivity
            hbrake = false;
        }
        // Only feeds the skid check below. With the 45 factor, tilt past about 0.89 either way at
        // speed over 10 plays the skid.
        steering = Mathf.SmoothDamp(steering, Input.acceleration.x, ref vel, smoothTime);
        steering = Mathf.Clamp(steering, -1, 1);
        m_SteerAngle = steering * 45;
        if (Mathf.Abs(m_SteerAngle)>40 && speed>10)
        {
            SkidAudio();
        }
        // With MaxSpeed 100, speed 45 gives 5 / 100 + 1 = 1.05. Pitch climbs and drops back every
        // 20 units.
        Saudio.pitch = Mathf.Clamp(((Mathf.Abs(speed) % 20) / MaxSpeed) + 1, 1f, 2f);       //Auto adjust engine sound
        // Shown speed, truncated: speed 30 shows 100.
        carcurrspeed = (int)Mathf.Abs((speed * 10) / 3);
        if (!AIcar) {
            speedText.text = "" + carcurrspeed;
        }
    }
    /// <summary>
    /// Skid marks and sound are only turned on for the player car.
    /// </summary>
    void SkidAudio() {
        if (!AIcar)
        {
            audiobrake.enabled = true;
            SkidUp();
        }
    }
    void SkidUp() {
        skidObject[0].SetActive(true);
        skidObject[1].SetActive(true);
    }
   void SkidDown() {
        if (!AIcar)
        {
            skidObject[0].SetActive(false);
            skidObject[1].SetActive(false);
        }
    }
}
