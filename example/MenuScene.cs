// Scene 1 "Menu": the main menu, the story map, the quick-race panel and the garage, with
// MenuScript, MapScript, GarageManager and GraphicManager and every object they read.
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the menu scene by hand and wires each button to the menu, map or garage method of the
/// same name.
/// </summary>
public static class MenuScene
{
	static readonly string[] carNames = { "Dodge", "Mustang", "Camaro", "Lamb", "Buggati" };
	// GarageManager's colour methods per car, 1 to 6 after each.
	static readonly string[] colourMethods = { "DodgeColor", "MustangColor", "CamaroColor", "lambColor", "BuggattiColor" };

	/// <summary>
	/// Binds target's parameterless method of that name as an Action. CreateDelegate throws
	/// ArgumentException when no such method binds, so a misspelt MapTour or colour name fails
	/// while the scene is built, not when the button is tapped.
	/// </summary>
	static Action Call(object target, string method) => (Action)Delegate.CreateDelegate(typeof(Action), target, method);

	public static void Make()
	{
		Build.Obj("GraphicManager").With<GraphicManager>();
		// The garage camera starts inactive; m.cam keeps the menu camera at index 0 and the garage
		// camera at index 1.
		GameObject menuCamera = Build.Obj("MenuCamera"), garageCamera = Build.Obj("GarageCamera", null, false);
		menuCamera.With<Camera>();
		garageCamera.With<Camera>();
		MenuScript menu = Build.Obj("MenuScript").With<MenuScript>(m =>
		{
			m.cam = new[] { menuCamera, garageCamera };
			// Sixteen entries, as many as the map's flag buttons built below.
			m.allStoredData = new int[16];
			m.soundSprite = new[] { Build.Sprite("SoundOn"), Build.Sprite("SoundOff") };
			m.graphicSprite = new[] { Build.Sprite("GraphicLow"), Build.Sprite("GraphicMedium"), Build.Sprite("GraphicHigh") };
			m.lockImage = Build.Sprite("Lock");
			m.midImage = Build.Sprite("QuickMedium");
			m.HardImage = Build.Sprite("QuickHard");
			m.veryHardImage = Build.Sprite("QuickVeryHard");
		});
		Transform canvas = Build.Obj("Canvas").transform;

		// The main menu.
		Transform main = (menu.mainMenu = Build.Obj("MainMenu", canvas)).transform;
		Build.Button("StoryModeButton", main, menu.StoryModeButton);
		Build.Button("QuickRace", main, menu.QuickRace);
		Build.Button("MultiplayerButton", main, menu.MultiplayerButton);
		Build.Button("GaragePage", main, menu.GaragePage);
		menu.soundButton = Build.Button("SoundButton", main, menu.SoundButton);
		// For the graphics button only its Image is kept; Look reports that Image's sprite.
		menu.graphicImage = Build.Button("GraphicSetting", main, menu.GraphicSetting).image;
		Build.Button("TutorialButton", main, menu.TutorialButton);
		Build.Button("Leaderboard", main, menu.Leaderboard);
		Build.Button("Achievement", main, menu.Achievement);
		Build.Button("Quit", main, menu.Quit);

		// The story map: sixteen flag buttons on the Maps transform, only the first open as built.
		menu.MapArea = Build.Obj("MapArea", canvas, false);
		MapScript map = menu.MapArea.With<MapScript>(m =>
		{
			m.menu = menu;
			m.Maps = Build.Obj("Maps", menu.MapArea.transform).transform;
			m.flagRace = Build.Sprites("FlagRace", 5);
			m.flagKnockOut = Build.Sprites("FlagKnockOut", 5);
			m.flagDual = Build.Sprites("FlagDual", 5);
			m.flagButton = new Button[16];
			m.flagImageList = new Image[16];
		});
		for (int i = 0; i < 16; i++)
		{
			string name = "MapTour" + (i + 1);
			// One string names both the button and the menu method it calls. For example, i = 0
			// gives MapTour1, bound to menu.MapTour1 and the only interactable flag, while i = 15
			// gives MapTour16, which starts locked.
			map.flagButton[i] = Build.Button(name, map.Maps, Call(menu, name), i == 0);
			// The list holds the button's own Image, so a sprite change through either array lands
			// on the same component.
			map.flagImageList[i] = map.flagButton[i].image;
		}
		Build.Button("MapBackButton", menu.MapArea.transform, menu.MapBackButton);

		// The quick-race panel.
		Transform quick = (menu.QuickPanel = Build.Obj("QuickPanel", canvas, false)).transform;
		Build.Button("EasyQuickRace", quick, menu.EasyQuickRace);
		menu.midButton = Build.Button("MedQuickRace", quick, menu.MedQuickRace);
		menu.locktext1 = Build.Text("LockText1", quick, "Reach Level 5 In Story Mode To Unlock").gameObject;
		menu.hardButton = Build.Button("HardQuickRace", quick, menu.HardQuickRace);
		menu.locktext2 = Build.Text("LockText2", quick, "Reach Level 9 In Story Mode To Unlock").gameObject;
		menu.veryHardButton = Build.Button("VeryHardQuickRace", quick, menu.VeryHardQuickRace);
		menu.locktext3 = Build.Text("LockText3", quick, "Reach Level 13 In Story Mode To Unlock").gameObject;
		Build.Button("BackFromQuickRace", quick, menu.BackFromQuickRace);

		// The garage: Go and its arrows, stats against ceilings, upgrades, the lock, paint.
		menu.GarageMenu = Build.Obj("GarageMenu", canvas, false);
		Transform g = menu.GarageMenu.transform;
		// The GarageManager sits on the inactive GarageMenu and is stored both in the local
		// variable and on the menu.
		GarageManager garage = menu.garagemanger = menu.GarageMenu.With<GarageManager>(x => x.menu = menu);
		// The array order is Go, LeftGo, RightGo.
		garage.DirectGarageObj = new[] { Build.Button("Go", g, menu.Go).gameObject,
			Build.Button("LeftGo", g, garage.LeftGo).gameObject, Build.Button("RightGo", g, garage.RightGo).gameObject };
		Build.Button("GarageBackButton", g, menu.GarageBackButton);
		garage.coinsText = Build.Text("Coins", g);
		garage.MaxSpeedBGSlider = Build.Slider("MaxSpeedBGSlider", g);
		garage.MaxSpeedSlider = Build.Slider("MaxSpeedSlider", g);
		garage.AccelBGSlider = Build.Slider("AccelBGSlider", g);
		garage.AccelSlider = Build.Slider("AccelSlider", g);
		garage.BrakeBGSlider = Build.Slider("BrakeBGSlider", g);
		garage.BrakeSlider = Build.Slider("BrakeSlider", g);
		garage.HandlingBGSlider = Build.Slider("HandlingBGSlider", g);
		garage.HandlingSlider = Build.Slider("HandlingSlider", g);
		garage.engineButton = Build.Button("EngineUpgrade", g, garage.EngineUpgrade);
		garage.enginePriceText = Build.Text("EnginePrice", g);
		garage.brakeButton = Build.Button("BrakeUpgrade", g, garage.BrakeUpgrade);
		garage.brakePriceText = Build.Text("BrakePrice", g);
		garage.tyreButton = Build.Button("TyreUpgrade", g, garage.TyreUpgrade);
		garage.tyrePriceText = Build.Text("TyrePrice", g);
		// A null sprite gives a sprite named CarLock. LockInfo is a child of the lock, so the two
		// are hidden together.
		garage.carLOCkImage = Build.Image("CarLock", g, null, false).gameObject;
		garage.carLockAnim = garage.carLOCkImage.With<Animator>();
		garage.lockInfo = Build.Text("LockInfo", garage.carLOCkImage.transform);
		// The messages have no method to close them: their buttons hide them, as a button's
		// SetActive(false) call set in the editor does.
		garage.upgradeSuccess = Message("UpgradeDone", "Upgrade Done!", "CloseUpgradeDone", g);
		garage.LowBalance = Message("LowBalance", "Not Enough Coins!", "CloseLowBalance", g);

		Transform showroom = Build.Obj("Showroom").transform;
		garage.cars = new GameObject[5];
		garage.carsColor = new GameObject[5];
		garage.render = new Renderer[5];
		garage.texMain = new Texture[30];
		// The arrays indexed by c follow carNames, so index 3 is Lamb in cars, render, carsColor
		// and colourMethods alike.
		for (int c = 0; c < 5; c++)
		{
			garage.cars[c] = Build.Obj(carNames[c], showroom, false);
			// Each showroom car has a child whose Renderer holds a material named after the body.
			garage.render[c] = Build.Obj(carNames[c] + "Body", garage.cars[c].transform).With<Renderer>();
			garage.render[c].sharedMaterial = new Material(carNames[c] + "Body");
			// One inactive colour panel per car, placed under the garage canvas.
			garage.carsColor[c] = Build.Obj(carNames[c] + "Colors", g, false);
			for (int k = 0; k < 6; k++)
			{
				// Each car's six paints share one flat array. For example, c = 2 and k = 3 give
				// index 15 and texture CamaroPaint4, and the next lines add a button CamaroColor4
				// bound to garage.CamaroColor4.
				garage.texMain[6 * c + k] = new Texture(carNames[c] + "Paint" + (k + 1));
				string name = colourMethods[c] + (k + 1);
				Build.Button(name, garage.carsColor[c].transform, Call(garage, name));
			}
		}
	}

	static GameObject Message(string name, string text, string closeButton, Transform parent)
	{
		GameObject m = Build.Obj(name, parent, false);
		Build.Text(name + "Text", m.transform, text);
		// The close listener captures m, so each message hides only itself.
		Build.Button(closeButton, m.transform, () => m.SetActive(false));
		return m;
	}
}
