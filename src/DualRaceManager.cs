/*
 * Runs one race scene: Start loads saved progress and applies the chosen car's saved stats to
 * carScript. The tap-to-start button sets a flag that Update's countdown reads, and the countdown
 * enables the player and AI control scripts at three seconds. Update also fades the theme music
 * down before the race and back up once it starts. Ranking is called as cars finish; it shows the
 * leaderboard and passes a rank to CalculateScore, which writes coins and level unlocks back to
 * PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;

public class DualRaceManager : MonoBehaviour {  //dual race manager class for managing the race
    public GameObject[] Cam; //ingame first and third camera
    public GameObject tapToStart, pauseObj, prizeMoneyObj;      
    public Image StartUpCountImage;             //start up countdown image
    public Sprite[] startupsprite;      //start up timer sprites
    public GameObject mycar;        // reference to main playerCar
    public GameObject[] cars;       // AI cars
    AudioSource ThemeAudio, GameAudio; //Theme music and race start up sound 
    /// <summary>
    /// The start1, start2, start3 and startgo flags each make one countdown step run only once,
    /// even though startUpCounting is polled every frame.
    /// </summary>
    bool tapToStartStatus, musicSlow, musicplay, start,start1,start2,start3,startgo;
    public AudioClip startUpClip;
    public Button CamButton, PauseButton, controllerButton;
    /// <summary>
    /// Seconds elapsed since the countdown began; only ever increases, so the countdown cannot
    /// restart without reloading the scene.
    /// </summary>
    float n;
    public CarCustomScript carScript;
    public UserControlDual userCar;
    public int max_lap; //number of laps
    public int max_player; //number of players max can be four
    public Text resulttext; //result text win or lose
    public GameObject leaderboard;
    int rank; //user rank
    public GameObject positionText; //rank 
    public int Level_Count;
    int prizeMoney;
    public Text prizeMoneyText,prizeMoneyFirstText; //prize money game
    int lvl, levelstatus;
    public string levelSatusName , nextlevelSatusName;
    void Start()
    {
        // Needed because pause sets timeScale to 0 and a scene reload does not reset it.
        Time.timeScale = 1;
        lvl = PlayerPrefs.GetInt("Level");
        levelstatus = PlayerPrefs.GetInt(levelSatusName);
        ThemeAudio = GameObject.FindGameObjectWithTag("ThemeSong").GetComponent<AudioSource>();
        GameAudio = GetComponent<AudioSource>();
        // Any index outside 0 to 4 leaves carScript with its inspector values.
        GetCarValue(PlayerPrefs.GetInt("mycar"));
        // Zero scale hides the position display until the countdown reaches three.
        positionText.transform.localScale = Vector3.zero;
        prizeMoneyMethod();
    }
    void prizeMoneyMethod()
    {
        prizeMoneyFirstText.text = "" + Level_Count * 1000; //setting text for winning money
    }
    public void GetCarValue(int i) // playerCar customization method
    {
        // Each case reads speed, acceleration, brake and handling from keys prefixed with the car
        // name, then derives the rest: handbrake is brake plus 0.1, and power-brake steering is
        // handling plus 40. For example, a saved brake of 0.5 gives a handbrake of 0.6.
        switch (i)
        {
            case 0://Dodge 
                carScript.MaxSpeed = PlayerPrefs.GetFloat("DodgeSpeed");
                carScript.accelrationValue = PlayerPrefs.GetFloat("DodgeAccel");
                // Halves the current value rather than setting it from storage, so each call
                // halves it again.
                carScript.deaccelrationValue = carScript.deaccelrationValue / 2;
                carScript.brakeValue = PlayerPrefs.GetFloat("DodgeBrake");
                carScript.handBrakeValue = carScript.brakeValue + 0.1f;
                carScript.normalsteeringsensitivity = PlayerPrefs.GetFloat("DodgeHandling");
                carScript.powerBrakeSteeringSensitivity = carScript.normalsteeringsensitivity + 40;
                break;
            case 1://Mustang 
                carScript.MaxSpeed = PlayerPrefs.GetFloat("MustangSpeed");
                carScript.accelrationValue = PlayerPrefs.GetFloat("MustangAccel");
                carScript.deaccelrationValue = carScript.deaccelrationValue / 2;
                carScript.brakeValue = PlayerPrefs.GetFloat("MustangBrake");
                carScript.handBrakeValue = carScript.brakeValue + 0.1f;
                carScript.normalsteeringsensitivity = PlayerPrefs.GetFloat("MustangHandling");
                carScript.powerBrakeSteeringSensitivity = carScript.normalsteeringsensitivity + 40;
                break;
            case 2://Camaro 
                carScript.MaxSpeed = PlayerPrefs.GetFloat("CamaroSpeed");
                carScript.accelrationValue = PlayerPrefs.GetFloat("CamaroAccel");
                carScript.deaccelrationValue = carScript.deaccelrationValue / 2;
                carScript.brakeValue = PlayerPrefs.GetFloat("CamaroBrake");
                carScript.handBrakeValue = carScript.brakeValue + 0.1f;
                carScript.normalsteeringsensitivity = PlayerPrefs.GetFloat("CamaroHandling");
                carScript.powerBrakeSteeringSensitivity = carScript.normalsteeringsensitivity + 40;
                break;
            case 3://Lamb 
                carScript.MaxSpeed = PlayerPrefs.GetFloat("LambSpeed");
                carScript.accelrationValue = PlayerPrefs.GetFloat("LambAccel");
                carScript.deaccelrationValue = carScript.deaccelrationValue / 2;
                carScript.brakeValue = PlayerPrefs.GetFloat("LambBrake");
                carScript.handBrakeValue = carScript.brakeValue + 0.1f;
                carScript.normalsteeringsensitivity = PlayerPrefs.GetFloat("LambHandling");
                carScript.powerBrakeSteeringSensitivity = carScript.normalsteeringsensitivity + 40;
                break;
            case 4://Buggati 
                carScript.MaxSpeed = PlayerPrefs.GetFloat("BuggatiSpeed");
                carScript.accelrationValue = PlayerPrefs.GetFloat("BuggatiAccel");
                carScript.deaccelrationValue = carScript.deaccelrationValue / 2;
                carScript.brakeValue = PlayerPrefs.GetFloat("BuggatiBrake");
                carScript.handBrakeValue = carScript.brakeValue + 0.1f;
                carScript.normalsteeringsensitivity = PlayerPrefs.GetFloat("BuggatiHandling");
                carScript.powerBrakeSteeringSensitivity = carScript.normalsteeringsensitivity + 40;
                break;
        } 
        

    }
    /// <summary>
    /// Only sets start; the countdown itself advances in Update through startUpCounting.
    /// </summary>
    public void TapToSTartButton()
    {
        tapToStart.SetActive(false);
        start = true;
        CamButton.interactable = true;
        PauseButton.interactable = true;
        controllerButton.interactable = true;
        Cam[0].SetActive(false);
        Cam[1].SetActive(true);
        prizeMoneyObj.SetActive(false);
    }
    void startUpCounting()
    {
        if (start)
        {
            if (!start1)
            {
                start1 = true;
                GameAudio.PlayOneShot(startUpClip);
                StartUpCountImage.enabled = true;
            }
            
            // The whole-second checks below truncate n, so at n = 2.5, (int)n is 2 and the second
            // sprite shows.
            n += Time.deltaTime;
            if ((int)n >= 1 && !start2)
            {
                start2 = true;
                StartUpCountImage.overrideSprite = startupsprite[0];
            }
              if ((int)n >= 2 && !start3)
              {
                    start3 = true;
                    StartUpCountImage.overrideSprite = startupsprite[1];
              }
              // At three seconds the race begins and the theme music switches from fading down to
              // fading up.
              if ((int)n >= 3 && !startgo)
              {
                startgo = true;
                    StartUpCountImage.overrideSprite = startupsprite[2];
                    RaceStart();
                    musicplay = true;
                    musicSlow = true;
                    positionText.transform.localScale = Vector3.one;
              }
              // Clearing start stops all further counting, which leaves the last sprite hidden.
              if ((int)n >=4)
              {
                StartUpCountImage.enabled = false;
                    start = false;
                    tapToStartStatus = false;
              }
        }
    }
    void RaceStart() //method to start the race
    {
        mycar.GetComponent<UserControlDual>().enabled = true;             //turning ON the Input Script for userCar
        // Enables AI on max_player - 1 cars, so cars must hold at least that many entries; with
        // max_player 4 it touches cars[0] to cars[2].
        for (int i = 0; i < max_player-1; i++)
        {
            cars[i].GetComponent<AIControlDual>().enabled = true;   //turning ON the Input Script for AI Cars
        }
    }
    void SoundManaging() //controlling music
    {
        // musicSlow starts false, so the theme fades at 0.1 per second from scene load until it
        // reaches zero or the countdown sets the flag.
        if (!musicSlow)
        {
            ThemeAudio.volume -= 0.1f * Time.deltaTime;
            if (ThemeAudio.volume <= 0)
            {
                musicSlow = true;
            }
        }
        // Raises volume at 0.1 per second up to 0.9; with timeScale 0 during pause, deltaTime is 0
        // and fades freeze.
        if (musicplay)
        {
            ThemeAudio.volume += 0.1f * Time.deltaTime;
            if (ThemeAudio.volume >= 0.9f)
            {
                musicplay = false;
            }
        }
    }
    void Update()
    {
        SoundManaging();
        startUpCounting();
    }

    public void Restart() //restart game method
    {
        // Reloads the current scene, resetting every flag and the countdown.
        Application.LoadLevel(Application.loadedLevel);
    }
    public void pause() //pause game method
    {
        Time.timeScale = 0;
        pauseObj.SetActive(true);
    }
    public void Resume() //Resume game
    {
        Time.timeScale = 1;
        pauseObj.SetActive(false);
    }
    void OnApplicationPause(bool p)
    {
        // Only pauses when the app goes to the background; resuming is left to the Resume button.
        if (p)
        {
            pause();
        }
    }

  public void Ranking(int i) //checking the rank of the user at finishing position
    {
        // rank counts finishing calls in this scene, so the first call sees 1.
        rank++;
        // With i == 0 the rank is scored as is, so a first call wins; any other i adds 5, making
        // rankNum at least 6, which always takes the losing branch.
        if (i == 0)
        {
            leaderboard.SetActive(true);
            cars[0].GetComponent<AIControlDual>().ranksend = true;  //sending rank to leaderboard system from AI
            CalculateScore(rank);
        }
        else
        {
            leaderboard.SetActive(true);
            userCar.SendReport(); //sending rank to leaderboard system from user
            CalculateScore(rank+5);
        }
    }
    public void GoHome() //Going to home
    {
        // The "Start" key tells scene index 1 which state to open in: 0 here, 1 in Next.
        PlayerPrefs.SetInt("Start", 0);
        Application.LoadLevel(1);
    }
    public void Next() //Start the game again
    {
        PlayerPrefs.SetInt("Start", 1);
        Application.LoadLevel(1);
    }
    /// <summary>
    /// levelstatus is read once in Start, so writing status 4 here does not change the reward of a
    /// later call in the same scene.
    /// </summary>
    public void CalculateScore(int rankNum) //calculating money and update user availble money and status also to use it from other scenes
    {
        // This text is replaced in both branches below; it only matters if nothing overwrites it.
        if (levelstatus >= 4)
        {
            prizeMoneyText.text = "" + 3 * (Level_Count * 500);
        }
        else
        {
            prizeMoneyText.text = "" + 3 * (Level_Count * 1000);
        }
        if (rankNum == 1) //winning
        {
            if (lvl > Level_Count)
            {
                // A first win on this level pays 3 × Level_Count × 1000 and marks status 4; later
                // wins pay half. With Level_Count 2: 6000, then 3000.
                if (levelstatus < 4)
                {
                    PlayerPrefs.SetInt(levelSatusName, 4);
                    prizeMoney = 3 * (Level_Count * 1000);
            }
                else
                {
                    prizeMoney = 3 * (Level_Count * 500);
                }
            }
            else
            {
                PlayerPrefs.SetInt("Level", lvl + 1);
                PlayerPrefs.SetInt(nextlevelSatusName, 1);
                if (levelstatus < 4)
                {
                    PlayerPrefs.SetInt(levelSatusName, 4);
                    prizeMoney = 3 * (Level_Count * 1000);
            }
                else
                {
                    prizeMoney = 3 * (Level_Count * 500);
                }
            }
            // Adds to the stored coin total, so prize money carries across scenes.
            PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins") + prizeMoney);
            resulttext.text = "YOU WIN!";
            prizeMoneyText.text = "$" + prizeMoney;
        }
        else //losing
        {
            prizeMoney = 0;
            resulttext.text = "YOU LOSE!";
            prizeMoneyText.text = "$" + prizeMoney;
        }
    }
}
