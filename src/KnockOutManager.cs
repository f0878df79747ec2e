/*
 * Runs one knockout race scene. On start it loads the chosen car's tuning from PlayerPrefs and
 * fills the prize table; a tap then starts a timed countdown that enables the player and AI car
 * controllers and fades the theme music back in. Each lapfinishrecord call compares every
 * remaining car's lap count with the lap just finished and removes a lone laggard, compacting
 * knockoutcar so the live cars fill its front slots. Ranking then shows the leaderboard and passes
 * the lap number to CalculateScore, which turns it into a placing, a prize and saved progress.
 */
using UnityEngine;
using UnityEngine.UI;

public class KnockOutManager : MonoBehaviour {
	public GameObject[] Cam;
	public GameObject tapToStart;
	public GameObject pauseObj;
	public GameObject prizeMoneyObj;
	public Image StartUpCountImage;
	public Sprite[] startupsprite;
	public GameObject mycar;
	public GameObject[] cars;
	private AudioSource ThemeAudio;
	private AudioSource GameAudio;
	/// <summary>
	/// Countdown step flags: start1, start2, start3 and startgo are each set once, so each step's
	/// action fires only on the first frame the timer reaches its second.
	/// </summary>
	private bool tapToStartStatus,musicSlow,musicplay,start,start1,start2,start3,startgo;
	public AudioClip startUpClip;
	public Button CamButton,PauseButton,controllerButton;
	/// <summary>
	/// Seconds since the tap, accumulated by startUpCounting and compared as whole seconds.
	/// </summary>
	private float n=0;
	public CarCustomScript carScript;
	public UserCarControlKnockout userCar;
	
	public int max_lap;
	public int max_player;
	public Text resultText,prizeMoneyText;
	public Text[] prizeMoneyFirstText;
	public GameObject leaderboard;
	private int rank = 0;
	public GameObject positionText;
	private int lvl;
	public int Level_Count;
	int prizeMoney;

	//LevelStatus
	private int levelstatus;
	/// <summary>
	/// PlayerPrefs key for this level's status, read into levelstatus; CalculateScore raises it to
	/// 2, 3 or 4 for a 3rd, 2nd or 1st place.
	/// </summary>
	public string levelSatusName;
	public string nextlevelSatusName;

	//KnockOutPlayers
	public GameObject[] knockoutcar;
	/// <summary>
	/// Scratch values for lapfinishrecord, zeroed at the end of every call so each lap is counted
	/// from zero.
	/// </summary>
	int laggards=0;
	int knockCar=0;
	void Start () {
		// Pause sets timeScale to 0 and it persists across scene loads, so a restart from the
		// pause menu would otherwise stay frozen.
		Time.timeScale = 1;
		lvl = PlayerPrefs.GetInt("Level");
		levelstatus = PlayerPrefs.GetInt(levelSatusName);
		ThemeAudio = GameObject.FindGameObjectWithTag("ThemeSong").GetComponent<AudioSource>();
		GameAudio = GetComponent<AudioSource>();
		GetCarValue(PlayerPrefs.GetInt ("mycar"));
		// Hidden by zero scale until the countdown reaches go.
		positionText.transform.localScale = new Vector3(0,0,0);
		prizeMoneyMethod();
	}

	void prizeMoneyMethod()
	{
		// Slots 0 to 2 show the 1st, 2nd and 3rd prizes, halved once levelstatus shows that
		// placing was already earned, matching CalculateScore; Level_Count 2 with status 4 shows
		// 3*(2*500) = 3000 instead of 6000.
		if (levelstatus >= 4)
						prizeMoneyFirstText[0].text = "" +3*(Level_Count*500);
				else
						prizeMoneyFirstText[0].text = "" +3*(Level_Count*1000);
		if (levelstatus >= 3)
			prizeMoneyFirstText[1].text = "" + 2*(Level_Count*500);
				else
			prizeMoneyFirstText[1].text = "" + 2*(Level_Count*1000);
		if (levelstatus >= 2)
			prizeMoneyFirstText[2].text = "" + (Level_Count*500);
		else
			prizeMoneyFirstText[2].text = "" + (Level_Count*1000);
	}

	public void GetCarValue(int i)
	{
	  // Every case derives the same way: handbrake is brake plus 0.1 and power-brake steering is
	  // handling plus 40, so brake 0.5 gives handbrake 0.6. An index outside 0 to 4 leaves
	  // carScript unchanged.
	  switch (i)
	  {
	    case 0:
	      carScript.MaxSpeed =PlayerPrefs.GetFloat("DodgeSpeed");
	      carScript.accelrationValue = PlayerPrefs.GetFloat("DodgeAccel");
	      // Halves whatever value carScript already holds, so each call halves it again.
	      carScript.deaccelrationValue = carScript.deaccelrationValue/2;
	      carScript.brakeValue =  PlayerPrefs.GetFloat("DodgeBrake");
	      carScript.handBrakeValue = carScript.brakeValue + 0.1f;
	      carScript.normalsteeringsensitivity = PlayerPrefs.GetFloat("DodgeHandling");
	      carScript.powerBrakeSteeringSensitivity = carScript.normalsteeringsensitivity + 40;
	      break;
	      
	    case 1:
	      carScript.MaxSpeed =PlayerPrefs.GetFloat("MustangSpeed");
	      carScript.accelrationValue = PlayerPrefs.GetFloat("MustangAccel");
	      carScript.deaccelrationValue = carScript.deaccelrationValue/2;
	      carScript.brakeValue =  PlayerPrefs.GetFloat("MustangBrake");
	      carScript.handBrakeValue = carScript.brakeValue + 0.1f;
	      carScript.normalsteeringsensitivity = PlayerPrefs.GetFloat("MustangHandling");
	      carScript.powerBrakeSteeringSensitivity = carScript.normalsteeringsensitivity + 40;
	      break;
	      
	    case 2:
	      carScript.MaxSpeed =PlayerPrefs.GetFloat("CamaroSpeed");
	      carScript.accelrationValue = PlayerPrefs.GetFloat("CamaroAccel");
	      carScript.deaccelrationValue = carScript.deaccelrationValue/2;
	      carScript.brakeValue =  PlayerPrefs.GetFloat("CamaroBrake");
	      carScript.handBrakeValue = carScript.brakeValue + 0.1f;
	      carScript.normalsteeringsensitivity = PlayerPrefs.GetFloat("CamaroHandling");
	      carScript.powerBrakeSteeringSensitivity = carScript.normalsteeringsensitivity + 40;
	      break;
	      
	    case 3:
	      carScript.MaxSpeed =PlayerPrefs.GetFloat("LambSpeed");
	      carScript.accelrationValue = PlayerPrefs.GetFloat("LambAccel");
	      carScript.deaccelrationValue = carScript.deaccelrationValue/2;
	      carScript.brakeValue =  PlayerPrefs.GetFloat("LambBrake");
	      carScript.handBrakeValue = carScript.brakeValue + 0.1f;
	      carScript.normalsteeringsensitivity = PlayerPrefs.GetFloat("LambHandling");
	      carScript.powerBrakeSteeringSensitivity = carScript.normalsteeringsensitivity + 40;
	      break;
	      
	    case 4:
	      carScript.MaxSpeed =PlayerPrefs.GetFloat("BuggatiSpeed");
	      carScript.accelrationValue = PlayerPrefs.GetFloat("BuggatiAccel");
	      carScript.deaccelrationValue = carScript.deaccelrationValue/2;
	      carScript.brakeValue =  PlayerPrefs.GetFloat("BuggatiBrake");
	      carScript.handBrakeValue = carScript.brakeValue + 0.1f;
	      carScript.normalsteeringsensitivity = PlayerPrefs.GetFloat("BuggatiHandling");
	      carScript.powerBrakeSteeringSensitivity = carScript.normalsteeringsensitivity + 40;
	      break;
	      
	  }
	}
	
	public void TapToSTartButton()
	{
		tapToStart.SetActive(false);
		start = true;
		CamButton.interactable =true;
		PauseButton.interactable=true;
		controllerButton.interactable=true;
		Cam[0].SetActive(false);
		Cam[1].SetActive(true);
		prizeMoneyObj.SetActive(false);
	}
	void startUpCounting() {
		if (start) {
			if (!start1) {
				start1 = true;
				GameAudio.PlayOneShot (startUpClip);
				StartUpCountImage.enabled = true;
			}

			// Sprites change at 1, 2 and 3 seconds; at 3 the cars are released, and at 4 the image
			// is hidden and counting stops.
			n += Time.deltaTime;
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
				RaceStart ();
				// Both flags together stop the fade-out and start the fade-in in SoundManaging.
				musicplay = true;
				musicSlow = true;
				positionText.transform.localScale = new Vector3(1,1,1);
			}
			if ((int)n >= 4) {
				StartUpCountImage.enabled = false;
				start = false;
				tapToStartStatus = false;
			}
		}
	}
	void RaceStart()
	{
		mycar.GetComponent<UserCarControlKnockout>().enabled=true;
		// Enables only the first five entries of cars.
		for(int i=0;i<5;i++)
		{
			cars[i].GetComponent<AICarControlKnockout>().enabled=true;
		}
	}
	
	void SoundManaging() {
		// The theme fades out at 0.1 volume per second from scene start until silent, then fades
		// in from go until it reaches 0.9.
		if (!musicSlow) {
		ThemeAudio.volume -= 0.1f * Time.deltaTime;
			if (ThemeAudio.volume <= 0) {
				musicSlow =true;
			}
		}
		if (musicplay) {
			ThemeAudio.volume += 0.1f * Time.deltaTime;
				if (ThemeAudio.volume >= 0.9f) {
					musicplay =false;
				}
		}
	}
	// Update is called once per frame
	void Update () {
		SoundManaging ();
		startUpCounting ();
	}
	public void Restart()
	{
		Application.LoadLevel(Application.loadedLevel);
	}
	public void pause()
	{
		Time.timeScale = 0;
		pauseObj.SetActive(true);
	}
	public void Resume()
	{
		Time.timeScale = 1;
		pauseObj.SetActive(false);
	}
	/// <summary>
	/// Pauses the race whenever the application is paused, so play does not continue in the
	/// background.
	/// </summary>
	void OnApplicationPause(bool p) {
	  if(p)
	  {
	    pause();
	  }
	}

	public void lapfinishrecord(int lapnum)
	{
			// Only the first max_player slots hold cars still in the race.
			for (int i = 0; i < max_player; i++) {
				if (knockoutcar [i].GetComponent<Knockouthelper>().lapCount < lapnum) {
					laggards++;

					if (laggards == 1)
						knockCar = i;
				}
			}
		// A car is knocked out only when exactly one car is behind; with none or several behind,
		// nobody leaves this lap.
		if (laggards == 1) {

			max_player = max_player - 1;
			// The player car is detected by its UserCarControlKnockout component and reports its
			// status; an AI car is disabled and hidden.
			if (knockoutcar [knockCar].GetComponent<UserCarControlKnockout> ()) {
				knockoutcar [knockCar].GetComponent<UserCarControlKnockout> ().enabled = false;
				userCar.SendMyStatus();
			}
			else
			{
				knockoutcar [knockCar].GetComponent<AICarControlKnockout> ().enabled = false;
				knockoutcar [knockCar].SetActive(false);
			}
			if (max_player + 1 == knockCar)
			{
				
			}
			else
			{
				// Shifts later cars down one slot over the removed one, so slots 0 to max_player-1
				// stay the live cars.
				for(int i=knockCar;i<max_player;i++)
				{
					knockoutcar[i]=knockoutcar[i+1];
				}
			}
			// laggards and knockCar are fields, so they must be cleared on every path or the next
			// lap's count would start from the old value.
			laggards=0;
			knockCar=0;

				} else {
			laggards=0;
			knockCar=0;
		}
	}
	
	/// <summary>
	/// The lap number is passed on as the placing for CalculateScore.
	/// </summary>
	public void Ranking(int lapNo)
	{
		leaderboard.SetActive (true);
		CalculateScore(lapNo);
	}
	public void GoHome()
	{
		PlayerPrefs.SetInt("Start",0);
		// GoHome and Next both load scene 1 and differ only in the Start value they save, 0 or 1.
		Application.LoadLevel(1);
	}
	public void Next()
	{
		PlayerPrefs.SetInt("Start",1);
		Application.LoadLevel(1);
	}
	
	public void CalculateScore(int rankNum)
	{
		// Values 3, 4 and 5 mean 3rd, 2nd and 1st; anything lower earns nothing and shows
		// KNOCKOUT.
		if (rankNum > 2) {
			// When the saved level is beyond Level_Count, progress is not advanced; otherwise the
			// next level is unlocked below.
			if(lvl > Level_Count)
			{

				if(rankNum == 3)
				{ 
					// A placing pays the full rate the first time it is reached and raises the
					// stored status; repeats pay half. Level_Count 3 at rank 4 gives 2*(3*1000) =
					// 6000 first, then 3000.
					if(levelstatus<2)
					{
						PlayerPrefs.SetInt (levelSatusName, 2);
						prizeMoney = Level_Count*1000;
					}
					else
					{
						prizeMoney = Level_Count*500;
					}

				}
				else if(rankNum == 4)
				{
					if(levelstatus<3)
					{
						PlayerPrefs.SetInt (levelSatusName, 3);	
						prizeMoney = 2*(Level_Count*1000);
					}
					else
					{
						prizeMoney = 2*(Level_Count*500);
					}
				}
				else if(rankNum == 5)
				{
					if(levelstatus<4)
					{
						PlayerPrefs.SetInt (levelSatusName, 4);	
						prizeMoney = 3*(Level_Count*1000);
					}
					else
					{
						prizeMoney = 3*(Level_Count*500);
					}
				}

			}
			else 
			{
				PlayerPrefs.SetInt ("Level", lvl + 1);
				PlayerPrefs.SetInt (nextlevelSatusName, 1);

				if(rankNum == 3)
				{ 
					if(levelstatus<2)
					{
						PlayerPrefs.SetInt (levelSatusName, 2);
						prizeMoney = Level_Count*1000;
					}
					else
					{
						prizeMoney = Level_Count*500;
					}
					
				}
				else if(rankNum == 4)
				{
					if(levelstatus<3)
					{
						PlayerPrefs.SetInt (levelSatusName, 3);	
						prizeMoney = 2*(Level_Count*1000);
					}
					else
					{
						prizeMoney = 2*(Level_Count*500);
					}
				}
				else if(rankNum == 5)
				{
					if(levelstatus<4)
					{
						PlayerPrefs.SetInt (levelSatusName, 4);	
						prizeMoney = 3*(Level_Count*1000);
					}
					else
					{
						prizeMoney = 3*(Level_Count*500);
					}
				}

			}
			// Only placing results add to the saved coin total.
			PlayerPrefs.SetInt ("coins", PlayerPrefs.GetInt ("coins") + prizeMoney);
		}

		else {
			prizeMoney = 0;
				}
		prizeMoneyText.text = "$" + prizeMoney;
		if (rankNum == 3) {
			resultText.text = "3rd";
		}
		else if(rankNum == 4)
		{
			resultText.text = "2nd";
		}
		else if(rankNum == 5)
		{
			resultText.text = "1st";
		}
		else
		{
			resultText.text = "KNOCKOUT";
		}
	}
}
