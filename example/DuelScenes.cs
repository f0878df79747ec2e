// The knockout levels (3, 7, 11, 15: KnockOutManager, UserCarControlKnockout, AICarControlKnockout,
// six cars each with a Knockouthelper, max_lap 6) and the dual levels (4, 8, 12, 16: DualRaceManager,
// UserControlDual, AIControlDual, two cars, max_lap 4), on Track's loop with the race HUD.
using UnityEngine;
using UnityEngine.UI;

public static class DuelScenes
{
	/// <summary>The dual rival's slot, with its tuning: the first-run car driven by the README's steering beats it.</summary>
	public const int DualSlot = 3;

	/// <summary>Story knockout level n.</summary>
	public static void Knockout(int n)
	{
		var s = Scene<KnockOutManager, UserCarControlKnockout, AICarControlKnockout>(n, 6, "knockoutManager");
		var all = new GameObject[6];
		all[0] = s.player.go;
		for (int i = 0; i < 5; i++) all[i + 1] = s.ais[i];
		foreach (GameObject car in all) car.With<Knockouthelper>();
		Track.Set(s.ranking, "knockOutStatus", true, "manager", s.manager);
		Track.Set(s.manager, "max_lap", 6, "max_player", 6, "knockoutcar", all, "resultText", s.result, "prizeMoneyText", s.prize,
			"prizeMoneyFirstText", s.hud.prizesFirst);
	}

	/// <summary>Story dual level n: the player against one AI rival.</summary>
	public static void Dual(int n)
	{
		var s = Scene<DualRaceManager, UserControlDual, AIControlDual>(n, 2, "raceManager");
		s.hud.prizesFirst[1].gameObject.SetActive(false);
		s.hud.prizesFirst[2].gameObject.SetActive(false);
		Track.Set(s.manager, "max_lap", 4, "max_player", 2, "resulttext", s.result, "prizeMoneyText", s.prize,
			"prizeMoneyFirstText", s.hud.prizesFirst[0]);
	}

	class Parts<TManager>
	{
		public TManager manager;
		public Track.Car player;
		public GameObject[] ais;
		public RealTimeRanking ranking;
		public Track.Hud hud;
		public Text result, prize;
	}

	/// <summary>What both modes share: the track, the player's car with its control and its AI, the AI cars, the HUD and the ranking.</summary>
	static Parts<TManager> Scene<TManager, TUser, TAi>(int level, int cars, string managerField)
		where TManager : MonoBehaviour, new() where TUser : MonoBehaviour, new() where TAi : MonoBehaviour, new()
	{
		var s = new Parts<TManager>();
		Build.Obj("GraphicManager").With<GraphicManager>();
		Track.Loop t = Track.NewLoop();
		Transform canvas = Track.Canvas();
		GameObject managerObj = Build.Obj("RaceManager");
		managerObj.With<AudioSource>();
		s.manager = managerObj.With<TManager>();

		s.player = Track.NewCar("PlayerCar", t, 0, true, canvas);
		s.player.target.With<TargetCameraHelper>();
		CarCustomScript playerScript = s.player.PlayerScript<CarCustomScript>();
		TUser user = s.player.go.With<TUser>(u => u.enabled = false);
		// The finish hands the player's car to its AI, which drives on without reporting a lap.
		TAi playerAi = Track.Set(Track.AiControl(s.player.go.With<TAi>(a => a.enabled = false), t, 0), "ranksend", true);
		TManager manager = s.manager;
		s.hud = Track.RaceHud(canvas, s.player, () => manager, () => user);
		// The leaderboard shows the mode's result and prize; the race's place list is not read here.
		s.result = s.hud.names[0];
		s.result.gameObject.name = "Result";
		s.prize = s.hud.prizes[0];
		s.prize.gameObject.name = "Prize";
		for (int i = 1; i < 6; i++) s.hud.names[i].gameObject.SetActive(false);
		for (int i = 1; i < 3; i++) s.hud.prizes[i].gameObject.SetActive(false);

		s.ranking = Build.Obj("RealTimeRanking").With<RealTimeRanking>(r => { r.realtimegroup = t.lapanalyze; r.maxPlayer = cars; r.positionText = s.hud.position; });
		s.ais = new GameObject[cars - 1];
		for (int i = 0; i < cars - 1; i++)
		{
			int slot = cars == 2 ? DualSlot : i + 1;
			Track.Car c = Track.NewCar("AICar" + (i + 1), t, slot, false);
			c.AiScript<CarCustomScript>(slot);
			Track.Set(Track.AiControl(c.go.With<TAi>(a => a.enabled = false), t, slot), managerField, s.manager, "realTimeRanking", s.ranking, "PlayerID", i + 1);
			s.ais[i] = c.go;
		}
		Track.Set(playerAi, managerField, s.manager, "realTimeRanking", s.ranking);

		Track.Set(user, managerField, s.manager, "PlayerID", 0, "lap_Text", s.hud.lap, "lapanalyzegroup", t.lapanalyze, "realTimeRanking", s.ranking,
			"wrongDirgroup", t.wrongDir, "predistfromwrongtrack", Track.FirstWrongWayReference, "positionText", s.hud.positionObj, "wrongway", s.hud.wrongway,
			"camObj", new[] { s.hud.chaseCam, s.player.cockpit }, "contObj", new[] { s.hud.tiltControls, s.hud.buttonControls }, "mobile", true,
			"explode", s.player.explode);
		Track.Set(s.manager, "Cam", s.hud.Cam, "tapToStart", s.hud.tapToStart, "pauseObj", s.hud.pausePanel, "prizeMoneyObj", s.hud.prizePanel,
			"StartUpCountImage", s.hud.countdown, "startupsprite", s.hud.countSprites, "mycar", s.player.go, "cars", s.ais,
			"startUpClip", Build.Clip("countdown"), "CamButton", s.hud.camButton, "PauseButton", s.hud.pauseButton,
			"controllerButton", s.hud.controllerButton, "carScript", playerScript, "userCar", user, "leaderboard", s.hud.leaderboard,
			"positionText", s.hud.positionObj, "Level_Count", level, "levelSatusName", "Level" + level, "nextlevelSatusName", "Level" + (level + 1));
		return s;
	}
}
