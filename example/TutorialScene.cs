// Scene 2 "Tutorial": the tutorial's prompts over a first race on Track's loop, and the story
// cut-scene that the player's car starts at the StartStory trigger, past the FinishwithAI trigger
// where the AI takes the car over.
using UnityEngine;
using UnityEngine.UI;

public static class TutorialScene
{
	/// <summary>Degrees past the lap line: the FinishwithAI trigger (at the lap line, where the player's spiral from the grid settles on the loop), the StartStory trigger beyond it, and the respawn point before it.</summary>
	public const float FinishDeg = 0, StoryDeg = 30, RespawnDeg = 350;

	public static void Make()
	{
		Build.Obj("GraphicManager").With<GraphicManager>();
		Track.Loop t = Track.NewLoop();
		Trigger<FinishwithAI>("FinishwithAI", t, FinishDeg);
		Trigger<StartStory>("StartStory", t, StoryDeg);
		GameObject respawn = Build.At("RespawnPosition", t.root, Track.On(RespawnDeg));

		var tm = Build.Obj("Tutorialmanager").With<Tutorialmanager>();
		var rm = Build.Obj("Racemanager").With<Racemanager>();
		rm.audioSource = rm.gameObject.With<AudioSource>();
		rm.clip = new[] { Build.Clip("Countdown") };
		Transform ui = Track.Canvas();

		// The tutorial's prompts, tut 0 to 7; 4 to 6 are the race's tap-to-start, controls and HUD.
		GameObject panel = Build.Obj("TutorialPanel", ui);
		tm.image = Build.Image("TutPrompt", panel.transform, active: false).gameObject;
		tm.tuttext = Build.Text("tuttext", tm.image.transform);
		tm.arrow = new[] { Build.Image("arrow0", panel.transform, active: false).gameObject, Build.Image("arrow1", panel.transform, active: false).gameObject };
		tm.camchangeButton = Build.Button("CamPosition", ui, tm.CamPosition, interactable: false);
		GameObject tilt = Build.Obj("TiltHand", ui, false);
		tm.hand = Build.Image("tuthand", tilt.transform).gameObject;
		tm.handtutAnim = tm.hand.With<Animator>();
		GameObject skipTut = Build.Button("SkipTutorial", ui, tm.SkipTutorial).gameObject;
		rm.taptostartObj = Build.Button("taptostart", ui, rm.taptostart, active: false).gameObject;
		GameObject controls = Build.Obj("Controls", ui, false);
		GameObject hud = Build.Obj("RaceHUD", ui, false);
		Build.Button("pause", hud.transform, rm.pause);
		tm.tutFinish = Build.Button("tutFinishButton", ui, tm.tutFinishButton, active: false).gameObject;
		tm.tut = new[] { panel, tm.camchangeButton.gameObject, tilt, skipTut, rm.taptostartObj, controls, hud, tm.tutFinish };

		// The countdown, its hint to hold the accelerator, and the pause panel.
		rm.startup = Build.Image("Countdown", ui, Build.Sprite("Count3"));
		rm.startup.enabled = false;
		rm.startupsprite = new[] { Build.Sprite("Count2"), Build.Sprite("Count1"), Build.Sprite("CountGo") };
		rm.aapplyaccel = Build.Image("ApplyAccel", ui, active: false).gameObject;
		rm.pauseObj = Build.Obj("PausePanel", ui, false);
		Build.Button("Resume", rm.pauseObj.transform, rm.Resume);
		Build.Button("Restart", rm.pauseObj.transform, rm.Restart);

		// The cars: the player's (its first-run Dodge tuning) and five AI cars, the controls left to GO.
		Track.Car player = Track.NewCar("PlayerCar", t, 0, true, hud.transform);
		player.target.With<TargetCameraHelper>();
		player.Script<CarCustomScript>(false, 50, 0.2f, 0.05f, 0.1f, 25, 65);
		var user = player.go.With<UserControlTUT>(u => u.enabled = false);
		// Taking over at the lap line, the player's AI drives to path point 1 first.
		AiControl(player.go, t, 1);
		rm.mycars = player.go;
		rm.cars = new GameObject[5];
		for (int i = 0; i < 5; i++)
		{
			Track.Car c = Track.NewCar("AICar" + (i + 1), t, i + 1, false);
			c.Script<CarCustomScript>(true, RaceScene.Ai[i, 0], RaceScene.Ai[i, 1], 0.1f, 0.1f, RaceScene.AiSteer, RaceScene.AiSteer);
			AiControl(c.go, t, t.slotPath[i + 1]);
			rm.cars[i] = c.go;
		}
		Build.Hold("accel", controls.transform, user.accelhold, user.accelrelease);
		Build.Hold("brake", controls.transform, user.brakehold, user.brakerelease);
		Build.Hold("handbrake", controls.transform, user.handbrakehold, user.handbrakerelease);

		// The cameras: the cut-scene camera over the start until the first camera change, then the
		// chase and cockpit cameras.
		tm.cutsceneCam = Build.Obj("CutsceneCamera");
		tm.cutsceneCam.With<Camera>();
		GameObject chase = Build.Obj("ChaseCamera", null, false);
		chase.With<Camera>();
		chase.With<CameraSmoothFollow>(f => f.target = player.target.transform);
		tm.camObj = new[] { chase, player.cockpit };
		user.camObj = tm.camObj;
		user.mobile = true;
		user.explode = player.explode;
		user.respawnPosition = respawn;

		// The story's screens: the picture, the subtitle and its skip button (shown by startStory in
		// place of the controls, the HUD and the cameras), and the flash and fader over everything.
		var story = player.go.With<StoryLine>();
		GameObject storyPanel = Build.Obj("StoryPanel", ui, false);
		story.mainImage = Build.Image("StoryPicture", storyPanel.transform);
		story.mainImage.gameObject.With<Animator>();
		story.subtitle = Build.Text("subtitle", ui, active: false);
		GameObject skip = Build.Button("skip", ui, story.skip, active: false).gameObject;
		story.storyneed = new[] { controls, hud, storyPanel, story.subtitle.gameObject, skip, chase, player.cockpit };
		story.flash = Panel("Flash", ui);
		story.fadder = Panel("Fader", ui);
		story.storyPics = Build.Sprites("StoryPic", 3);
		story.maudio = Build.Obj("StoryAudio", player.go.transform).With<AudioSource>();
		story.cameraclick = Build.Clip("CameraClick");
		story.voice = Build.Clip("Voice");
		story.manager = rm;
	}

	/// <summary>A trigger across the loop's width at deg, as wide as the lap line.</summary>
	static void Trigger<T>(string name, Track.Loop t, float deg) where T : MonoBehaviour, new()
	{
		GameObject g = Build.At(name, t.root, Track.On(deg));
		g.With<BoxCollider>(b => { b.isTrigger = true; b.size = new Vector3(30, 4, 10); });
		g.With<T>();
	}

	static void AiControl(GameObject car, Track.Loop t, int firstPath) => car.With<AIControlTUT>(a =>
	{
		a.enabled = false;
		a.pathgroup = t.path;
		a.currentPathObj = firstPath;
		a.maxsteer = RaceScene.AiMaxSteer;
		a.distFromPath = RaceScene.AiDistFromPath;
	});

	/// <summary>A plain full-screen colour panel, clear until the story fades it.</summary>
	static CanvasGroup Panel(string name, Transform ui)
	{
		GameObject g = Build.Obj(name, ui);
		g.With<Image>();
		return g.With<CanvasGroup>(c => c.alpha = 0);
	}
}
