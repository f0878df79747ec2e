/*
 * Runs the main menu. It swaps which panel is active (main menu, map, quick race or garage) and
 * records in directGarage where the garage was entered from, so the garage's back button can
 * return there. It also stores in sceneToOpen the build index that Go later loads. Start loads the
 * sixteen stored level values first, because the quick race locks and the achievement checks both
 * read them. It then restores the mute and graphics buttons from PlayerPrefs and signs in to
 * Google Play Games to post the coin total and achievements, while Update fades the theme music
 * in.
 */
using UnityEngine;
using UnityEngine.UI;


public class MenuScript : MonoBehaviour

{
    public GameObject mainMenu;
    public GameObject MapArea;
    public GameObject GarageMenu;
    /// <summary>
    /// Index 0 is the camera active outside the garage and index 1 the one active inside it. Every
    /// garage entry and exit toggles this pair, so both entries must be set.
    /// </summary>
    public GameObject[] cam;
    public GarageManager garagemanger;
    float deltaTime;
    int n;
    /// <summary>
    /// Where the garage was opened from: 0 is the main menu, 1 the map and 2 the quick race panel.
    /// GarageBackButton sends any other value, such as the 3 set by MultiplayerButton, to the main
    /// menu.
    /// </summary>
    public int directGarage;
    public Button soundButton;
    public Sprite[] soundSprite;
    AudioSource ThemeAudio;
    /// <summary>
    /// While false, SoundManaging fades the theme out; it turns true again once the volume reaches
    /// 0.
    /// </summary>
    bool musicSlow;
    /// <summary>
    /// While true, SoundManaging fades the theme in; it turns false once the volume reaches 0.9.
    /// </summary>
    bool musicplay;
    /// <summary>
    /// Build index of the race scene that Go loads. Each race button sets it, and it stays 0 until
    /// one does.
    /// </summary>
    int sceneToOpen;
    /// <summary>
    /// Needs at least 16 entries, because loadAllStoredData writes Level1 to Level16 into indices 0
    /// to 15 and does not resize the array.
    /// </summary>
    public int[] allStoredData;
    public Image graphicImage;			// Image component of the graphic switching button
    public Sprite[] graphicSprite;		// Sprite images for graphic switch button	
    //For Quickrace
    public GameObject QuickPanel;
    public GameObject locktext1;
    public GameObject locktext2;
    public GameObject locktext3;
    public Button midButton;
    public Button hardButton;
    public Button veryHardButton;
    public Sprite lockImage;
    public Sprite midImage;
    public Sprite HardImage;
    public Sprite veryHardImage;

    // Use this for initialization
    void Start()
    {
       
		// Puts time back at normal speed in case it was left scaled, since the music fade steps by
		// Time.deltaTime.
		Time.timeScale = 1;
        // The theme AudioSource is found by tag, so an object tagged ThemeSong with an AudioSource
        // must exist when the menu starts.
        ThemeAudio = GameObject.FindGameObjectWithTag("ThemeSong").GetComponent<AudioSource>();
        SoundButtonCheck();
        // Starts the fade-in and leaves the fade-out idle.
        musicplay = true;
        musicSlow = true;
        // Must run before QuickRaceFormat and before any achievement check, because both read
        // allStoredData.
        loadAllStoredData();

        // A missing key reads 0, so the first graphics sprite is shown by default.
        SetGraphicButton(PlayerPrefs.GetInt("graphic")); // get graphic setting from playerprefs
        // A stored Start value of 1 skips the main menu and opens the map directly.
        if (PlayerPrefs.GetInt("Start") == 1)
        {
            StoryModeButton();
        }

        //Google Services
        authenticateGoogleService ();
        //For quickRace
        QuickRaceFormat ();
    }

	/// <summary>
	/// If the player is already signed in, posts the stored coin count to the leaderboard and
	/// checks achievements at once. Otherwise it configures and activates Play Games as the Social
	/// backend and does the same work inside the sign-in callback. The empty callbacks leave report
	/// results unused.
	/// </summary>
	void authenticateGoogleService()
	{
		if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
		{
		    Social.ReportScore(PlayerPrefs.GetInt("coins"), "YOUR_LEADERBOARD_ID", (bool succ) =>
			{
			});
                AchievementGame();
		}
		else
		{
			// The builder registers OnInvitationReceived as the invitation handler before the
			// platform instance is created.
			GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder()
				.WithInvitationDelegate(OnInvitationReceived).Build();

			// The configuration is applied before Activate, which makes Play Games the platform
			// behind the Social calls that follow.
			GooglePlayGames.PlayGamesPlatform.InitializeInstance (config);
			GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
			GooglePlayGames.PlayGamesPlatform.Activate ();
			// The callback runs the same score and achievement work as the signed-in branch; it
			// does not read the success flag.
			Social.localUser.Authenticate((bool success) =>
            {
                Social.ReportScore(PlayerPrefs.GetInt("coins"), "YOUR_LEADERBOARD_ID", (bool succ) =>
                {
                });
               AchievementGame();
        });
		}
	}

    /// <summary>
    /// Only logs the invitation; nothing here accepts or declines it.
    /// </summary>
    public void OnInvitationReceived(GooglePlayGames.BasicApi.Multiplayer.Invitation invitation, bool shouldAutoAccept)
    {
        Debug.Log("androidclient configurstion OnInvitationReceived:::" + invitation + ":::" + shouldAutoAccept);
    }
    /// <summary>
    /// Reports the coin count and then opens the leaderboard UI, signing in first when needed. The
    /// UI opens without waiting for the report's callback.
    /// </summary>
    public void Leaderboard()
    {
        if (!GooglePlayGames.PlayGamesPlatform.Instance.localUser.authenticated)
        {
            // Activate sets Play Games as the Social platform before sign-in is requested.
            GooglePlayGames.PlayGamesPlatform.Activate();
            Social.localUser.Authenticate((bool success) =>
         {
             Social.ReportScore(PlayerPrefs.GetInt("coins"), "YOUR_LEADERBOARD_ID", (bool succ) =>
              {
              });
             Social.ShowLeaderboardUI();
         });
        }
        else
        {
            Social.ReportScore(PlayerPrefs.GetInt("coins"), "YOUR_LEADERBOARD_ID", (bool succ) =>
             {
             });
            Social.ShowLeaderboardUI();
        }           
    }
		
	/// <summary>
	/// Checks achievements before opening the achievements UI, signing in first when not yet
	/// authenticated.
	/// </summary>
	public void Achievement()
	{
            if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
	    	{
                AchievementGame();
	    		Social.ShowAchievementsUI();
	    	}
	    	else
	    	{
	    		GooglePlayGames.PlayGamesPlatform.Activate();
	    		Social.localUser.Authenticate((bool success) =>
	    		{
                    AchievementGame();
                    Social.ShowAchievementsUI();
                });
	    	}
    	
	}
    /// <summary>
    /// Each of the first four checks completes an achievement when all four levels of one group
    /// (Levels 1–4, 5–8, 9–12 or 13–16) hold a stored value above 3; the last check needs only
    /// Level16. For example, Level5–8 values of 4, 5, 4 and 3 do not unlock the second achievement,
    /// since 3 is not above 3. Progress 100 reports the achievement as fully unlocked.
    /// </summary>
    private void AchievementGame()
    {
        if (allStoredData[0] > 3 && allStoredData[1] > 3 && allStoredData[2] > 3 && allStoredData[3] > 3)
        {
            Social.ReportProgress("YOUR_ACHIEVEMENT_ID_1", 100, (bool success) =>
            {
            });
        }
        if (allStoredData[4] > 3 && allStoredData[5] > 3 && allStoredData[6] > 3 && allStoredData[7] > 3)
        {
            Social.ReportProgress("YOUR_ACHIEVEMENT_ID_2", 100, (bool success) =>
            {
            });
        }
        if (allStoredData[8] > 3 && allStoredData[9] > 3 && allStoredData[10] > 3 && allStoredData[11] > 3)
        {
            Social.ReportProgress("YOUR_ACHIEVEMENT_ID_3", 100, (bool success) =>
            {
            });
        }
        if (allStoredData[12] > 3 && allStoredData[13] > 3 && allStoredData[14] > 3 && allStoredData[15] > 3)
        {
            Social.ReportProgress("YOUR_ACHIEVEMENT_ID_4", 100, (bool success) =>
            {
            });
        }
        if (allStoredData[15] > 3)
        {
            Social.ReportProgress("YOUR_ACHIEVEMENT_ID_5", 100, (bool success) =>
            {
            });
        }
    }

    void SoundManaging() //Controls the music sound effects
    {
        // The fade-out runs only while musicSlow is false and stops itself at volume 0.
        if (!musicSlow)
        {
            ThemeAudio.volume -= 0.1f * Time.deltaTime;
            if (ThemeAudio.volume <= 0)
            {
                musicSlow = true;
            }

        }
        if (musicplay)
        {
            // Volume rises by 0.1 per second of frame time, so a fade from 0 to the 0.9 cap takes
            // about nine seconds whatever the frame rate.
            ThemeAudio.volume += 0.1f * Time.deltaTime;
            // The last step is not clamped, so the volume can end slightly above 0.9.
            if (ThemeAudio.volume >= 0.9f)
            {

                musicplay = false;
            }
        }
    }

    void loadAllStoredData()  //Loads all the level player score that has been stored before
    {
        // A level key that was never saved reads 0, which the quick race code treats as locked.
        allStoredData[0] = PlayerPrefs.GetInt("Level1");
        allStoredData[1] = PlayerPrefs.GetInt("Level2");
        allStoredData[2] = PlayerPrefs.GetInt("Level3");
        allStoredData[3] = PlayerPrefs.GetInt("Level4");
        allStoredData[4] = PlayerPrefs.GetInt("Level5");
        allStoredData[5] = PlayerPrefs.GetInt("Level6");
        allStoredData[6] = PlayerPrefs.GetInt("Level7");
        allStoredData[7] = PlayerPrefs.GetInt("Level8");
        allStoredData[8] = PlayerPrefs.GetInt("Level9");
        allStoredData[9] = PlayerPrefs.GetInt("Level10");
        allStoredData[10] = PlayerPrefs.GetInt("Level11");
        allStoredData[11] = PlayerPrefs.GetInt("Level12");
        allStoredData[12] = PlayerPrefs.GetInt("Level13");
        allStoredData[13] = PlayerPrefs.GetInt("Level14");
        allStoredData[14] = PlayerPrefs.GetInt("Level15");
        allStoredData[15] = PlayerPrefs.GetInt("Level16");

    }

    void Update()
    {

        SoundManaging(); //Controls the music sounds

    }

    /// <summary>
    /// Also called from Start when the stored Start value is 1.
    /// </summary>
    public void StoryModeButton() //For storymode 
    {
        mainMenu.SetActive(false);
        MapArea.SetActive(true);
    }

    void QuickRaceFormat()//Format for the Quick Race buttons
    {
        //For levels
        //For 05 level
        if (allStoredData[4] > 0)
        {
            // overrideSprite replaces the button's image without changing its assigned sprite. The
            // lock sprite and lock text show while Level5 has no stored value above 0, and the
            // same pattern applies to Level9 and Level13 below. This runs only from Start, so the
            // buttons reflect the values loaded then.
            midButton.image.overrideSprite = midImage;
            locktext1.SetActive(false);
        }
        else
        {
            midButton.image.overrideSprite = lockImage;
            locktext1.SetActive(true);
        }
        //For 09 level

        if (allStoredData[8] > 0)
        {
            hardButton.image.overrideSprite = HardImage;
            locktext2.SetActive(false);
        }
        else
        {
            hardButton.image.overrideSprite = lockImage;
            locktext2.SetActive(true);
        }

        //For 13 level

        if (allStoredData[12] > 0)
        {
            veryHardButton.image.overrideSprite = veryHardImage;
            locktext3.SetActive(false);
        }
        else
        {
            veryHardButton.image.overrideSprite = lockImage;
            locktext3.SetActive(true);
        }
    }


    //For Quick race page 
    public void QuickRace()
    {
        QuickPanel.SetActive(true);
        mainMenu.SetActive(false);
    }

    public void BackFromQuickRace() //Back to Menu from quickRace
    {
        QuickPanel.SetActive(false);
        mainMenu.SetActive(true);
    }

    public void EasyQuickRace()  // For selecting easy quick race
    {
        // Easy quick race is always open. directGarage 2 makes the garage's back button return to
        // the quick race panel.
        directGarage = 2;
        garagemanger.choosedCar = 0;
        GoToGarage ();
        // sceneToOpen is only read when Go runs, so setting it after GoToGarage is still in time.
        sceneToOpen = 19;
    }

    public void MedQuickRace() // For selecting Medium quick race
    {
        // Uses the same unlock test as QuickRaceFormat, so pressing a locked button does nothing;
        // the hard and very hard races gate the same way on Level9 and Level13.
        if (allStoredData[4] > 0)
        {
            directGarage = 2;
            garagemanger.choosedCar = 1;
            GoToGarage ();
            sceneToOpen = 20;
        }
        else
        { }
    }

    public void HardQuickRace() // For selecting hard quick race
    {
        if (allStoredData[8] > 0)
        {
            directGarage = 2;
            garagemanger.choosedCar = 3;
            GoToGarage ();
            sceneToOpen = 21;
        }
        else
        { }
    }

    public void VeryHardQuickRace() // For selecting Very hard quick race
    {
        if (allStoredData[12] > 0)
        {
            directGarage = 2;
            garagemanger.choosedCar = 4;
            GoToGarage ();
            sceneToOpen = 22;
        }
        else
        { }
    }

    //MultiPlayer Button
    public void MultiplayerButton()
    {
        // directGarage 3 reaches only the final else in GarageBackButton, which returns to the
        // main menu.
        directGarage = 3;
        garagemanger.choosedCar = 0;
        // This entry hides mainMenu rather than the map or the quick race panel.
        GotoGaragefromMulti ();
        sceneToOpen = 23;
    }
    //For Game Buttons 
    public void GarageBackButton() //Back button from garage scene
    {
        // Restores the panel the garage was entered from, then hides the garage and swaps the
        // cameras back.
        if (directGarage == 0)
        {
            mainMenu.SetActive(true);
        }
        else if (directGarage == 1)
        {
            MapArea.SetActive(true);
        }
        else if (directGarage == 2)
        {
            QuickPanel.SetActive(true);
        }
        else
        {
            mainMenu.SetActive(true);
        }
        GarageMenu.SetActive(false);
        cam[0].SetActive(true);
        cam[1].SetActive(false);
    }

    //Menu Options related to Game
    public void SoundButton() // Set volume
    {
        // Toggles between 0 and 1; any other stored value also becomes 0.
        if (PlayerPrefs.GetInt("Sound") == 0)
        {
            PlayerPrefs.SetInt("Sound", 1);
        }
        else
        {
            PlayerPrefs.SetInt("Sound", 0);
        }
        SoundButtonCheck();
    }

    void SoundButtonCheck()
    {
        // 0 means sound on. AudioListener.pause silences every audio source at once, the theme
        // music included.
        if (PlayerPrefs.GetInt("Sound") == 0)
        {
            AudioListener.pause = false;
            soundButton.image.overrideSprite = soundSprite[0];
        }
        else
        {
            AudioListener.pause = true;
            soundButton.image.overrideSprite = soundSprite[1];
        }
    }

	public void GraphicSetting()
	{
		// Cycles graphic through 0, 1, 2 and back to 0. A stored value outside that range matches
		// no branch and is passed on unchanged.
		if (PlayerPrefs.GetInt ("graphic") == 0)
		{
			PlayerPrefs.SetInt ("graphic", 1);
		}
		else if (PlayerPrefs.GetInt ("graphic") == 1)
		{
			PlayerPrefs.SetInt ("graphic", 2);
		}
		else if (PlayerPrefs.GetInt ("graphic") == 2)
		{
			PlayerPrefs.SetInt ("graphic", 0);
		}
		SetGraphicButton (PlayerPrefs.GetInt ("graphic"));
	}
	void SetGraphicButton(int graphicStatusarg)
	{
		// graphicSprite needs an entry for each value GraphicSetting can store, 0 to 2.
		graphicImage.overrideSprite = graphicSprite [graphicStatusarg];
	}
	public void TutorialButton()// For Tutorial
	{
		
		// Loads the scene by name, unlike Go, which loads by build index.
		Application.LoadLevel("Tutorial");
		
	}
    public void Quit()
    {
        Application.Quit();
    }

	//************************************Goto Garage or levels Methods *****************************************************
	public void Go() //From garage to race level
    {
		// If no race button has set sceneToOpen this session, the index loaded is 0.
		Application.LoadLevel(sceneToOpen);
    }
    void GoToGarage()
    {
        // Hides both the map and the quick race panel, so the same method serves entries from
        // either.
        MapArea.SetActive(false);
        QuickPanel.SetActive(false);
        GarageMenu.SetActive(true);
        cam[0].SetActive(false);
        cam[1].SetActive(true);
    }
    void GotoGaragefromMulti()
    {
        mainMenu.SetActive(false);
        GarageMenu.SetActive(true);
        cam[0].SetActive(false);
        cam[1].SetActive(true);
    }
    // Goto levels from MapArea
    public void MapTour1()
    {
        // Map levels 1 to 16 open scenes 3 to 18, level n giving scene n + 2. Each group of four
        // levels uses one car: 0, 1, 3, then 4. The car is also saved as mycar, which
        // MultiCarCustomScript reads when a race starts; the quick race buttons do not save it.
        directGarage = 1;
        PlayerPrefs.SetInt("mycar", 0);
        garagemanger.choosedCar = 0;
        GoToGarage();
        sceneToOpen = 3;
    }
    public void MapTour2()
    {
        directGarage = 1;
        PlayerPrefs.SetInt("mycar", 0);
        garagemanger.choosedCar = 0;
        GoToGarage();
        sceneToOpen = 4;
    }
    public void MapTour3()
    {
        directGarage = 1;
        PlayerPrefs.SetInt("mycar", 0);
        garagemanger.choosedCar = 0;
        GoToGarage();
        sceneToOpen = 5;
    }
    public void MapTour4()
    {
        directGarage = 1;
        PlayerPrefs.SetInt("mycar", 0);
        garagemanger.choosedCar = 0;
        GoToGarage();
        sceneToOpen = 6;
    }
    public void MapTour5()
    {
        directGarage = 1;
        PlayerPrefs.SetInt("mycar", 1);
        garagemanger.choosedCar = 1;
        GoToGarage();
        sceneToOpen = 7;
    }
    public void MapTour6()
    {
        directGarage = 1;
        PlayerPrefs.SetInt("mycar", 1);
        garagemanger.choosedCar = 1;
        GoToGarage();
        sceneToOpen = 8;
    }
    public void MapTour7()
    {
        directGarage = 1;
        PlayerPrefs.SetInt("mycar", 1);
        garagemanger.choosedCar = 1;
        GoToGarage();
        sceneToOpen = 9;
    }
    public void MapTour8()
    {
        directGarage = 1;
        PlayerPrefs.SetInt("mycar", 1);
        garagemanger.choosedCar = 1;
        GoToGarage();
        sceneToOpen = 10;
    }
    public void MapTour9()
    {
        directGarage = 1;
        PlayerPrefs.SetInt("mycar", 3);
        garagemanger.choosedCar = 3;
        GoToGarage();
        sceneToOpen = 11;
    }
    public void MapTour10()
    {
        directGarage = 1;
        PlayerPrefs.SetInt("mycar", 3);
        garagemanger.choosedCar = 3;
        GoToGarage();
        sceneToOpen = 12;
    }
    public void MapTour11()
    {
        directGarage = 1;
        PlayerPrefs.SetInt("mycar", 3);
        garagemanger.choosedCar = 3;
        GoToGarage();
        sceneToOpen = 13;
    }
    public void MapTour12()
    {
        directGarage = 1;
        PlayerPrefs.SetInt("mycar", 3);
        garagemanger.choosedCar = 3;
        GoToGarage();
        sceneToOpen = 14;
    }
    public void MapTour13()
    {
        directGarage = 1;
        PlayerPrefs.SetInt("mycar", 4);
        garagemanger.choosedCar = 4;
        GoToGarage();
        sceneToOpen = 15;
    }
    public void MapTour14()
    {
        directGarage = 1;
        PlayerPrefs.SetInt("mycar", 4);
        garagemanger.choosedCar = 4;
        GoToGarage();
        sceneToOpen = 16;
    }
    public void MapTour15()
    {
        directGarage = 1;
        PlayerPrefs.SetInt("mycar", 4);
        garagemanger.choosedCar = 4;
        GoToGarage();
        sceneToOpen = 17;
    }
    public void MapTour16()
    {
        directGarage = 1;
        PlayerPrefs.SetInt("mycar", 4);
        garagemanger.choosedCar = 4;
        GoToGarage();
        sceneToOpen = 18;
    }

    public void GaragePage()// Goto Garage Page from MainMenu
    {
        // directGarage 0 sends Back to the main menu; sceneToOpen is left as it was, so a later Go
        // loads the last race chosen or index 0.
        directGarage = 0;
        GoToGarageDirect();
    }
    void GoToGarageDirect() //Garage from mainmenu
    {
        mainMenu.SetActive(false);
        GarageMenu.SetActive(true);
        cam[0].SetActive(false);
        cam[1].SetActive(true);
    }
    //For map Buttons
    public void MapBackButton()// For back button from MapAre to Main Menu
    {
        mainMenu.SetActive(true);
        MapArea.SetActive(false);
    }


}
