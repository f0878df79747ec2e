// The race scenes' shared builders: the track (a closed loop with its path, checkpoints, wrong-way
// markers, lap line, Brake60 zone and obstacle), the cars and the race HUD with its cameras.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Track
{
	// The loop is a circle of radius R round (R, 0, 0), driven clockwise from the lap line at the
	// origin (heading +z). R is where the first-run Dodge settles at MaxSpeed 50 with steering 0.9
	// (22.5 degrees a second): 50 / (22.5 * pi / 180), one lap in 16 s.
	public const float R = 127.324f;
	/// <summary>The player's grid slot: from rest, steady steering 0.9 spirals out for one loop and reaches the lap line heading +z at speed 49, settled on the loop.</summary>
	public static readonly Vector3 PlayerSlot = new Vector3(88.618f, 0, 40.174f);
	public const int PathPoints = 24, Checkpoints = 8, Markers = 12;

	/// <summary>The point of the loop so many degrees past the lap line.</summary>
	public static Vector3 On(float deg)
	{
		float a = deg * Mathf.Deg2Rad;
		return new Vector3(R - R * (float)Math.Cos(a), 0, R * (float)Math.Sin(a));
	}
	/// <summary>The driving direction at that point.</summary>
	public static Quaternion Heading(float deg) => Quaternion.Euler(0, deg, 0);

	public class Loop
	{
		public Transform root, path, lapanalyze, wrongDir;
		public GameObject lapLine, brake60, obstacle;
		/// <summary>The six start slots: the player's first, then the AI cars', each with the path point it drives to first.</summary>
		public Vector3[] slot = new Vector3[6];
		public Quaternion[] slotRot = new Quaternion[6];
		public int[] slotPath = new int[6];
	}

	/// <summary>Degrees past the lap line of the AI cars' slots, one behind another, the first the farthest on.</summary>
	public static readonly float[] AiSlots = { 110, 100, 90, 80, 70 };

	public static Loop NewLoop()
	{
		var t = new Loop();
		t.root = Build.Obj("Track").transform;
		t.path = Build.Obj("pathgroup", t.root).transform;
		// The last child, short of the lap line, is the last steering target and the respawn point
		// when the index wraps.
		for (int i = 0; i <= PathPoints; i++)
		{
			float deg = i < PathPoints ? i * 360f / PathPoints : 360 - 180f / PathPoints;
			Transform p = Build.At("path" + i, t.path, On(deg)).transform;
			p.rotation = Heading(deg + 180f / PathPoints);
		}
		t.lapanalyze = Build.Obj("lapanalyzegroup", t.root).transform;
		for (int i = 0; i < Checkpoints; i++) Build.At("check" + i, t.lapanalyze, On(i * 360f / Checkpoints));
		t.wrongDir = Build.Obj("wrongDirgroup", t.root).transform;
		for (int i = 0; i < Markers; i++) Build.At("marker" + i, t.wrongDir, On(i * 360f / Markers));
		t.lapLine = Build.At("LapLine", t.root, Vector3.zero);
		t.lapLine.With<BoxCollider>(b => { b.isTrigger = true; b.size = new Vector3(30, 4, 2); });
		t.lapLine.With<LapScript>();
		t.brake60 = Build.At("Brake60", t.root, On(180));
		t.brake60.With<BoxCollider>(b => { b.isTrigger = true; b.size = new Vector3(30, 4, 40); });
		t.brake60.With<Brake60>();
		// Straight ahead of the player's grid slot, inside the loop: driving straight from the start hits it.
		t.obstacle = Build.At("Obstacle", t.root, PlayerSlot + new Vector3(0, 0, 35));
		t.obstacle.layer = 8;
		t.obstacle.With<BoxCollider>(b => { b.center = new Vector3(0, 0.5f, 0); b.size = new Vector3(4, 3, 2); });
		t.slot[0] = PlayerSlot;
		t.slotRot[0] = Quaternion.identity;
		// The player's AI takes the car over at the lap line, so it drives first to the point after it.
		t.slotPath[0] = 1;
		for (int i = 1; i < 6; i++)
		{
			float deg = AiSlots[i - 1];
			t.slot[i] = On(deg);
			t.slotRot[i] = Heading(deg);
			t.slotPath[i] = (int)(deg / (360f / PathPoints)) + 1;
		}
		return t;
	}

	/// <summary>A car's parts that its car script reads.</summary>
	public class Car
	{
		public GameObject go, hand, target, cockpit, explode;
		public GameObject[] wheels = new GameObject[6], skids = new GameObject[2];
		public AudioSource crashAudio, brakeAudio;
		public AudioClip[] crash = Build.Clips("crash", 3);
		public Text speedText;
	}

	public static GameObject[] Wheels(Transform parent)
	{
		var w = new GameObject[6];
		for (int i = 0; i < 6; i++) w[i] = Build.At("wheel" + i, parent, new Vector3(i % 2 == 0 ? -1 : 1, 0, i < 2 || i == 4 ? 1.5f : -1.5f));
		return w;
	}

	/// <summary>A car on layer 9 (the player's, with speed text, explosion, cockpit camera and a camera target, to which the mode adds TargetCameraHelper or TargetHelperQuick) or 10 (an AI's), at a start slot.</summary>
	public static Car NewCar(string name, Loop t, int slot, bool player, Transform hud = null)
	{
		var c = new Car { go = Build.Obj(name) };
		Transform tr = c.go.transform;
		tr.position = t.slot[slot];
		tr.rotation = t.slotRot[slot];
		c.go.layer = player ? 9 : 10;
		c.go.tag = player ? "Player" : "Untagged";
		c.go.With<Rigidbody>();
		c.go.With<BoxCollider>(b => { b.center = new Vector3(0, 0.5f, 0); b.size = new Vector3(2, 2, 4.5f); });
		c.go.With<AudioSource>(a => { a.clip = Build.Clip("engine"); a.loop = true; });
		c.wheels = Wheels(tr);
		c.hand = Build.Obj("hand", tr);
		for (int i = 0; i < 2; i++)
		{
			c.skids[i] = Build.At("skid" + i, tr, new Vector3(i == 0 ? -1 : 1, 0, -1.5f), false);
			c.skids[i].With<DestroyAfter>(d => d.time = 1);
		}
		c.crashAudio = Build.Obj("crashAudio", tr).With<AudioSource>();
		c.brakeAudio = Build.Obj("brakeAudio", tr).With<AudioSource>(a => { a.clip = Build.Clip("skid"); a.loop = true; a.enabled = false; });
		if (!player) return c;
		c.target = Build.Obj("CameraTarget", tr);
		c.cockpit = Build.At("CockpitCamera", tr, new Vector3(0, 1, 0.3f), false);
		c.cockpit.With<Camera>();
		c.explode = Build.Obj("Explosion", null, false);
		c.speedText = Build.Text("Speed", hud, "0");
		return c;
	}

	/// <summary>Sets public fields by name: Set(obj, "a", 1, "b", x). A name the object lacks is a slip, so it throws.</summary>
	public static T Set<T>(T o, params object[] nameValue)
	{
		for (int i = 0; i < nameValue.Length; i += 2)
		{
			FieldInfo f = o.GetType().GetField((string)nameValue[i]) ?? throw new ArgumentException(o.GetType().Name + " has no field " + nameValue[i]);
			f.SetValue(o, nameValue[i + 1]);
		}
		return o;
	}

	// The AI cars' own tuning, slot by slot: MaxSpeed and accel. Two outrun the first-run car driven by the
	// README's steering, three don't; a Brake60 zone costs each a little every lap. Steering 20 with
	// maxsteer 16 and distFromPath 15 holds the loop at speeds up to 80.
	public static readonly float[,] AiTuning = { { 62, 0.3f }, { 60, 0.3f }, { 50, 0.3f }, { 48, 0.3f }, { 46, 0.3f } };
	public const float AiSteer = 20, AiMaxSteer = 16, AiDistFromPath = 15;
	/// <summary>The wrong-way reference a player's control starts from, so that the warm-up loop from the grid to the lap line shows no wrong way.</summary>
	public const int FirstWrongWayReference = 100000;

	/// <summary>The player's car script: GetCarValue sets its tuning from PlayerPrefs and halves this deceleration.</summary>
	public static T PlayerScript<T>(this Car c) where T : Component, new() => c.Script<T>(false, 50, 0.2f, 0.1f, 0.1f, 25, 65);

	/// <summary>The car script of the AI car at a slot (1 to 5), its speed raised by faster.</summary>
	public static T AiScript<T>(this Car c, int slot, float faster = 0) where T : Component, new() =>
		c.Script<T>(true, AiTuning[slot - 1, 0] + faster, AiTuning[slot - 1, 1], 0.1f, 0.3f, AiSteer, AiSteer);

	/// <summary>An AI control's path, checkpoints, id and steering, driving first to the path point ahead of its slot.</summary>
	public static T AiControl<T>(T ai, Loop t, int slot) => Set(ai, "pathgroup", t.path, "lapanalyzegroup", t.lapanalyze, "PlayerID", slot,
		"currentPathObj", t.slotPath[slot], "maxsteer", AiMaxSteer, "distFromPath", AiDistFromPath);

	/// <summary>The car script's parts and tuning, for CarCustomScript, QuickCarCustomSCript or MultiCarCustomScript.</summary>
	public static T Script<T>(this Car c, bool ai, float maxSpeed, float accel, float deaccel, float brake, float steer, float powerSteer) where T : Component, new()
	{
		T s = c.go.With<T>();
		Set(s, "wheelTransform", c.wheels, "skidObject", c.skids, "hand", c.hand, "AIcar", ai, "audiocrash", c.crashAudio, "crash", c.crash,
			"audiobrake", c.brakeAudio, "speedText", c.speedText, "MaxSpeed", maxSpeed, "accelrationValue", accel, "deaccelrationValue", deaccel,
			"brakeValue", brake, "handBrakeValue", brake + 0.1f, "normalsteeringsensitivity", steer, "powerBrakeSteeringSensitivity", powerSteer);
		return s;
	}

	/// <summary>The five bodies that QuickCarCustomSCript and MultiCarCustomScript pick from by "mycar", each with its wheels, hand and cockpit camera.</summary>
	public static (GameObject[] bodies, GameObject[][] wheels, GameObject[] hands, GameObject[] cockpits) Bodies(Car c)
	{
		string[] names = { "Dodge", "Mustang", "Camaro", "Lamb", "Buggati" };
		var r = (new GameObject[5], new GameObject[5][], new GameObject[5], new GameObject[5]);
		for (int i = 0; i < 5; i++)
		{
			r.Item1[i] = Build.Obj(names[i] + "Body", c.go.transform, false);
			r.Item2[i] = Wheels(r.Item1[i].transform);
			r.Item3[i] = Build.Obj(names[i] + "Hand", r.Item1[i].transform);
			r.Item4[i] = Build.At(names[i] + "Cockpit", r.Item1[i].transform, new Vector3(0, 1, 0.3f), false);
			r.Item4[i].With<Camera>();
		}
		return r;
	}

	/// <summary>The race HUD, its cameras and their buttons.</summary>
	public class Hud
	{
		public Transform canvas;
		public GameObject tapToStart, pausePanel, prizePanel, leaderboard, positionObj, startCam, chaseCam, tiltControls, buttonControls;
		public Image countdown, wrongway;
		public Sprite[] countSprites = { Build.Sprite("count3"), Build.Sprite("count2"), Build.Sprite("count1") };
		public Text position, lap;
		public Text[] names = new Text[6], prizes = new Text[3], prizesFirst = new Text[3];
		public Button camButton, pauseButton, controllerButton;
		public GameObject[] Cam => new[] { startCam, chaseCam };
	}

	/// <summary>Calls the target's public method by name when pressed; the target is fetched then, so it may be made after the HUD.</summary>
	static Action Call(Func<object> target, string method) => () => ((Action)Delegate.CreateDelegate(typeof(Action), target(), method))();

	/// <summary>The canvas, first made so the cars' speed text can go on it.</summary>
	public static Transform Canvas() => Build.Obj("Canvas").transform;

	/// <summary>Builds the HUD on the canvas. Buttons call the manager's methods (TapToSTartButton, pause, Resume, Restart, GoHome, Next) and the player's control's (CamPosition, Contoller and the hold buttons).</summary>
	public static Hud RaceHud(Transform canvas, Car player, Func<object> manager, Func<object> control)
	{
		var h = new Hud { canvas = canvas };
		h.startCam = Build.Obj("StartCamera");
		h.startCam.With<Camera>();
		h.chaseCam = Build.Obj("ChaseCamera", null, false);
		h.chaseCam.With<Camera>();
		h.chaseCam.With<CameraSmoothFollow>(f => f.target = player.target.transform);
		h.prizePanel = Build.Obj("PrizePanel", canvas);
		for (int i = 0; i < 3; i++) h.prizesFirst[i] = Build.Text("PrizeFirst" + (i + 1), h.prizePanel.transform);
		h.tapToStart = Build.Obj("TapToStart", canvas);
		Build.Button("TapToSTartButton", h.tapToStart.transform, Call(manager, "TapToSTartButton"));
		h.countdown = Build.Image("Countdown", canvas, Build.Sprite("countdown"));
		h.countdown.enabled = false;
		h.wrongway = Build.Image("WrongWay", canvas);
		h.wrongway.enabled = false;
		h.positionObj = Build.Obj("Position", canvas);
		h.position = h.positionObj.With<Text>();
		h.lap = Build.Text("Lap", canvas, "0/3");
		h.pauseButton = Build.Button("pause", canvas, Call(manager, "pause"), false);
		h.camButton = Build.Button("CamPosition", canvas, Call(control, "CamPosition"), false);
		h.controllerButton = Build.Button("Contoller", canvas, Call(control, "Contoller"), false);
		h.tiltControls = Build.Obj("TiltControls", canvas);
		h.buttonControls = Build.Obj("ButtonControls", canvas, false);
		foreach (GameObject panel in new[] { h.tiltControls, h.buttonControls })
			foreach (string b in panel == h.tiltControls ? new[] { "accel", "brake", "handbrake" } : new[] { "accel", "brake", "handbrake", "left", "right" })
				Build.Hold(b, panel.transform, Call(control, b + "hold"), Call(control, b + "release"));
		h.pausePanel = Build.Obj("PausePanel", canvas, false);
		foreach (string b in new[] { "Resume", "Restart", "GoHome" }) Build.Button(b, h.pausePanel.transform, Call(manager, b));
		h.leaderboard = Build.Obj("Leaderboard", canvas, false);
		for (int i = 0; i < 6; i++) h.names[i] = Build.Text("Place" + (i + 1), h.leaderboard.transform);
		for (int i = 0; i < 3; i++) h.prizes[i] = Build.Text("Prize" + (i + 1), h.leaderboard.transform);
		foreach (string b in new[] { "Restart", "GoHome", "Next" }) Build.Button(b, h.leaderboard.transform, Call(manager, b));
		return h;
	}
}
