// The race levels (1, 2, 5, 6, 9, 10, 13, 14: RacemanagerMain, UserControl, AIcontrol) and the
// quick races (scenes 19 to 22: QuickRacemanger, QuickUserControl, QuickAIControl), on Track's loop.
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds both kinds of race scene from one generic Scene method; the type arguments pick the
/// manager, car script, user control, AI control and camera helper.
/// </summary>
public static class RaceScene
{
	/// <summary>
	/// Index 0 is the player and 1 to 5 are the AI cars. The manager gets a clone, so changes to
	/// its copy leave this array as it is.
	/// </summary>
	public static readonly string[] Names = { "You", "Blaze", "Nitro", "Viper", "Ghost", "Rook" };
	// The AI tuning, kept here under its first names for the scenes that read it from here.
	public static readonly float[,] Ai = Track.AiTuning;
	/// <summary>
	/// Aliases of Track's values, kept under these names.
	/// </summary>
	public const float AiSteer = Track.AiSteer, AiMaxSteer = Track.AiMaxSteer, AiDistFromPath = Track.AiDistFromPath;

	/// <summary>Story race level n.</summary>
	public static void Level(int n) => Scene<RacemanagerMain, CarCustomScript, UserControl, AIcontrol, TargetCameraHelper>(n, "Level" + n, "Level" + (n + 1), 0, null);

	/// <summary>Quick race of difficulty n (1 easy to 4 very hard): the AI cars are 5 faster a step.</summary>
	public static void Quick(int n) => Scene<QuickRacemanger, QuickCarCustomSCript, QuickUserControl, QuickAIControl, TargetHelperQuick>(n, null, null, 5 * (n - 1), QuickBodies);

	/// <summary>
	/// Passed only by Quick. It wires the player car's five bodies, hands and wheels, Dodge to
	/// Buggati in order, into the quick car script, and the cockpit cameras into the user control.
	/// </summary>
	static void QuickBodies(Track.Car c, QuickCarCustomSCript s, QuickUserControl u)
	{
		var b = Track.Bodies(c);
		s.choosedCar = b.bodies;
		s.carhand = b.hands;
		s.DodgeWheel = b.wheels[0]; s.MustangWheel = b.wheels[1]; s.CamaroWheel = b.wheels[2]; s.LambWheel = b.wheels[3]; s.BuggatiWheel = b.wheels[4];
		u.cockpitCam = b.cockpits;
	}

	/// <summary>
	/// A null status skips the level names, as quick races do. faster is 5 * (n - 1), so quick
	/// difficulty 3 passes 10 and story levels pass 0. extra runs after the user control is wired
	/// and before the manager is.
	/// </summary>
	static void Scene<TManager, TCar, TUser, TAi, TTarget>(int level, string status, string next, float faster, Action<Track.Car, TCar, TUser> extra)
		where TManager : MonoBehaviour, new() where TCar : MonoBehaviour, new() where TUser : MonoBehaviour, new()
		where TAi : MonoBehaviour, new() where TTarget : MonoBehaviour, new()
	{
		Build.Obj("GraphicManager").With<GraphicManager>();
		Track.Loop t = Track.NewLoop();
		Transform canvas = Track.Canvas();
		GameObject managerObj = Build.Obj("RaceManager");
		managerObj.With<AudioSource>();
		TManager manager = managerObj.With<TManager>();

		Track.Car player = Track.NewCar("PlayerCar", t, 0, true, canvas);
		player.target.With<TTarget>();
		TCar playerScript = player.PlayerScript<TCar>();
		TUser user = player.go.With<TUser>(u => u.enabled = false);
		// The finish hands the player's car to its AI, which drives on without reporting a lap.
		TAi playerAi = Track.Set(Track.AiControl(player.go.With<TAi>(a => a.enabled = false), t, 0), "ranksend", true);
		Track.Hud h = Track.RaceHud(canvas, player, () => manager, () => user);

		var ranking = Build.Obj("RealTimeRanking").With<RealTimeRanking>(r => { r.realtimegroup = t.lapanalyze; r.maxPlayer = 6; r.positionText = h.position; });
		var ais = new GameObject[5];
		for (int i = 0; i < 5; i++)
		{
			// AI cars take grid slots 1 to 5, since slot 0 is the player's, and are named AICar1
			// to AICar5.
			Track.Car c = Track.NewCar("AICar" + (i + 1), t, i + 1, false);
			c.AiScript<TCar>(i + 1, faster);
			// Each AI control starts disabled and reports to the same manager and ranking as the
			// player's own AI.
			Track.Set(Track.AiControl(c.go.With<TAi>(a => a.enabled = false), t, i + 1), "raceManager", manager, "realTimeRanking", ranking);
			ais[i] = c.go;
		}
		Track.Set(playerAi, "raceManager", manager, "realTimeRanking", ranking);

		Track.Set(user, "raceManager", manager, "PlayerID", 0, "lap_Text", h.lap, "lapanalyzegroup", t.lapanalyze, "realTimeRanking", ranking,
			"wrongDirgroup", t.wrongDir, "predistfromwrongtrack", Track.FirstWrongWayReference, "positionText", h.positionObj, "wrongway", h.wrongway,
			"camObj", new[] { h.chaseCam, player.cockpit }, "contObj", new[] { h.tiltControls, h.buttonControls }, "mobile", true, "explode", player.explode);
		extra?.Invoke(player, playerScript, user);

		Track.Set(manager, "Cam", h.Cam, "tapToStart", h.tapToStart, "pauseObj", h.pausePanel, "prizeMoneyObj", h.prizePanel,
			"StartUpCountImage", h.countdown, "startupsprite", h.countSprites, "mycar", player.go, "cars", ais, "startUpClip", Build.Clip("countdown"),
			"CamButton", h.camButton, "PauseButton", h.pauseButton, "controllerButton", h.controllerButton, "carScript", playerScript, "userCar", user,
			"max_lap", 4, "playersname", (string[])Names.Clone(), "ranking", new string[6], "max_player", 6, "nametext", h.names,
			"leaderboard", h.leaderboard, "positionText", h.positionObj, "Level_Count", level, "prizeMoneyText", h.prizes, "prizeMoneyFirstText", h.prizesFirst);
		if (status != null) Track.Set(manager, "levelSatusName", status, "nextlevelSatusName", next);
	}
}
