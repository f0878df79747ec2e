// Scene 23 "Multiplayer": the two-player online race on Track's loop. Multiplayermanager (the room's
// listener, the lobby and the invitation panel), MultiplayerRacemanger, RealTimeRanking, the
// player's car (MultiCarCustomScript, MultiplayerUserControl) and the rival's car (MultiplayerCar),
// which follows what the other copy sends.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class MultiplayerScene
{
	/// <summary>
	/// Same order as the menu's car list; index i picks one car's body, wheels and paints.
	/// </summary>
	static readonly string[] carNames = { "Dodge", "Mustang", "Camaro", "Lamb", "Buggati" };
	/// <summary>The two start slots, heading +z: the races' grid slot, from which steady steering spirals out onto the loop, and one 4 m to its right.</summary>
	public static readonly Vector3[] Slots = { Track.PlayerSlot, Track.PlayerSlot + new Vector3(4, 0, 0) };

	/// <summary>
	/// Throws ArgumentException when the named method does not bind, so a hold button with a wrong
	/// name stops the scene from being built.
	/// </summary>
	static Action Call(object target, string method) => (Action)Delegate.CreateDelegate(typeof(Action), target, method);

	public static void Make()
	{
		Build.Obj("GraphicManager").With<GraphicManager>();
		Track.Loop t = Track.NewLoop();
		Transform canvas = Track.Canvas();
		GameObject managerObj = Build.Obj("RaceManager");
		managerObj.With<AudioSource>();
		var manager = managerObj.With<MultiplayerRacemanger>();
		var mp = Build.Obj("Multiplayermanager").With<Multiplayermanager>();
		var pos = new Transform[2];
		// CarPos0 and CarPos1 are children of the track root at the two slots, and they are handed
		// to Multiplayermanager as carPOs.
		for (int i = 0; i < 2; i++) pos[i] = Build.At("CarPos" + i, t.root, Slots[i]).transform;

		// The player's car, on the first slot until the room says which is its own.
		Track.Car me = Track.NewCar("MyCar", t, 0, true, canvas);
		// Overrides the placement NewCar gave slot 0: the car goes on Slots[0] with no rotation,
		// which heads +z.
		me.go.transform.position = Slots[0];
		me.go.transform.rotation = Quaternion.identity;
		var car = me.Script<MultiCarCustomScript>(false, 50, 0.2f, 0.1f, 0.1f, 25, 65);
		var user = me.go.With<MultiplayerUserControl>(u => u.enabled = false);
		// The wheel arrays are indexed in carNames order, so wheels[1] is the Mustang's.
		var b = Track.Bodies(me);
		car.choosedCar = b.bodies;
		car.carhand = b.hands;
		car.DodgeWheel = b.wheels[0]; car.MustangWheel = b.wheels[1]; car.CamaroWheel = b.wheels[2]; car.LambWheel = b.wheels[3]; car.BuggatiWheel = b.wheels[4];

		// The rival's car: five bodies, each with the "body" that takes its paint, and their wheels.
		GameObject rival = Build.Obj("RivalCar");
		rival.layer = 10;
		rival.transform.position = Slots[1];
		// Kinematic, so forces and collisions do not move the rival; only code that sets its
		// transform does.
		rival.With<Rigidbody>(r => r.isKinematic = true);
		// The box is 2 wide, 2 tall and 4.5 long, centred 0.5 above the car's origin.
		rival.With<BoxCollider>(x => { x.center = new Vector3(0, 0.5f, 0); x.size = new Vector3(2, 2, 4.5f); });
		// Starts disabled, with PlayerID 1 against the user's 0.
		var rc = rival.With<MultiplayerCar>(c => { c.enabled = false; c.PlayerID = 1; c.lapanalyzegroup = t.lapanalyze; c.manager = manager; });
		rc.carstype = new GameObject[5];
		var wheels = new GameObject[5][];
		for (int i = 0; i < 5; i++)
		{
			rc.carstype[i] = Build.Obj(carNames[i] + "Body", rival.transform, false);
			// With runs its setter before returning, so this lambda reads the current turn's i.
			Build.Obj("body", rc.carstype[i].transform).With<Renderer>(r => r.sharedMaterial = new Material(carNames[i] + "Paint"));
			wheels[i] = Track.Wheels(rc.carstype[i].transform);
		}
		rc.DodgeWheel = wheels[0]; rc.MustangWheel = wheels[1]; rc.CamaroWheel = wheels[2]; rc.LambWheel = wheels[3]; rc.BuggatiWheel = wheels[4];
		// A separate array holding the Dodge's wheel objects. Replacing an entry leaves
		// DodgeWheel's array as it is, but the wheel objects themselves are shared.
		rc.WheelTransform = (GameObject[])wheels[0].Clone();
		rc.texMain = new Texture[30];
		// i / 6 picks the car and i % 6 + 1 picks the paint. For example, i = 13 gives
		// CamaroPaint2.
		for (int i = 0; i < 30; i++) rc.texMain[i] = new Texture(carNames[i / 6] + "Paint" + (i % 6 + 1));
		// A marker 0.8 ahead of the rival along its local z.
		rc.nextPosFake = Build.At("nextPosFake", rival.transform, new Vector3(0, 0, 0.8f)).transform;

		// Cameras: the lobby's, then the chase camera and the cockpit's.
		GameObject startCam = Build.Obj("StartCamera"), chaseCam = Build.Obj("ChaseCamera", null, false);
		startCam.With<Camera>();
		chaseCam.With<Camera>();
		chaseCam.With<CameraSmoothFollow>(f => f.target = me.target.transform);

		// The lobby: sign-in, join, the pay panel, the connecting panel, names and the invitation panel.
		GameObject lobby = Build.Obj("MultiplayerPanel", canvas);
		Transform l = lobby.transform;
		// The array order is SignIn, joinRace, then the hidden ConnectingPanel.
		mp.multiplayerneed = new[] { Build.Button("SignIn", l, mp.SignIn).gameObject, Build.Button("joinRace", l, mp.joinRace).gameObject,
			Build.Obj("ConnectingPanel", l, false) };
		Build.Button("SignOut", l, mp.SignOut);
		Build.Button("SendInvitation", l, mp.SendInvitation);
		Build.Button("Inbox", l, mp.Inbox);
		mp.images_vs_tyre = new[] { Build.Image("VS", l).gameObject, Build.Image("Tyre", l, null, false).gameObject };
		mp.playerName = new[] { Build.Text("PlayerName0", l), Build.Text("PlayerName1", l) };
		mp.payPanel = Build.Obj("PayPanel", l, false);
		Build.Button("JoinGame", mp.payPanel.transform, mp.JoinGame);
		Build.Button("No", mp.payPanel.transform, mp.No);
		mp.InvitationPanelObj = Build.Obj("InvitationPanel", l, false);
		mp.invitation_text = Build.Text("InvitationText", mp.InvitationPanelObj.transform);
		Build.Button("Accept", mp.InvitationPanelObj.transform, mp.Accept);
		Build.Button("Decline", mp.InvitationPanelObj.transform, mp.Decline);
		mp.LogText = Build.Text("LogText", canvas);
		mp.opponentName = Build.Text("OpponentName", canvas);

		// The race HUD and the result panel.
		GameObject prize = Build.Obj("PrizePanel", canvas), tapToStart = Build.Obj("TapToStart", canvas);
		Image countdown = Build.Image("Countdown", canvas), wrongway = Build.Image("WrongWay", canvas);
		// Both Images are disabled while their objects stay active, so Look skips them until the
		// Images are enabled.
		countdown.enabled = wrongway.enabled = false;
		GameObject position = Build.Obj("Position", canvas);
		// The position object gets its Text inside the setter; the same object goes to the user
		// and the manager below.
		var ranking = Build.Obj("RealTimeRanking").With<RealTimeRanking>(r => { r.realtimegroup = t.lapanalyze; r.maxPlayer = 2; r.positionText = position.With<Text>(); });
		rc.realTimeRanking = ranking;
		Text lap = Build.Text("Lap", canvas, "0/3");
		// Both buttons start not interactable, so tapping either one prints "is locked".
		Button camButton = Build.Button("CamPosition", canvas, user.CamPosition, false), controller = Build.Button("Contoller", canvas, user.Contoller, false);
		Build.Button("GiveUp", canvas, manager.GiveUp);
		GameObject tilt = Build.Obj("TiltControls", canvas), buttons = Build.Obj("ButtonControls", canvas, false);
		// The tilt panel gets accel, brake and handbrake; the button panel adds left and right and
		// starts hidden. Each name binds a pair of user methods, so accel binds accelhold and
		// accelrelease.
		foreach (GameObject panel in new[] { tilt, buttons })
			foreach (string h in panel == tilt ? new[] { "accel", "brake", "handbrake" } : new[] { "accel", "brake", "handbrake", "left", "right" })
				Build.Hold(h, panel.transform, Call(user, h + "hold"), Call(user, h + "release"));
		// A hidden result board holding GoHome and Next.
		GameObject leaderboard = Build.Obj("Leaderboard", canvas, false);
		Build.Button("GoHome", leaderboard.transform, manager.GoHome);
		Build.Button("Next", leaderboard.transform, manager.Next);

		mp.cars = rival;
		mp.mycar = me.go;
		mp.racemanager = manager;
		mp.carPOs = pos;
		user.raceManager = manager;
		user.PlayerID = 0;
		user.lap_Text = lap;
		user.lapanalyzegroup = t.lapanalyze;
		user.wrongDirgroup = t.wrongDir;
		// The wrong-way reference starts high: standing on the grid is no wrong way.
		user.predistfromwrongtrack = 100000;
		user.realTimeRanking = ranking;
		user.positionText = position;
		user.wrongway = wrongway;
		user.camObj = new[] { chaseCam, me.cockpit };
		user.contObj = new[] { tilt, buttons };
		user.mobile = true;
		user.explode = me.explode;
		user.cockpitCam = b.cockpits;
		// Index 0 is the lobby camera and index 1 the chase camera.
		manager.Cam = new[] { startCam, chaseCam };
		manager.tapToStart = tapToStart;
		manager.prizeMoneyObj = prize;
		manager.prizeMoneyFirstText = Build.Text("PrizeFirst", prize.transform);
		manager.StartUpCountImage = countdown;
		// The countdown sprites come in the order count3, count2, count1.
		manager.startupsprite = new[] { Build.Sprite("count3"), Build.Sprite("count2"), Build.Sprite("count1") };
		manager.mycar = me.go;
		manager.cars = rival;
		manager.startUpClip = Build.Clip("countdown");
		manager.CamButton = camButton;
		manager.controllerButton = controller;
		manager.carScript = car;
		manager.userCar = user;
		manager.max_lap = 4;
		// Two empty name slots, matching max_player of 2.
		manager.playersname = new string[2];
		manager.max_player = 2;
		manager.leaderboard = leaderboard;
		manager.positionText = position;
		manager.resulttext = Build.Text("Result", leaderboard.transform);
		manager.prizeMoneyText = Build.Text("Prize", leaderboard.transform);
		manager.multiplayerpanel = lobby;
		// This coins text sits in the lobby panel, not on the result board.
		manager.coinsText = Build.Text("Coins", l);
	}
}
