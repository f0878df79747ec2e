/*
 * Runs one quick race from countdown to payout. Start applies the chosen car's saved stats to the
 * car script and resets the leaderboard. TapToSTartButton arms a countdown that Update advances
 * every frame, alongside the theme-music fade. At three seconds RaceStart enables the player and
 * AI controllers. Each finisher is reported through Ranking, which fills the leaderboard in
 * arrival order; when the player (index 0) finishes, CalculateScore adds coins for the player's
 * position.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class QuickRacemanger : MonoBehaviour {

	/// <summary>
	/// Index 0 is the camera shown before the race; index 1 is switched on when the player taps to
	/// start.
	/// </summary>
	public GameObject [] Cam;
	public GameObject tapToStart;
	public GameObject pauseObj;
    public GameObject prizeMoneyObj;

	public Image StartUpCountImage;
	public Sprite[] startupsprite;

	public GameObject mycar;
	public GameObject [] cars;
	AudioSource ThemeAudio;
	AudioSource GameAudio;
	bool tapToStartStatus;
	bool musicSlow,musicplay;
	/// <summary>
	/// start gates the countdown, and start1, start2, start3 and startgo each let one countdown
	/// step fire exactly once.
	/// </summary>
	bool start, start1,start2,start3,startgo;
	public AudioClip startUpClip;
	public Button CamButton,PauseButton,controllerButton;
	/// <summary>
	/// Seconds since the countdown began, summed from Time.deltaTime; its integer part selects the
	/// countdown step.
	/// </summary>
	float n;
    public QuickCarCustomSCript carScript;
    public QuickUserControl userCar;


    public int max_lap;
    public string[] playersname;
    /// <summary>
    /// Leaderboard slots in finishing order; Start and Ranking index it up to max_player - 1, so it
    /// needs at least max_player entries.
    /// </summary>
    public string[] ranking;
    public int max_player;
    public Text[] nametext;
    public GameObject leaderboard;
    /// <summary>
    /// Count of cars finished so far, which is also the 1-based position given to the next
    /// finisher.
    /// </summary>
    int rank;

    public GameObject positionText;


    //Score
    public int Level_Count;
    int prizeMoney;
    public Text[] prizeMoneyText;
    public Text[] prizeMoneyFirstText;
    int lvl;

	// Use this for initialization
	void Start () {
		// Resets the time scale in case the scene was entered while paused.
		Time.timeScale = 1;
		ThemeAudio = GameObject.FindGameObjectWithTag ("ThemeSong").GetComponent<AudioSource> ();
        GameAudio = GetComponent<AudioSource>();
        // The index saved under "mycar" selects which stored stats are applied; an index outside
        // 0–4 leaves the car script unchanged.
        GetCarValue(PlayerPrefs.GetInt("mycar"));
        

        for (int i = 0; i < max_player; i++)
        {
            // Every slot shows this placeholder until a car finishes into it.
            ranking[i] = "On Race!";
        }

        // Scaling to zero hides the position display until the countdown reaches go.
        positionText.transform.localScale = Vector3.zero;
        prizeMoneyMethod();
    }

    void prizeMoneyMethod()
    {
        // Shows the three prize tiers before the race, each a multiple of Level_Count * 500; for
        // example, Level_Count 2 shows 3000, 2000 and 1000.
        prizeMoneyFirstText[0].text = "" + (3 * (Level_Count * 500));
        prizeMoneyFirstText[1].text = "" + (2 * (Level_Count * 500));
        prizeMoneyFirstText[2].text = "" + (Level_Count * 500);
    }


	/// <summary>
	/// Each case reads speed, acceleration, brake and handling under its own key prefix, and
	/// PlayerPrefs returns 0 for keys never saved. Handbrake is set to brake + 0.1 and power-brake
	/// steering to handling + 40, so handling 30 gives 70. Deceleration is halved from the value
	/// the car script already holds, so calling this twice leaves a quarter.
	/// </summary>
	public void GetCarValue(int i)
	{
		switch (i) {
            
        case 0:
                carScript.MaxSpeed = PlayerPrefs.GetFloat("DodgeSpeed");
                carScript.accelrationValue = PlayerPrefs.GetFloat("DodgeAccel");
                carScript.deaccelrationValue = carScript.deaccelrationValue / 2;
                carScript.brakeValue = PlayerPrefs.GetFloat("DodgeBrake");
                carScript.handBrakeValue = carScript.brakeValue + 0.1f;
                carScript.normalsteeringsensitivity = PlayerPrefs.GetFloat("DodgeHandling");
                carScript.powerBrakeSteeringSensitivity = carScript.normalsteeringsensitivity + 40;
                break;
            case 1:
                carScript.MaxSpeed = PlayerPrefs.GetFloat("MustangSpeed");
                carScript.accelrationValue = PlayerPrefs.GetFloat("MustangAccel");
                carScript.deaccelrationValue = carScript.deaccelrationValue / 2;
                carScript.brakeValue = PlayerPrefs.GetFloat("MustangBrake");
                carScript.handBrakeValue = carScript.brakeValue + 0.1f;
                carScript.normalsteeringsensitivity = PlayerPrefs.GetFloat("MustangHandling");
                carScript.powerBrakeSteeringSensitivity = carScript.normalsteeringsensitivity + 40;
                break;
            case 2:
                carScript.MaxSpeed = PlayerPrefs.GetFloat("CamaroSpeed");
                carScript.accelrationValue = PlayerPrefs.GetFloat("CamaroAccel");
                carScript.deaccelrationValue = carScript.deaccelrationValue / 2;
                carScript.brakeValue = PlayerPrefs.GetFloat("CamaroBrake");
                carScript.handBrakeValue = carScript.brakeValue + 0.1f;
                carScript.normalsteeringsensitivity = PlayerPrefs.GetFloat("CamaroHandling");
                carScript.powerBrakeSteeringSensitivity = carScript.normalsteeringsensitivity + 40;
                break;
            case 3:
                carScript.MaxSpeed = PlayerPrefs.GetFloat("LambSpeed");
                carScript.accelrationValue = PlayerPrefs.GetFloat("LambAccel");
                carScript.deaccelrationValue = carScript.deaccelrationValue / 2;
                carScript.brakeValue = PlayerPrefs.GetFloat("LambBrake");
                carScript.handBrakeValue = carScript.brakeValue + 0.1f;
                carScript.normalsteeringsensitivity = PlayerPrefs.GetFloat("LambHandling");
                carScript.powerBrakeSteeringSensitivity = carScript.normalsteeringsensitivity + 40;
                break;
            case 4:
                carScript.MaxSpeed = PlayerPrefs.GetFloat("BuggatiSpeed");
                carScript.accelrationValue = PlayerPrefs.GetFloat("BuggatiAccel");
                carScript.deaccelrationValue = carScript.deaccelrationValue / 2;
                carScript.brakeValue = PlayerPrefs.GetFloat("BuggatiBrake");
                carScript.handBrakeValue = carScript.brakeValue + 0.1f;
                carScript.normalsteeringsensitivity = PlayerPrefs.GetFloat("BuggatiHandling");
                carScript.powerBrakeSteeringSensitivity = carScript.normalsteeringsensitivity + 40;
                break;
            default:
                break;
         }
       
    }


	//TaptoSTart_Button
	public void TapToSTartButton()
	{
		// Setting start lets startUpCounting run its countdown from the next Update.
		tapToStart.SetActive (false);
		start = true;
        CamButton.interactable = true;
        PauseButton.interactable = true;
        controllerButton.interactable = true;


        // Switches from the pre-race camera to the race camera.
        Cam[0].SetActive(false);
        Cam[1].SetActive(true);

        prizeMoneyObj.SetActive(false);
    }

	/// <summary>
	/// Called every frame from Update. For example, at n = 2.4, (int)n is 2, so the second sprite
	/// shows; the flags keep each step from repeating on later frames.
	/// </summary>
	void startUpCounting()
	{
		if (start) {
			if (!start1) {
				start1 = true;
				// Runs only on the first countdown frame: it plays the start sound and shows the
				// countdown image.
				GameAudio.PlayOneShot (startUpClip);
				StartUpCountImage.enabled = true;
			}

			n = n + Time.deltaTime;

			if ((int)n >= 1 && !start2) {
				start2 = true;
			StartUpCountImage.overrideSprite = startupsprite [0];
			}
			if ((int)n >= 2 && !start3) {
				start3 = true;
			StartUpCountImage.overrideSprite = startupsprite [1];
			}
			if ((int)n >= 3 && !startgo) {
				startgo = true;
			StartUpCountImage.overrideSprite = startupsprite [2];
				// At go, setting musicSlow ends the fade-out and musicplay starts fading the theme
				// back in.
				RaceStart ();
				musicplay = true;
				musicSlow = true;
                positionText.transform.localScale = Vector3.one;
            }

			// One second after go, the image is hidden and the countdown stops because start is
			// cleared.
			if ((int)n >= 4) {
				StartUpCountImage.enabled = false;
				start = false;
				tapToStartStatus = false;
			}
		}
	}

	void RaceStart()
	{
		mycar.GetComponent<QuickUserControl> ().enabled = true;
		// The player counts as one of max_player, so AI is enabled on cars[0] through
		// cars[max_player - 2].
		for (int i = 0; i < max_player-1; i++) {
			cars [i].GetComponent<QuickAIControl> ().enabled = true;
		}
	}

	void SoundManaging()
	{
			// The theme fades out at 0.1 volume per second (about ten seconds from full volume)
			// until it is silent or go arrives, then fades in until it reaches 0.9.
			if (!musicSlow) {
				ThemeAudio.volume -= 0.1f * Time.deltaTime;
				if (ThemeAudio.volume <= 0) {
					musicSlow = true;
				}
			}


			if (musicplay) {
				ThemeAudio.volume += 0.1f * Time.deltaTime;
				if (ThemeAudio.volume >= 0.9) {
					musicplay = false;
				}
			}

	}
	// Update is called once per frame
	void Update () 
	{

		// Sound runs before the countdown, so the music flags set at go take effect on the next
		// frame.
		SoundManaging ();

		startUpCounting ();
	}

	public void Restart()
	{ 
		// Reloads the scene that is currently loaded.
		Application.LoadLevel(Application.loadedLevel);
	}
	public void pause()
	{
		// A time scale of 0 makes Time.deltaTime zero, so the countdown and the music fades stop
		// as well.
		Time.timeScale = 0;
			pauseObj.SetActive (true);
	}

	public void Resume()
	{
		Time.timeScale = 1;
		pauseObj.SetActive (false);
	}

	void OnApplicationPause(bool p)
	{
		// Pauses when the app goes to the background; resuming needs the Resume button.
		if (p) {
			pause ();
		}
	}

    //Ranking Method
    public void Ranking(int i)
    {
        // Called once per finisher with its player index. rank increases first, so the first
        // finisher fills slot 0. Only when index 0 finishes is the leaderboard shown and the prize
        // computed for its position; all slots are redrawn on every call.
        rank++;
        ranking[rank - 1] = playersname[i];

        if (i == 0) {
            leaderboard.SetActive(true);
            CalculateScore(rank);
        }

        for (int a = 0; a < max_player; a++)
        {
            nametext[a].text = "" + ranking[a];
        }
    }
    //Go back to home
    public void GoHome()
    {
        // Clears the saved "Start" value and loads scene index 1; Next does the same.
        PlayerPrefs.SetInt("Start", 0);
        Application.LoadLevel(1);
    }
    public void Next() 
    {
        PlayerPrefs.SetInt("Start", 0);
        Application.LoadLevel(1);
      
    }

    //Score Count Display
    public void CalculateScore(int rankNum)
    {
        // Ranks 1–3 each earn (4 - rank) * Level_Count * 500, added to the saved "coins". For
        // example, rank 2 with Level_Count 3 earns 2 * 1500 = 3000; rank 4 or lower earns 0 and
        // leaves coins unchanged.
        prizeMoneyText[0].text = "" + (3 * (Level_Count * 500));
        prizeMoneyText[1].text = "" + (2 * (Level_Count * 500));
        prizeMoneyText[2].text = "" + (1 * (Level_Count * 500));

        if (rankNum < 4)
        {
            if (rankNum == 1)
            {
                prizeMoney = (4 - rankNum) * (Level_Count * 500);
            }

            else if (rankNum == 2)
            {
                prizeMoney = (4 - rankNum) * (Level_Count * 500);
            }

            else if (rankNum == 3)
            {
                prizeMoney = (4 - rankNum) * (Level_Count * 500);
            }

            PlayerPrefs.SetInt("coins", (PlayerPrefs.GetInt("coins") + prizeMoney));
        }
        else
        {
            prizeMoney = 0;
        }
    }
}
