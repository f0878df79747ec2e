/*
 * Plays the intro cutscene: a photo slideshow with camera-flash effects, one voice clip and timed
 * subtitles. It then marks the tutorial as done and loads the Menu scene. TriggerStory starts the
 * sequence. Update fades the theme music out, and count1 waits, fades the screen to black and
 * calls startStory to swap the scene objects and launch count. count steps through the pictures
 * and subtitles on real-time deadlines and ends by starting count2, which fades out and loads the
 * scene. skip stops count by name and jumps straight to count2.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class StoryLine : MonoBehaviour {
	public CanvasGroup flash;
	public CanvasGroup fadder;
	public float duration = 1;
	public float flashduration = 0.2f;
	public Sprite[] storyPics;
	public Image mainImage;
	public AudioSource maudio;
	public AudioClip cameraclick;
	public GameObject[] storyneed;
	/// <summary>
	/// Set from the object tagged ThemeSong in Start, and faded out while musicSlow is true.
	/// </summary>
	AudioSource theme;
	bool musicSlow;
	public Text subtitle;
	public AudioClip voice;
	public Racemanager manager;
	// Use this for initialization
	void Start () {
		theme = GameObject.FindGameObjectWithTag("ThemeSong").GetComponent<AudioSource>();
	}
	
	// Update is called once per frame
	void Update () {
		if(musicSlow)
		{
			// Lowers the volume by 0.1 per second of scaled time, so a theme at full volume
			// reaches 0 after about ten seconds and the fade stops.
			theme.volume -= 0.1f*Time.deltaTime;
			if(theme.volume <= 0)
			{
				musicSlow = false;
			}
		}
	}

	public void skip()
	{
		// The coroutines are started by name, so this string form of StopCoroutine can end count
		// before count2 fades out and loads the menu.
		StopCoroutine("count");
		StartCoroutine("count2");
	}
	public void TriggerStory()
	{
		StartCoroutine("count1");
		musicSlow = true;
	}

	public void startStory()
	{
		// Needs at least seven entries: hides indices 0, 1, 5 and 6 and shows 2 to 4, and clearing
		// fadder uncovers them after count1 faded to black.
		storyneed[0].SetActive(false);
		storyneed[1].SetActive(false);
		storyneed[2].SetActive(true);
		storyneed[3].SetActive(true);
		storyneed[4].SetActive(true);
		storyneed[5].SetActive(false);
		storyneed[6].SetActive(false);
		fadder.alpha = 0;
		StartCoroutine("count");
		
	}

	IEnumerator count()
	{
		flash.alpha = 1;
		maudio.PlayOneShot(cameraclick);
		mainImage.GetComponent<Animator>().Play("storypic");
		// Fades the flash from opaque to clear over flashduration scaled seconds; with 0.2, a
		// frame at i = 0.1 gives alpha 0.5. The same loop repeats after each picture change.
		for(float i = 0; i < flashduration; i += Time.deltaTime)
		{
			float progress = i / flashduration;
			flash.alpha = 1 - progress;
			yield return null;
			
		}	
		flash.alpha = 0;
		// Every deadline is taken here, after the first flash, from real time, so the deadlines
		// ignore Time.timeScale and do not drift with the flash loops. Each while loop below waits
		// for its deadline, and the story ends 37 seconds after this point.
		float flashlight=Time.realtimeSinceStartup+2f;
		float voice2 = Time.realtimeSinceStartup+4.3f;
		float voice3 = Time.realtimeSinceStartup+6.2f;
		float voice4 = Time.realtimeSinceStartup+7.3f;
		float voice5 = Time.realtimeSinceStartup+9.3f;
		float voice6 = Time.realtimeSinceStartup+9.7f;
		float voice7 = Time.realtimeSinceStartup+13.3f;
		float voice8 = Time.realtimeSinceStartup+16.5f;
		float voice9 = Time.realtimeSinceStartup+20;
		float voice10 = Time.realtimeSinceStartup+22.5f;
		float flashlight2=Time.realtimeSinceStartup+23f;
		float voice11 = Time.realtimeSinceStartup+25;
		float flashlight3=Time.realtimeSinceStartup+29f;
		float flashlight4=Time.realtimeSinceStartup+34f;
		float flashlight5=Time.realtimeSinceStartup+37f;
		while(Time.realtimeSinceStartup<flashlight){yield return 0;}
		flash.alpha = 1;
		// storyPics needs at least three sprites; overrideSprite changes what mainImage shows
		// without replacing its assigned sprite.
		mainImage.overrideSprite = storyPics[0];
		maudio.PlayOneShot(cameraclick);
		mainImage.GetComponent<Animator>().Play("storypiczoomout");
		for(float i = 0; i < flashduration; i += Time.deltaTime)
		{
			float progress = i / flashduration;
			flash.alpha = 1 - progress;
			yield return null;
			
		}	
		flash.alpha = 0;
		// The voice clip starts here, about two seconds in, and the subtitle changes below are
		// timed against it.
		maudio.PlayOneShot(voice);
		subtitle.text = "Officer: Mark,you have very interesting history.";
		while(Time.realtimeSinceStartup<voice2){yield return 0;}
		subtitle.text = "Banned from Official Car Racing Tournament";
		while(Time.realtimeSinceStartup<voice3){yield return 0;}
		subtitle.text = "Hit and Run case";
		while(Time.realtimeSinceStartup<voice4){yield return 0;}
		subtitle.text = "and yesterday you injured one of our seargent";
		while(Time.realtimeSinceStartup<voice5){yield return 0;}
		subtitle.text = "mark: Look!";
		while(Time.realtimeSinceStartup<voice6){yield return 0;}
		subtitle.text = "that was a friendly race, \nI just lost my balance and I hit police car.";
		while(Time.realtimeSinceStartup<voice7){yield return 0;}
		subtitle.text = "Stop it mark, stop it.I have a deal for you";
		while(Time.realtimeSinceStartup<voice8){yield return 0;}
		subtitle.text = "I will leave you with clean cheat \nbut you have to do something for us.";
		while(Time.realtimeSinceStartup<voice9){yield return 0;}
		subtitle.text = "Mark : Okay! I will do anything.";
		while(Time.realtimeSinceStartup<voice10){yield return 0;}
		subtitle.text = "Officer: GOOD!";
		while(Time.realtimeSinceStartup<flashlight2){yield return 0;}
		flash.alpha = 1;
		mainImage.overrideSprite = storyPics[1];
		maudio.PlayOneShot(cameraclick);
		mainImage.GetComponent<Animator>().Play("storypic");
		for(float i = 0; i < flashduration; i += Time.deltaTime)
		{
			float progress = i / flashduration;
			flash.alpha = 1 - progress;
			yield return null;
			
		}	
		flash.alpha = 0;
		subtitle.text = "This is Deniel Plainview, Head of Mafia";
		while(Time.realtimeSinceStartup<voice11){yield return 0;}
		subtitle.text = "Every year he organises \"Illegal Car Race\"\nand also take part in it.";
		while(Time.realtimeSinceStartup<flashlight3){yield return 0;}
		flash.alpha = 1;
		mainImage.overrideSprite = storyPics[0];
		maudio.PlayOneShot(cameraclick);
		mainImage.GetComponent<Animator>().Play("storypiczoomout");
		for(float i = 0; i < flashduration; i += Time.deltaTime)
		{
			float progress = i / flashduration;
			flash.alpha = 1 - progress;
			yield return null;
			
		}	
		flash.alpha = 0;
		subtitle.text = "Your Job is to challenge his gang first,show some skills \nthen challenge Denniel and provide us his location.";
		while(Time.realtimeSinceStartup<flashlight4){yield return 0;}
		flash.alpha = 1;
		mainImage.overrideSprite = storyPics[2];
		maudio.PlayOneShot(cameraclick);
		mainImage.GetComponent<Animator>().Play("storypiczoomout");
		for(float i = 0; i < flashduration; i += Time.deltaTime)
		{
			float progress = i / flashduration;
			flash.alpha = 1 - progress;
			yield return null;
			
		}	
		flash.alpha = 0;
		subtitle.text = "We will provide you cars but upgradation is your buisness.";
		while(Time.realtimeSinceStartup<flashlight5){yield return 0;}
		// Hands over to the fade-out and scene load once the last deadline passes.
		StartCoroutine("count2");
	}

	IEnumerator count1()
	{
		
		// Waits two real seconds, then fades fadder in over duration scaled seconds.
		float waittime = Time.realtimeSinceStartup + 2;
		while(Time.realtimeSinceStartup<waittime){yield return 0;}
		for(float i = 0; i < duration; i += Time.deltaTime)
		{
			float progress = i / duration;
			fadder.alpha = progress;
			yield return null;
			
		}		
		fadder.alpha = 1;
		startStory();
		// Set after startStory, whose count coroutine has already run to its first yield, so this
		// text shows through the first flash until the officer's line replaces it.
		subtitle.text = "BUSTED";
	}

	IEnumerator count2()
	{
		for(float i = 0; i < duration; i += Time.deltaTime)
		{
			float progress = i / duration;
			fadder.alpha = progress;
			yield return null;
			
		}		
		fadder.alpha = 1;
		// Stores TUT as 1 only after the screen is fully black, right before Menu loads.
		PlayerPrefs.SetInt("TUT",1);
		Application.LoadLevel("Menu");
	}

}
