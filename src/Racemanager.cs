/*
 * Runs a tap-to-start countdown and theme fade for a race that uses the UserControlTUT and
 * AIControlTUT controllers. taptostart arms the countdown, and Update fades the theme out and
 * steps the countdown sprites once per second. At three seconds it enables the cars and starts
 * fading the music back in.
 */
using UnityEngine;
using UnityEngine.UI;

public class Racemanager : MonoBehaviour {

	public GameObject taptostartObj,mycars;
	public GameObject[] cars;
	float n;
	bool start,start1,start2,start3,startgo;
	public Image startup;
	public Sprite[] startupsprite;
	public AudioSource audioSource;
	public AudioClip[] clip;
	int mycar;
	int AIcarcount;
	public GameObject pauseObj,aapplyaccel;

	AudioSource theme;
	bool musicSlow,musicplay;
    public bool max_lap;
	// Use this for initialization
	void Start () {
		// Resets the time scale in case the scene was entered while paused.
		Time.timeScale = 1;
		theme = GameObject.FindGameObjectWithTag ("ThemeSong").GetComponent<AudioSource> ();
		mycar=PlayerPrefs.GetInt("mycar");
	}

	//TaptoSTart_Button
	public void taptostart()
	{
		// Setting start begins the countdown in Update on the next frame.
		taptostartObj.SetActive (false);
		start = true;
	}
	

	void Update () {
		if (!musicSlow) {
			theme.volume -= 0.1f * Time.deltaTime;
			if (theme.volume <= 0) {
				musicSlow = true;
			}
		}


		if (musicplay) {
			theme.volume += 0.1f * Time.deltaTime;
			if (theme.volume >= 0.9) {
				musicplay = false;
				// Deactivating this object ends its Update, so it waits until the music is back up.
				gameObject.SetActive (false);
			}
		}

		if (start) {
			if (!start1) {
				start1 = true;
				audioSource.PlayOneShot (clip [0]);
				startup.enabled = true;
				// aapplyaccel is visible only while the countdown runs and is hidden one second
				// after go.
				aapplyaccel.SetActive (true);
			}

			n = n + Time.deltaTime;

			if ((int)n >= 1 && !start2) {
				start2 = true;
				startup.overrideSprite = startupsprite [0];
			}
			if ((int)n >= 2 && !start3) {
				start3 = true;
				startup.overrideSprite = startupsprite [1];
			}
			if ((int)n >= 3 && !startgo) {
				startgo = true;
				startup.overrideSprite = startupsprite [2];
				startCars ();
				musicplay = true;
				musicSlow = true;
			}

			if ((int)n >= 4) {
				startup.enabled = false;
				start = false;
				aapplyaccel.SetActive (false);
			}
		}
	}

	void startCars()
	{
		mycars.GetComponent<UserControlTUT>().enabled = true;
		// Exactly five AI cars are enabled, so cars needs at least five entries.
		for (int i = 0; i < 5; i++) {
			cars [i].GetComponent<AIControlTUT>().enabled = true;
		}
	}

	public void Restart()
	{ 
		Application.LoadLevel(Application.loadedLevel);
	}
	public void pause()
	{
		// A time scale of 0 stops the deltaTime-driven countdown and fades until Resume.
		Time.timeScale= 0;
		pauseObj.SetActive (true);
	}
	
	public void Resume()
	{
		Time.timeScale= 1;
		pauseObj.SetActive (false);
	}

	void OnApplicationPause(bool p)
	{
		if (p) {
			pause ();
		}
	}
}
