/*
 * Runs one race scene. At Start it reads the saved level and this track's status from PlayerPrefs,
 * loads the chosen car's tuning into carScript, marks every ranking slot as still racing and fills
 * the prize table. After TapToSTartButton sets start, Update runs a countdown that swaps a sprite
 * each second and, at three seconds, enables every racer's controller and fades the theme music
 * back in. Ranking is called as cars finish; when index 0 finishes, CalculateScore pays coins and
 * saves progress.
 */
using UnityEngine;
using UnityEngine.UI;

public class RacemanagerMain : MonoBehaviour {

	public GameObject[] Cam;
	public GameObject tapToStart;

	public GameObject pauseObj;
	public GameObject prizeMoneyObj;

	public Image StartUpCountImage;
	public Sprite[] startupsprite;

	public GameObject mycar;

	public 	GameObject[] cars;

	private AudioSource ThemeAudio;
	private AudioSource GameAudio;

	/// <summary>
	/// While musicSlow is false the theme volume fades down; while musicplay is true it fades up
	/// toward 0.9.
	/// </summary>
	private bool tapToStartStatus,musicSlow,musicplay;
	/// <summary>
	/// start runs the countdown; the other four are one-shot latches so each countdown step fires
	/// on one frame only.
	/// </summary>
	private bool start,start1,start2,start3,startgo;

	public AudioClip startUpClip;

	public Button CamButton,PauseButton,controllerButton;

	/// <summary>
	/// Seconds since the countdown began, truncated to int to pick the countdown step.
	/// </summary>
	float n;

	public CarCustomScript carScript;
	public UserControl userCar;
	public int max_lap;
	public string[] playersname;

	public string[] ranking;

	public int max_player;

	public Text[] nametext;

	public GameObject leaderboard;

	/// <summary>
	/// Number of cars that have finished so far; the next finisher takes place rank + 1.
	/// </summary>
	int rank;

	public GameObject positionText;

	public int Level_Count;

	int prizeMoney;

	public Text[] prizeMoneyText;

	public Text[] prizeMoneyFirstText;

	int lvl;
	/// <summary>
	/// Saved marker for this track: 4 after a first place, 3 after a second, 2 after a third; the
	/// payout rules below read it.
	/// </summary>
	int levelstatus;

	public string levelSatusName,nextlevelSatusName;
	/////////////  START   /////////////
	void Start () {

		Time.timeScale = 1f;

		// lvl is compared with Level_Count in CalculateScore to decide whether this race unlocks
		// the next level.
		lvl = PlayerPrefs.GetInt ("Level");
		levelstatus = PlayerPrefs.GetInt (levelSatusName);


		ThemeAudio = GameObject.FindGameObjectWithTag ("ThemeSong").GetComponent<AudioSource> ();

		GameAudio=GetComponent<AudioSource>();
		GetCarValue (PlayerPrefs.GetInt("mycar"));

		// ranking and nametext need at least max_player entries; unfinished slots keep showing
		// this text.
		for (int i = 0; i < max_player; i++) {
			ranking [i] = "On Race!";
		}
		// Hidden until the countdown reaches go.
		positionText.transform.localScale = Vector3.zero;


		prizeMoneyMethod ();
	}

	/// <summary>
	/// Example with Level_Count 2 and levelstatus 0: 6000, 4000, 2000; once the status is 4 every
	/// place shows the half rate: 3000, 2000, 1000.
	/// </summary>
	void prizeMoneyMethod(){


		if (levelstatus >= 4) {
			prizeMoneyFirstText [0].text = "" + (3 * (Level_Count * 500));
		} else {
			prizeMoneyFirstText [0].text = "" + (3 * (Level_Count * 1000));


		}


		if (levelstatus >= 3) {
			prizeMoneyFirstText [1].text = "" + (2 * (Level_Count * 500));
		} else {
			prizeMoneyFirstText [1].text = "" + (2 * (Level_Count * 1000));

		}


		if (levelstatus >= 2) {
			prizeMoneyFirstText [2].text ="" + (1 * (Level_Count * 500));
		} else {
			prizeMoneyFirstText [2].text = "" + (1 * (Level_Count * 1000));

		}

	}


	void Update () {

		/// SOund managing;
		SoundManaging ();
		// Both read flags set elsewhere in this class, so they must run every frame.
		startUpCounting ();
		/// SOund managing;

	}
	/////////////  Updates   /////////////
	//////////// FUNTIONS ////////////

	public void Restart(){
		Application.LoadLevel (Application.loadedLevel);
	}

	public void pause(){
		// A timeScale of 0 also makes Time.deltaTime zero, so the countdown and music fades stop
		// until Resume.
		Time.timeScale = 0;
		pauseObj.SetActive (true);
	}

	public void Resume(){
		Time.timeScale = 1f;
		pauseObj.SetActive (false);
	}

	void OnApplicationPause(bool p){
		// p is true when the application loses focus, so the race pauses in the background.
		if (p) {
			pause ();
		}
	}

	//////////// FUNTIONS ////////////
	public void Ranking(int i){

		// rank is raised first, so the first finisher goes into ranking[0].
		rank++;

		ranking [rank-1] = playersname[i];

		// Only index 0 finishing opens the leaderboard and pays out, using its place.
		if (i == 0) {
			leaderboard.SetActive (true);
			CalculateScore (rank);
		}

		for (int j = 0; j < max_player; j++) {
			nametext [j].text = "" + ranking [j];
		}
	}
	public void GoHome(){

		PlayerPrefs.SetInt ("Start", 0);
		Application.LoadLevel (1);
	}

	public void Next(){

		PlayerPrefs.SetInt ("Start", 1);
		Application.LoadLevel (1);
	}

	/// <summary>
	/// Pays (4 - place) × Level_Count × 1000 the first time this placing or better is reached on
	/// the track, else × 500, and raises the saved status. Example with Level_Count 3: second place
	/// at status 0 saves 3 and pays 2 × 3000 = 6000; a later second place pays 3000. The status is
	/// never lowered.
	/// </summary>
	public void CalculateScore(int rankNum){		//1= Win, 2 = second, 3 = third

		if (levelstatus >= 4) {
			prizeMoneyText [0].text = "" + (3 * (Level_Count * 500));
		} else {
			prizeMoneyText [0].text = "" + (3 * (Level_Count * 1000));


		}


		if (levelstatus >= 3) {
			prizeMoneyText [1].text = "" + (2 * (Level_Count * 500));
		} else {
			prizeMoneyText [1].text = "" + (2 * (Level_Count * 1000));

		}


		if (levelstatus >= 2) {
			prizeMoneyText [2].text ="" + (1 * (Level_Count * 500));
		} else {
			prizeMoneyText [2].text = "" + (1 * (Level_Count * 1000));

		}



		if (rankNum < 4) {


			// Level already beyond this track means it was passed before, so only the status and
			// prize change.
			if (lvl > Level_Count) {
				if (rankNum == 1) {
					if (levelstatus < 4) {
						PlayerPrefs.SetInt (levelSatusName, 4);
						prizeMoney = (4 - rankNum) * (Level_Count * 1000);
					} else {
						prizeMoney = (4 - rankNum) * (Level_Count * 500);
					}
				} else if (rankNum == 2) {
					if (levelstatus < 3) {
						PlayerPrefs.SetInt (levelSatusName, 3);
						prizeMoney = (4 - rankNum) * (Level_Count * 1000);
					} else {
						prizeMoney = (4 - rankNum) * (Level_Count * 500);
					}
				} else if (rankNum == 3) {
					if (levelstatus < 2) {
						PlayerPrefs.SetInt (levelSatusName, 2);
						prizeMoney = (4 - rankNum) * (Level_Count * 1000);
					} else {
						prizeMoney = (4 - rankNum) * (Level_Count * 500);
					}
				}

			}
			else {
				// Any top-three finish on the newest track unlocks the next one.
				PlayerPrefs.SetInt ("Level", lvl + 1);
				PlayerPrefs.SetInt (nextlevelSatusName, 1);
				if (rankNum == 1) {
					if (levelstatus < 4) {
						PlayerPrefs.SetInt (levelSatusName, 4);
						prizeMoney = (4 - rankNum) * (Level_Count * 1000);
					} else {
						prizeMoney = (4 - rankNum) * (Level_Count * 500);
					}
				} else if (rankNum == 2) {
					if (levelstatus < 3) {
						PlayerPrefs.SetInt (levelSatusName, 3);
						prizeMoney = (4 - rankNum) * (Level_Count * 1000);
					} else {
						prizeMoney = (4 - rankNum) * (Level_Count * 500);
					}
				} else if (rankNum == 3) {
					if (levelstatus < 2) {
						PlayerPrefs.SetInt (levelSatusName, 2);
						prizeMoney = (4 - rankNum) * (Level_Count * 1000);
					} else {
						prizeMoney = (4 - rankNum) * (Level_Count * 500);
					}
				}
			}



			// Coins are added once per call, on top of the saved total.
			PlayerPrefs.SetInt ("coins", PlayerPrefs.GetInt ("coins") + prizeMoney);
		} else {
			// Fourth place or worse earns nothing and saves no progress.
			prizeMoney = 0;
		}
	}

	/////////////  FUNTIONS   /////////////

	public void GetCarValue(int i){

		switch (i) {
		case 0:
			carScript.MaxSpeed = PlayerPrefs.GetFloat ("DodgeSpeed");
			carScript.accelrationValue = PlayerPrefs.GetFloat ("DodgeAccel");
			carScript.deaccelrationValue = (carScript.deaccelrationValue / 2);
			carScript.brakeValue = PlayerPrefs.GetFloat ("DodgeBrake");
			carScript.handBrakeValue = carScript.brakeValue + 0.1f;
			carScript.normalsteeringsensitivity = PlayerPrefs.GetFloat ("DodgeHandling");
			carScript.powerBrakeSteeringSensitivity = carScript.normalsteeringsensitivity + 40;
			break;
		case 1:
		
			carScript.MaxSpeed = PlayerPrefs.GetFloat ("MustangSpeed");
			carScript.accelrationValue = PlayerPrefs.GetFloat ("MustangAccel");
			carScript.deaccelrationValue = (carScript.deaccelrationValue / 2);
			carScript.brakeValue = PlayerPrefs.GetFloat ("MustangBrake");
			carScript.handBrakeValue = carScript.brakeValue + 0.1f;
			carScript.normalsteeringsensitivity = PlayerPrefs.GetFloat ("MustangHandling");
			carScript.powerBrakeSteeringSensitivity = carScript.normalsteeringsensitivity + 40;
			break;

		case 2:
			carScript.MaxSpeed = PlayerPrefs.GetFloat ("CamaroSpeed");
			carScript.accelrationValue = PlayerPrefs.GetFloat ("CamaroAccel");
			carScript.deaccelrationValue = (carScript.deaccelrationValue / 2);
			carScript.brakeValue = PlayerPrefs.GetFloat ("CamaroBrake");
			carScript.handBrakeValue = carScript.brakeValue + 0.1f;
			carScript.normalsteeringsensitivity = PlayerPrefs.GetFloat ("CamaroHandling");
			carScript.powerBrakeSteeringSensitivity = carScript.normalsteeringsensitivity + 40;
			break;

		case 3:
			carScript.MaxSpeed = PlayerPrefs.GetFloat ("LambSpeed");
			carScript.accelrationValue = PlayerPrefs.GetFloat ("LambAccel");
			carScript.deaccelrationValue = (carScript.deaccelrationValue / 2);
			carScript.brakeValue = PlayerPrefs.GetFloat ("LambBrake");
			carScript.handBrakeValue = carScript.brakeValue + 0.1f;
			carScript.normalsteeringsensitivity = PlayerPrefs.GetFloat ("LambHandling");
			carScript.powerBrakeSteeringSensitivity = carScript.normalsteeringsensitivity + 40;
			break;

		case 4:
			carScript.MaxSpeed = PlayerPrefs.GetFloat ("BuggatiSpeed");
			carScript.accelrationValue = PlayerPrefs.GetFloat ("BuggatiAccel");
			carScript.deaccelrationValue = (carScript.deaccelrationValue / 2);
			carScript.brakeValue = PlayerPrefs.GetFloat ("BuggatiBrake");
			carScript.handBrakeValue = carScript.brakeValue + 0.1f;
			carScript.normalsteeringsensitivity = PlayerPrefs.GetFloat ("BuggatiHandling");
			carScript.powerBrakeSteeringSensitivity = carScript.normalsteeringsensitivity + 40;
			break;

		default:
			break;

		}
	}
	public void TapToSTartButton(){

		// Unlocks the controls and switches from Cam[0] to Cam[1], so Cam needs at least two
		// entries.
		tapToStart.SetActive (false);
		start = true;

		CamButton.interactable = true;
		PauseButton.interactable = true;
		controllerButton.interactable = true;


		Cam [0].SetActive (false);
		Cam [1].SetActive (true);

		prizeMoneyObj.SetActive (false);

	}


	/// Again Function
	void startUpCounting(){
		// Timeline: at once the clip plays and the image shows; at 1 s and 2 s the first two
		// sprites; at 3 s the third sprite, race start and music fade-in; at 4 s the image hides
		// and counting stops.
		if (start) {
			if (!start1) {
				start1 = true;
				GameAudio.PlayOneShot (startUpClip);	
				StartUpCountImage.enabled = true;
			}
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
				musicplay = true;
				// Setting musicSlow ends any fade-out still running, so the fade-in is not
				// cancelled by it.
				musicSlow = true;

				positionText.transform.localScale = Vector3.one;


			}
			if ((int)n >= 4) {
				StartUpCountImage.enabled = false;
				start = false;
				tapToStartStatus = false;
			}
		}
	}
	/// Again Function
	void RaceStart(){
		mycar.GetComponent<UserControl> ().enabled = true;
		// cars holds the opponents only, max_player - 1 of them, each needing an AIcontrol
		// component.
		for (int i = 0; i < max_player-1; i++) {
			cars [i].GetComponent<AIcontrol> ().enabled = true;
		}
	}
	/// Sound Function
	void SoundManaging(){		// Theme Song Managment
		if (!musicSlow) {
			// At 0.1 per second a full-volume theme takes about ten seconds to fade out.
			ThemeAudio.volume -= 0.1f * Time.deltaTime;
			if (ThemeAudio.volume <= 0) {
				musicSlow = true;
			}
		}
		if (musicplay) {

			ThemeAudio.volume += 0.1f * Time.deltaTime;
			if (ThemeAudio.volume >= 0.9f) {
				musicplay = false;
			}
		}
	}
	/// Sound Function

}
