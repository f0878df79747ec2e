/*
 * Runs one two-player race scene. On start it loads the chosen car's tuning from PlayerPrefs into
 * carScript and shows the saved coins. It then waits for TapToSTartButton, which is either called
 * directly or two seconds after latestart. Update drives the theme-music fades and a countdown
 * that, at three seconds, releases the opponent car's physics and the local controls. A finish
 * goes through Ranking, which calls SendReport and then CalculateScore, while GiveUp ends the race
 * as a loss; gamefinish makes whichever comes first the only result.
 */
using UnityEngine;
using UnityEngine.UI;
using GooglePlayGames;

public class MultiplayerRacemanger : MonoBehaviour {
	public GameObject[] Cam;
	public GameObject tapToStart;
	public GameObject pauseObj;
	public GameObject prizeMoneyObj;
	public Image StartUpCountImage;
	public Sprite[] startupsprite;

	public GameObject mycar;	
	public GameObject cars;
	AudioSource ThemeAudio;
	AudioSource GameAudio;

	bool tapToStartStatus;
	/// <summary>
	/// While false, SoundManaging fades the theme down; it becomes true when the volume reaches
	/// zero or at the GO step.
	/// </summary>
	bool musicSlow;
	/// <summary>
	/// While true, SoundManaging fades the theme up until the volume reaches 0.9.
	/// </summary>
	bool musicplay;


	/// <summary>
	/// The countdown in startUpCounting runs only while this is true; TapToSTartButton sets it and
	/// the four-second step clears it.
	/// </summary>
	bool start;
	public AudioClip startUpClip;

	/// <summary>
	/// Each of these latches lets one countdown step fire once, even though startUpCounting runs
	/// every frame.
	/// </summary>
	bool start1;
	bool start2;
	bool start3;
	bool startgo;

	public Button CamButton;
	public Button controllerButton;

	/// <summary>
	/// Seconds since the countdown began; it is truncated to a whole number to choose the step.
	/// </summary>
	float n;
	public MultiCarCustomScript carScript;
	public MultiplayerUserControl userCar;
	public int max_lap;
	public string[] playersname;
	public int max_player;
	public GameObject leaderboard;
	int rank;
	public GameObject  positionText;
	int prizeMoney;
	public Text prizeMoneyText;
	public Text prizeMoneyFirstText;

	public Text resulttext;
	int lvl;
	int levelstatus;
	public GameObject multiplayerpanel;
	public Text coinsText;
	/// <summary>
	/// Once true, Ranking and GiveUp do nothing.
	/// </summary>
	bool gamefinish;

	void Start ()	{
		lvl = PlayerPrefs.GetInt("Level");
		// Needs an object tagged ThemeSong with an AudioSource in the scene.
		ThemeAudio = GameObject.FindGameObjectWithTag("ThemeSong").GetComponent<AudioSource>();
		GameAudio = GetComponent<AudioSource>();
		GetCarValue(PlayerPrefs.GetInt("mycar"));
		// The position display stays hidden at scale zero until the GO step restores it.
		positionText.transform.localScale = Vector3.zero;
		prizeMoneyMethod();
		SetCOins();
	}

	void SetCOins(){
		coinsText.text = ":  $" + PlayerPrefs.GetInt("coins");
	}

	void prizeMoneyMethod(){
		prizeMoneyFirstText.text = "5000";
	}

	/// <summary>
	/// Copies the saved speed, acceleration, brake and handling for car index 0 to 4, then derives
	/// the rest: hand brake is brake plus 0.1, and power-brake steering is handling plus 40. For
	/// example, brake 0.5 and handling 30 give 0.6 and 70. Deceleration is halved from its current
	/// value, so each further call halves it again. Any other index changes nothing.
	/// </summary>
	public void GetCarValue(int i){
		switch(i){
		case 0:
			carScript.MaxSpeed = PlayerPrefs.GetFloat("DodgeSpeed");
			carScript.accelrationValue = PlayerPrefs.GetFloat("DodgeAccel");
			carScript.deaccelrationValue = carScript.deaccelrationValue/2;
			carScript.brakeValue = PlayerPrefs.GetFloat("DodgeBrake");
			carScript.handBrakeValue = carScript.brakeValue+0.1f;
			carScript.normalsteeringsensitivity = PlayerPrefs.GetFloat("DodgeHandling");
			carScript.powerBrakeSteeringSensitivity = carScript.normalsteeringsensitivity+40;
			break;	
		case 1:
			carScript.MaxSpeed = PlayerPrefs.GetFloat("MustangSpeed");
			carScript.accelrationValue = PlayerPrefs.GetFloat("MustangAccel");
			carScript.deaccelrationValue = carScript.deaccelrationValue/2;
			carScript.brakeValue = PlayerPrefs.GetFloat("MustangBrake");
			carScript.handBrakeValue = carScript.brakeValue+0.1f;
			carScript.normalsteeringsensitivity = PlayerPrefs.GetFloat("MustangHandling");
			carScript.powerBrakeSteeringSensitivity = carScript.normalsteeringsensitivity+40;
			break;	
		case 2:
			carScript.MaxSpeed = PlayerPrefs.GetFloat("CamaroSpeed");
			carScript.accelrationValue = PlayerPrefs.GetFloat("CamaroAccel");
			carScript.deaccelrationValue = carScript.deaccelrationValue/2;
			carScript.brakeValue = PlayerPrefs.GetFloat("CamaroBrake");
			carScript.handBrakeValue = carScript.brakeValue+0.1f;
			carScript.normalsteeringsensitivity = PlayerPrefs.GetFloat("CamaroHandling");
			carScript.powerBrakeSteeringSensitivity = carScript.normalsteeringsensitivity+40;			
			break;	
		case 3:
			carScript.MaxSpeed = PlayerPrefs.GetFloat("LambSpeed");
			carScript.accelrationValue = PlayerPrefs.GetFloat("LambAccel");
			carScript.deaccelrationValue = carScript.deaccelrationValue/2;
			carScript.brakeValue = PlayerPrefs.GetFloat("LambBrake");
			carScript.handBrakeValue = carScript.brakeValue+0.1f;
			carScript.normalsteeringsensitivity = PlayerPrefs.GetFloat("LambHandling");
			carScript.powerBrakeSteeringSensitivity = carScript.normalsteeringsensitivity+40;
			break;	
		case 4:
			carScript.MaxSpeed = PlayerPrefs.GetFloat("BuggatiSpeed");
			carScript.accelrationValue = PlayerPrefs.GetFloat("BuggatiAccel");
			carScript.deaccelrationValue = carScript.deaccelrationValue/2;
			carScript.brakeValue = PlayerPrefs.GetFloat("BuggatiBrake");
			carScript.handBrakeValue = carScript.brakeValue+0.1f;
			carScript.normalsteeringsensitivity = PlayerPrefs.GetFloat("BuggatiHandling");
			carScript.powerBrakeSteeringSensitivity = carScript.normalsteeringsensitivity+40;
			break;
		default:
			break;
		}
}
	
	/// <summary>
	/// Invoke finds the method by its name string, so renaming TapToSTartButton would stop this
	/// call without a compile error.
	/// </summary>
	public void latestart(){
		SetCOins();
		Invoke("TapToSTartButton", 2);
	}

	/// <summary>
	/// Clears the log text, hides the start and prize UI, enables both buttons, switches from
	/// Cam[0] to Cam[1], and sets start so that the next Update begins the countdown.
	/// </summary>
	public void TapToSTartButton (){
		Multiplayermanager.Instance.LogText.text = string.Empty;

		tapToStart.SetActive(false);
		start = true;
		CamButton.interactable = true;
		controllerButton.interactable = true;

		Cam[0].SetActive(false);
		Cam[1].SetActive(true);
		prizeMoneyObj.SetActive(false);
		multiplayerpanel.SetActive(false);
		GetPlayername();
	}

	void GetPlayername(){
		// playersname needs at least two slots.
		playersname[0] = MultiplayerOrganinser.firstplayername;
		playersname[1] = MultiplayerOrganinser.secplayername;
	}
	
	/// <summary>
	/// The first frame plays the start clip and shows the image. At 1, 2 and 3 whole seconds it
	/// shows startupsprite 0, 1 and 2. For example, n of 2.3 truncates to 2, which shows the second
	/// sprite. At 3 it also starts the music fade-in, shows the position display and releases the
	/// cars; at 4 it hides the image.
	/// </summary>
	void startUpCounting (){
		if(start){
			if(!start1){
				start1 = true;
				GameAudio.PlayOneShot(startUpClip);
			StartUpCountImage.enabled = true;
			}
			
			// Time.deltaTime is zero while paused, so the countdown freezes along with the game.
			n +=Time.deltaTime;
			if((int)n>=1 && !start2){
				start2 = true;
				StartUpCountImage.overrideSprite = startupsprite[0];
			}
			if((int)n>=2 && !start3){
				start3 = true;
				StartUpCountImage.overrideSprite = startupsprite[1];
			}
			if((int)n>=3 && !startgo){
				startgo = true;
				StartUpCountImage.overrideSprite = startupsprite[2];
				musicplay = true;
				musicSlow = true;
				positionText.transform.localScale = new Vector3(1, 1, 1);
				setAllcarRigid();
			}
			// The latches are never reset, so the countdown cannot run again until the scene
			// reloads.
			if((int)n>=4){
				StartUpCountImage.enabled = false;
				start = false;
				tapToStartStatus = false;
			}
  
			
		}
	}
	/// <summary>
	/// Makes the opponent's Rigidbody non-kinematic and enables its MultiplayerCar so that physics
	/// moves it; RaceStart enables the local controls at the same moment.
	/// </summary>
	void setAllcarRigid (){
		RaceStart();
		cars.GetComponent<MultiplayerCar>().enabled = true;
		cars.GetComponent<Rigidbody>().isKinematic = false;
	}

	void RaceStart (){
		mycar.GetComponent<MultiplayerUserControl>().enabled = true;
	}
	
	
	/// <summary>
	/// Both fades change the volume by 0.1 per second, so fading down from 0.9 takes about nine
	/// seconds. Because musicSlow starts false, the theme fades out from scene load until the GO
	/// step.
	/// </summary>
	void SoundManaging (){
		if(!musicSlow){
			ThemeAudio.volume -= 0.1f * Time.deltaTime;
			if(ThemeAudio.volume <=0){
				musicSlow = true;
			}
			
		}
		if(musicplay){
			ThemeAudio.volume += 0.1f * Time.deltaTime;
			if(ThemeAudio.volume >=0.9f){
				musicplay = false;
			}
		}
	}
	void Update (){
		SoundManaging();
		startUpCounting();
	}

	public void Restart(){
		Application.LoadLevel(Application.loadedLevel);
	}
	
	public void pause (){
		// A timeScale of zero freezes every deltaTime-based movement, fade and countdown until
		// Resume sets it back to 1.
		Time.timeScale = 0;
		pauseObj.SetActive(true);
	}
	
	public void Resume (){
		Time.timeScale = 1;
		pauseObj.SetActive(false);
	}
	
	void OnApplicationPause(bool p) {}
	
	/// <summary>
	/// Index 0 means the local player finished and takes the win; any other index reports the
	/// opponent car and counts as a loss. Once the race is finished, a later call changes nothing.
	/// </summary>
	public void Ranking (int i){
		if(gamefinish) return;
		if(i==0){
			leaderboard.SetActive(true);
			// SendReport on the local car marks the rank as sent and disables that control script.
			mycar.GetComponent<MultiplayerUserControl>().SendReport();
			CalculateScore(0);
		}else{
			leaderboard.SetActive(true);
			// In this branch the report goes to the userCar reference instead of mycar's
			// component.
			userCar.SendReport();
			CalculateScore(1);
		}
		
	}

	public void GoHome(){
		// Leaves the Play Games real-time room and clears "Start" before loading scene 1.
		PlayGamesPlatform.Instance.RealTime.LeaveRoom();
		PlayerPrefs.SetInt("Start",0);
		Application.LoadLevel(1);		
	}

	/// <summary>
	/// Ends the race as a $0 loss and disables the local controls. It does not call SendReport, so
	/// the position display stays visible.
	/// </summary>
	public void GiveUp(){
		if(!gamefinish){
			PlayGamesPlatform.Instance.RealTime.LeaveRoom();
			leaderboard.SetActive(true);
			prizeMoney = 0;
			resulttext.text = "YOU LOSE!";
			prizeMoneyText.text = "$" + prizeMoney;
			mycar.GetComponent<MultiplayerUserControl>().enabled  = false;
			gamefinish = true;
		}
	}
	
	public void Next(){
		PlayerPrefs.SetInt("Start",0);
		Application.LoadLevel(1);
	}
	
	/// <summary>
	/// Rank 0 pays 5000 into the saved coins, so 1200 becomes 6200, and disables the local
	/// controls. Any other rank shows a $0 loss. Both branches set gamefinish.
	/// </summary>
	public void CalculateScore(int rankNum){
		
		if(rankNum==0){
			prizeMoney = 5000;
			prizeMoneyText.text = "$" + prizeMoney;
			resulttext.text = "YOU WIN!";
			// coinsText is not refreshed here; it changes only at the next SetCOins call.
			PlayerPrefs.SetInt("coins",PlayerPrefs.GetInt("coins") + prizeMoney);
			mycar.GetComponent<MultiplayerUserControl>().enabled  = false;
			gamefinish = true;
			
		}else{
			prizeMoney = 0;
			resulttext.text = "YOU LOSE!";
			prizeMoneyText.text = "$" + prizeMoney;
			gamefinish = true;
		}
	}
	
	

}
