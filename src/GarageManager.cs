/*
 * Runs a garage screen for five cars, selected by choosedCar in the range 0 to 4. Each car has a
 * fixed cap shown on a background slider and a stored upgrade level shown on a foreground slider;
 * both come from PlayerPrefs. The screen prices the engine, brake and tyre upgrades from the
 * current level and spends coins to raise those levels. OnEnable sets panel visibility from
 * menu.directGarage, then CarProfil, setCoins and CheckCarLock refresh the car, sliders, prices,
 * coins and lock state, and LeftGo and RightGo repeat that refresh after changing the car. Each
 * successful upgrade writes PlayerPrefs and then reloads the sliders and prices through
 * SetAllSliderBGValue. The color methods swap a material texture and store the chosen color index
 * under a per-car key.
 */
using UnityEngine;
using UnityEngine.UI;

public class GarageManager : MonoBehaviour {

	/// <summary>
	/// Holds six textures per car in consecutive blocks: car k uses texMain[6k] to texMain[6k+5],
	/// so the color methods need at least 30 entries.
	/// </summary>
	public Texture[]       texMain;	
	/// <summary>
	/// Holds one renderer per car index, 0 to 4. The color methods change its sharedMaterial, so
	/// every renderer using that material shows the new texture.
	/// </summary>
	public Renderer[]      render;
	public Sprite[]        logo;
	public Image           logoImage;

	/// <summary>
	/// Each BG slider shows the chosen car's cap and its partner shows the stored level. SetPrice
	/// treats an upgrade as complete once the level slider reaches its BG slider. Acceleration has
	/// no price or button of its own.
	/// </summary>
	public Slider AccelBGSlider,
				  AccelSlider;
	public Slider MaxSpeedBGSlider,
				  MaxSpeedSlider;
	public Slider BrakeBGSlider,
				  BrakeSlider;
	public Slider HandlingBGSlider,
			      HandlingSlider;

	/// <summary>
	/// These texts and buttons are written by SetPrice, one pair each for the engine (max speed),
	/// brake and tyre (handling) upgrades.
	/// </summary>
	public Text enginePriceText,
				brakePriceText,
				tyrePriceText;
	public Button engineButton,
				  brakeButton,
				  tyreButton;

	/// <summary>
	/// These are per-car caps. They are assigned in SetAllSliderBGValue each time it runs rather
	/// than at declaration. Accel and brake caps are fractions below 1, while speed and handling
	/// caps are in the tens.
	/// </summary>
	float DodgeAccelBG, DodgeSpeedBG, DodgeBrakeBG, DodgeHandlingBG;
	float MustangAccelBG, MustangSpeedBG, MustangBrakeBG, MustangHandlingBG;
	float CamaroAccelBG , CamaroSpeedBG, CamaroBrakeBG, CamaroHandlingBG;
	float LambAccelBG, LambSpeedBG, LambBrakeBG, LambHandlingBG;
	float BuggatiAccelBG, BuggatiSpeedBG, BuggatiBrakeBG, BuggatiHandlingBG;

	/// <summary>
	/// Indexed by choosedCar. CarProfil loops over indices 0 to 4, so each array needs at least
	/// five entries.
	/// </summary>
	public GameObject[] cars;
	public GameObject[] carsColor;
	public int choosedCar;

	public MenuScript menu;

	/// <summary>
	/// Three objects toggled by menu.directGarage. Index 0 is also hidden by CheckCarLock for a
	/// locked car.
	/// </summary>
	public GameObject[] DirectGarageObj;

	public Text coinsText;
	/// <summary>
	/// Feedback panels that the upgrade methods activate; nothing here deactivates them.
	/// </summary>
	public GameObject  upgradeSuccess,LowBalance;

	

	/// <summary>
	/// Set by CheckCarLock. While true, the three upgrade methods spend nothing and play the lock
	/// animation instead.
	/// </summary>
	bool carLock;
	public GameObject carLOCkImage;
	public Text lockInfo;
	public Animator carLockAnim;

	/// <summary>
	/// The order matters: visibility is set first, so CheckCarLock can then override
	/// DirectGarageObj[0]. For example, with directGarage 2 and a locked car, index 0 is first
	/// shown and then hidden again.
	/// </summary>
	void OnEnable()
	{
		// decide wheter garage or else
		if(menu.directGarage == 0)
		{
			DirectGarageObj[0].SetActive(false);
			DirectGarageObj[1].SetActive(true);
			DirectGarageObj[2].SetActive(true);
		}
		else if(menu.directGarage == 1)
		{
			DirectGarageObj[0].SetActive(true);
			DirectGarageObj[1].SetActive(false);
			DirectGarageObj[2].SetActive(false);
		}
		else if(menu.directGarage == 2)
		{
			DirectGarageObj[0].SetActive(true);
			DirectGarageObj[1].SetActive(true);
			DirectGarageObj[2].SetActive(true);

		}
		else
		{
			DirectGarageObj[0].SetActive(true);
			DirectGarageObj[1].SetActive(true);
			DirectGarageObj[2].SetActive(true);

		}

		CarProfil();
		setCoins();

		CheckCarLock();

		// Stores the current selection so it is saved even if the player never presses LeftGo or
		// RightGo.
		PlayerPrefs.SetInt("mycar",choosedCar);

	}
	/// <summary>
	/// Locks are checked only when directGarage is 0 or 2; any other mode leaves every car
	/// unlocked. Car 0 is never locked. Car 1 needs allStoredData[4] &gt; 0, cars 2 and 3 both need
	/// allStoredData[8] &gt; 0, and car 4 needs allStoredData[12] &gt; 0. lockInfo is written only
	/// when a car is locked.
	/// </summary>
	void CheckCarLock()
	{
		if(menu.directGarage == 2 || menu.directGarage == 0)
		{
			if(choosedCar == 0)
			{
				carLock = false;
			}
			else if(choosedCar == 1)
			{
				if(menu.allStoredData[4] > 0)
				{
					carLock = false;
				}
				else
				{
					carLock = true;
					lockInfo.text = "Complete All Red Zone Race in Story Mode To Unlock It!";
				}
			}
			else if(choosedCar == 2)
			{
				if(menu.allStoredData[8] > 0)
				{
					carLock = false;
				}
				else
				{
					carLock = true;
					lockInfo.text = "Complete All Yellow Zone Race in Story Mode To Unlock It!";
				}
			}
			else if(choosedCar == 3)
			{
				if(menu.allStoredData[8] > 0)
				{
					carLock = false;
				}
				else
				{
					carLock = true;
					lockInfo.text = "Complete All Yellow Zone Race in Story Mode To Unlock It!";
				}
			}
			else if(choosedCar == 4)
			{
				if(menu.allStoredData[12] > 0)
				{
					carLock = false;
				}
				else
				{
					carLock = true;
					lockInfo.text = "Complete All Blue Zone Race in Story Mode To Unlock It!";
				}
			}
				
			// Shows the lock image only for a locked car, which also hides any lockInfo text left
			// over from the last locked car.
			carLOCkImage.SetActive(carLock);

			// Mode 0 keeps DirectGarageObj[0] hidden whatever the lock state; mode 2 shows it only
			// for an unlocked car.
			if(menu.directGarage == 0)
			{
				DirectGarageObj[0].SetActive(false);
			}
			else
			{
				DirectGarageObj[0].SetActive(!carLock);
			}
		}
		else
		{
			// In other modes carLOCkImage and lockInfo are left as they were.
			carLock = false;
		}
	}

	/// <summary>
	/// Hides all five cars and their color objects, shows only the chosen pair, then reloads the
	/// sliders and prices for that car.
	/// </summary>
	void CarProfil()
	{
		
		for(int i= 0; i < 5;i++)
		{
			cars[i].SetActive(false);
			carsColor[i].SetActive(false);
		}
		cars[choosedCar].SetActive(true);
		carsColor[choosedCar].SetActive(true);

		SetAllSliderBGValue();
	}

	void setCoins()
	{
		// PlayerPrefs.GetInt returns 0 when "coins" has never been saved, so the text then shows a
		// zero balance.
		coinsText.text = ":  $"+PlayerPrefs.GetInt("coins") ;
	}

	/// <summary>
	/// Steps back one car and wraps from 0 to 4, then refreshes the view, stores the choice and
	/// re-evaluates the lock.
	/// </summary>
	public void LeftGo()
	{
		choosedCar--;
		if (choosedCar < 0) {
			
			choosedCar = 4;
		}
		CarProfil ();

		PlayerPrefs.SetInt ("mycar", choosedCar);

		CheckCarLock();
	}

	/// <summary>
	/// Steps forward one car and wraps from 4 to 0. For example, car 4 becomes car 0, which is
	/// never locked.
	/// </summary>
	public void RightGo()
	{
		choosedCar++;
		if (choosedCar > 4) {
			
			choosedCar = 0;
		}
		CarProfil ();
		PlayerPrefs.SetInt ("mycar", choosedCar);


		CheckCarLock();
	}

	void Start () {
		
	}

	/// <summary>
	/// Reassigns the constant caps and then applies the chosen car's values. The upgrade methods
	/// call this after writing PlayerPrefs so the sliders and prices reflect the new level.
	/// </summary>
	void SetAllSliderBGValue()
	{
		DodgeAccelBG = 0.3f;
		DodgeSpeedBG = 70f;
		DodgeBrakeBG = 0.3f;
		DodgeHandlingBG = 35f;

		MustangAccelBG = 0.32f;
		MustangSpeedBG = 75f;
		MustangBrakeBG = 0.32f;
		MustangHandlingBG = 35f;

		CamaroAccelBG = 0.35f;
		CamaroSpeedBG = 80f;
		CamaroBrakeBG = 0.35f;
		CamaroHandlingBG = 40f;

		LambAccelBG = 0.4f;
		LambSpeedBG = 90f;
		LambBrakeBG = 0.4f;
		LambHandlingBG = 45f;

		BuggatiAccelBG = 0.5f;
		BuggatiSpeedBG = 100f;
		BuggatiBrakeBG = 0.4f;
		BuggatiHandlingBG = 45f;

		SetSliderValue(choosedCar);
	}

	/// <summary>
	/// For car i, each BG slider gets the cap and each level slider gets the stored float, which is
	/// 0 if never saved. Slider.value is clamped to the slider's min and max, and SetPrice reads
	/// these clamped values. An index outside 0 to 4 changes no slider but still reprices.
	/// </summary>
	void SetSliderValue(int i)
	{
		switch(i)
		{
		case 0:
			AccelBGSlider.value = DodgeAccelBG;
			AccelSlider.value = PlayerPrefs.GetFloat("DodgeAccel");

			MaxSpeedBGSlider.value = DodgeSpeedBG;
			MaxSpeedSlider.value = PlayerPrefs.GetFloat("DodgeSpeed");

			BrakeBGSlider.value = DodgeBrakeBG;
			BrakeSlider.value = PlayerPrefs.GetFloat("DodgeBrake");

			HandlingBGSlider.value = DodgeHandlingBG;
			HandlingSlider.value = PlayerPrefs.GetFloat("DodgeHandling");
			break;



		case 1:
			AccelBGSlider.value = MustangAccelBG;
			AccelSlider.value = PlayerPrefs.GetFloat("MustangAccel");

			MaxSpeedBGSlider.value = MustangSpeedBG;
			MaxSpeedSlider.value = PlayerPrefs.GetFloat("MustangSpeed");

			BrakeBGSlider.value = MustangBrakeBG;
			BrakeSlider.value = PlayerPrefs.GetFloat("MustangBrake");

			HandlingBGSlider.value = MustangHandlingBG;
			HandlingSlider.value = PlayerPrefs.GetFloat("MustangHandling");
			break;
		case 2:
			AccelBGSlider.value = CamaroAccelBG;
			AccelSlider.value = PlayerPrefs.GetFloat("CamaroAccel");

			MaxSpeedBGSlider.value = CamaroSpeedBG;
			MaxSpeedSlider.value = PlayerPrefs.GetFloat("CamaroSpeed");

			BrakeBGSlider.value = CamaroBrakeBG;
			BrakeSlider.value = PlayerPrefs.GetFloat("CamaroBrake");

			HandlingBGSlider.value = CamaroHandlingBG;
			HandlingSlider.value = PlayerPrefs.GetFloat("CamaroHandling");
			break;
		case 3:
			AccelBGSlider.value = LambAccelBG;
			AccelSlider.value = PlayerPrefs.GetFloat("LambAccel");
			
			MaxSpeedBGSlider.value = LambSpeedBG;
			MaxSpeedSlider.value = PlayerPrefs.GetFloat("LambSpeed");
			
			BrakeBGSlider.value = LambBrakeBG;
			BrakeSlider.value = PlayerPrefs.GetFloat("LambBrake");
			
			HandlingBGSlider.value = LambHandlingBG;
			HandlingSlider.value = PlayerPrefs.GetFloat("LambHandling");
			break;
		case 4:
			AccelBGSlider.value = BuggatiAccelBG;
			AccelSlider.value = PlayerPrefs.GetFloat("BuggatiAccel");
			
			MaxSpeedBGSlider.value = BuggatiSpeedBG;
			MaxSpeedSlider.value = PlayerPrefs.GetFloat("BuggatiSpeed");
			
			BrakeBGSlider.value = BuggatiBrakeBG;
			BrakeSlider.value = PlayerPrefs.GetFloat("BuggatiBrake");
			
			HandlingBGSlider.value = BuggatiHandlingBG;
			HandlingSlider.value = PlayerPrefs.GetFloat("BuggatiHandling");
			break;
		}

		SetPrice();
	}

	/// <summary>
	/// Prices are derived from the current level: engine costs speed × 400, brake costs brake ×
	/// 50000 and tyre costs handling × 200. For example, a speed level of 50 shows $20000, a brake
	/// level of 0.2 shows $10000 and a handling level of 30 shows $6000. A level at or above its
	/// cap shows FULLY UPGRADED and disables the button.
	/// </summary>
	void SetPrice()
	{
		if(MaxSpeedSlider.value >= MaxSpeedBGSlider.value)
		{
			enginePriceText.text = "FULLY UPGRADED";
			engineButton.interactable = false;
		}
		else
		{
			engineButton.interactable = true;
			enginePriceText.text = "$"+MaxSpeedSlider.value * 400;
		}

		if(BrakeSlider.value >= BrakeBGSlider.value)
		{
			brakePriceText.text = "FULLY UPGRADED";
			brakeButton.interactable = false;
		}
		else
		{
			brakeButton.interactable = true;
			brakePriceText.text = "$"+BrakeSlider.value * 50000;
		}

		if(HandlingSlider.value >= HandlingBGSlider.value)
		{
			tyrePriceText.text = "FULLY UPGRADED";
			tyreButton.interactable = false;
		}
		else
		{
			tyreButton.interactable = true;
			tyrePriceText.text = "$"+HandlingSlider.value * 200;
		}

	}

	/// <summary>
	/// When the car is unlocked, the affordability check uses the same formula as the displayed
	/// price, truncated to int. A purchase adds 0.025 to accel and 5 to speed. The cost is taken
	/// before SetAllSliderBGValue, so it uses the old level. For example, at speed 50 with 25000
	/// coins, 20000 is spent, speed becomes 55 and the next price is 22000.
	/// </summary>
	public void EngineUpgrade()
	{
		if(carLock == false)
		{
			switch(choosedCar)
			{
			case 0:
				// The cap is enforced only through engineButton.interactable, which SetPrice sets.
				// This check tests affordability alone.
				if(PlayerPrefs.GetInt("coins") >= (int)(MaxSpeedSlider.value * 400))
				{
					PlayerPrefs.SetFloat("DodgeAccel", PlayerPrefs.GetFloat("DodgeAccel") + 0.025f);
					PlayerPrefs.SetFloat("DodgeSpeed", PlayerPrefs.GetFloat("DodgeSpeed") + 5);
					
					PlayerPrefs.SetInt("coins",  PlayerPrefs.GetInt("coins") - (int)(MaxSpeedSlider.value * 400));
					
					SetAllSliderBGValue();

					upgradeSuccess.SetActive(true);
				}
				else
				{
					LowBalance.SetActive(true);
				}
				break;
				
				
				
			case 1:
				if(PlayerPrefs.GetInt("coins") >= (int)(MaxSpeedSlider.value * 400))
				{
					PlayerPrefs.SetFloat("MustangAccel", PlayerPrefs.GetFloat("MustangAccel") + 0.025f);
					PlayerPrefs.SetFloat("MustangSpeed", PlayerPrefs.GetFloat("MustangSpeed") + 5);
					
					PlayerPrefs.SetInt("coins",  PlayerPrefs.GetInt("coins") - (int)(MaxSpeedSlider.value * 400));
					
					SetAllSliderBGValue();
					
					upgradeSuccess.SetActive(true);

				}
				else
				{
					LowBalance.SetActive(true);
				}
				break;
				
				
			case 2:
				if(PlayerPrefs.GetInt("coins") >= (int)(MaxSpeedSlider.value * 400))
				{
					PlayerPrefs.SetFloat("CamaroAccel", PlayerPrefs.GetFloat("CamaroAccel") + 0.025f);
					PlayerPrefs.SetFloat("CamaroSpeed", PlayerPrefs.GetFloat("CamaroSpeed") + 5);
					
					PlayerPrefs.SetInt("coins",  PlayerPrefs.GetInt("coins") - (int)(MaxSpeedSlider.value * 400));
					
					SetAllSliderBGValue();

					upgradeSuccess.SetActive(true);

				}
				else
				{
					LowBalance.SetActive(true);
				}
				break;
				
			case 3:
				
				if(PlayerPrefs.GetInt("coins") >= (int)(MaxSpeedSlider.value * 400))
				{
					PlayerPrefs.SetFloat("LambAccel", PlayerPrefs.GetFloat("LambAccel") + 0.025f);
					PlayerPrefs.SetFloat("LambSpeed", PlayerPrefs.GetFloat("LambSpeed") + 5);
					
					PlayerPrefs.SetInt("coins",  PlayerPrefs.GetInt("coins") - (int)(MaxSpeedSlider.value * 400));
					
					SetAllSliderBGValue();

					upgradeSuccess.SetActive(true);
				}
				else
				{
					LowBalance.SetActive(true);
				}
				break;
				
			case 4:
				
				if(PlayerPrefs.GetInt("coins") >= (int)(MaxSpeedSlider.value * 400))
				{
					PlayerPrefs.SetFloat("BuggatiAccel", PlayerPrefs.GetFloat("BuggatiAccel") + 0.025f);
					PlayerPrefs.SetFloat("BuggatiSpeed", PlayerPrefs.GetFloat("BuggatiSpeed") + 5);
					
					PlayerPrefs.SetInt("coins",  PlayerPrefs.GetInt("coins") - (int)(MaxSpeedSlider.value * 400));
					
					SetAllSliderBGValue();
					upgradeSuccess.SetActive(true);

				}
				else
				{
					LowBalance.SetActive(true);
				}
				break;
				
			}
			// Refreshes the coin text after both a purchase and a refused one.
			setCoins();

		}
		else
		{
			// A locked car spends nothing; only the "carlock" state is played.
			carLockAnim.Play("carlock");
		}
	}

	/// <summary>
	/// Works like EngineUpgrade but adds 0.05 to the brake level and costs brake × 50000. For
	/// example, at 0.2 it costs 10000 and brings the level to 0.25.
	/// </summary>
	public void BrakeUpgrade()
	{
		if(carLock == false)
		{
			switch(choosedCar)
			{
			case 0:
				if(PlayerPrefs.GetInt("coins") >= (int)(BrakeSlider.value * 50000))
				{
					PlayerPrefs.SetFloat("DodgeBrake", PlayerPrefs.GetFloat("DodgeBrake") + 0.05f);
					// The deduction reads BrakeSlider before SetAllSliderBGValue reloads it, so it
					// charges the price that was shown.
					PlayerPrefs.SetInt("coins",  PlayerPrefs.GetInt("coins") - (int)(BrakeSlider.value * 50000));
					SetAllSliderBGValue();
					upgradeSuccess.SetActive(true);
				}
				else
				{
					LowBalance.SetActive(true);
				}
				break;
				
				
				
			case 1:
				if(PlayerPrefs.GetInt("coins") >= (int)(BrakeSlider.value * 50000))
				{
					PlayerPrefs.SetFloat("MustangBrake", PlayerPrefs.GetFloat("MustangBrake") + 0.05f);
					PlayerPrefs.SetInt("coins",  PlayerPrefs.GetInt("coins") - (int)(BrakeSlider.value * 50000));
					SetAllSliderBGValue();
					upgradeSuccess.SetActive(true);
				}
				else
				{
					LowBalance.SetActive(true);
				}
				break;
				
				
			case 2:
				if(PlayerPrefs.GetInt("coins") >= (int)(BrakeSlider.value * 50000))
				{
					PlayerPrefs.SetFloat("CamaroBrake", PlayerPrefs.GetFloat("CamaroBrake") + 0.05f);
					PlayerPrefs.SetInt("coins",  PlayerPrefs.GetInt("coins") - (int)(BrakeSlider.value * 50000));
					SetAllSliderBGValue();
					upgradeSuccess.SetActive(true);
				}
				else
				{
					LowBalance.SetActive(true);
				}
				break;
				
			case 3:
				if(PlayerPrefs.GetInt("coins") >= (int)(BrakeSlider.value * 50000))
				{
					PlayerPrefs.SetFloat("LambBrake", PlayerPrefs.GetFloat("LambBrake") + 0.05f);
					PlayerPrefs.SetInt("coins",  PlayerPrefs.GetInt("coins") - (int)(BrakeSlider.value * 50000));
					SetAllSliderBGValue();
					upgradeSuccess.SetActive(true);
				}
				else
				{
					LowBalance.SetActive(true);
				}
				break;
				
			case 4:
				if(PlayerPrefs.GetInt("coins") >= (int)(BrakeSlider.value * 50000))
				{
					PlayerPrefs.SetFloat("BuggatiBrake", PlayerPrefs.GetFloat("BuggatiBrake") + 0.05f);
					PlayerPrefs.SetInt("coins",  PlayerPrefs.GetInt("coins") - (int)(BrakeSlider.value * 50000));
					SetAllSliderBGValue();
					upgradeSuccess.SetActive(true);
				}
				else
				{
					LowBalance.SetActive(true);
				}
				break;
				
			}
			
			setCoins();
		}
		else
		{
			carLockAnim.Play("carlock");
		}
	}

	/// <summary>
	/// Works like EngineUpgrade but adds 2.5 to handling and costs handling × 200. For example, at
	/// 30 it costs 6000 and brings handling to 32.5.
	/// </summary>
	public void TyreUpgrade()
	{
		if(carLock == false)
		{
			switch(choosedCar)
			{
			case 0:
				if(PlayerPrefs.GetInt("coins") >= (int)(HandlingSlider.value * 200))
				{
					PlayerPrefs.SetFloat("DodgeHandling", PlayerPrefs.GetFloat("DodgeHandling") + 2.5f);
					// The charge uses the handling level that was shown, because the sliders
					// reload only on the next line.
					PlayerPrefs.SetInt("coins",  PlayerPrefs.GetInt("coins") - (int)(HandlingSlider.value * 200));
					SetAllSliderBGValue();
					upgradeSuccess.SetActive(true);
				}
				else
				{
					LowBalance.SetActive(true);
				}
				break;
				
				
				
			case 1:
				if(PlayerPrefs.GetInt("coins") >= (int)(HandlingSlider.value * 200))
				{
					PlayerPrefs.SetFloat("MustangHandling", PlayerPrefs.GetFloat("MustangHandling") + 2.5f);
					PlayerPrefs.SetInt("coins",  PlayerPrefs.GetInt("coins") - (int)(HandlingSlider.value * 200));
					SetAllSliderBGValue();
					upgradeSuccess.SetActive(true);
				}
				else
				{
					LowBalance.SetActive(true);
				}
				break;
				
				
			case 2:
				if(PlayerPrefs.GetInt("coins") >= (int)(HandlingSlider.value * 200))
				{
					PlayerPrefs.SetFloat("CamaroHandling", PlayerPrefs.GetFloat("CamaroHandling") + 2.5f);
					PlayerPrefs.SetInt("coins",  PlayerPrefs.GetInt("coins") - (int)(HandlingSlider.value * 200));
					SetAllSliderBGValue();
					upgradeSuccess.SetActive(true);
				}	
				else
				{
					LowBalance.SetActive(true);
				}
				break;
				
			case 3:
				if(PlayerPrefs.GetInt("coins") >= (int)(HandlingSlider.value * 200))
				{
					PlayerPrefs.SetFloat("LambHandling", PlayerPrefs.GetFloat("LambHandling") + 2.5f);
					PlayerPrefs.SetInt("coins",  PlayerPrefs.GetInt("coins") - (int)(HandlingSlider.value * 200));
					SetAllSliderBGValue();
					upgradeSuccess.SetActive(true);
				}
				else
				{
					LowBalance.SetActive(true);
				}
				break;
				
			case 4:
				if(PlayerPrefs.GetInt("coins") >= (int)(HandlingSlider.value * 200))
				{
					PlayerPrefs.SetFloat("BuggatiHandling", PlayerPrefs.GetFloat("BuggatiHandling") + 2.5f);
					PlayerPrefs.SetInt("coins",  PlayerPrefs.GetInt("coins") - (int)(HandlingSlider.value * 200));
					SetAllSliderBGValue();
					upgradeSuccess.SetActive(true);
				}
				else
				{
					LowBalance.SetActive(true);
				}
				break;
				
			}
			
			setCoins();
		}
		else
		{
			carLockAnim.Play("carlock");
		}
	}

	//dodge
	public void DodgeColor1()
	{	
		// Each color method applies texMain[6 × car + n] to that car's renderer and saves n, from
		// 0 to 5, under a per-car key: "CarColor" for car 0, and "CarColor1" to "CarColor4" for
		// cars 1 to 4.
		render[0].sharedMaterial.mainTexture = texMain[0];
		PlayerPrefs.SetInt("CarColor",0);
	}
	public void DodgeColor2()
	{	
		
		render[0].sharedMaterial.mainTexture = texMain[1];
		PlayerPrefs.SetInt("CarColor",1);
	}
	public void DodgeColor3()
	{	
		
		render[0].sharedMaterial.mainTexture = texMain[2];
		PlayerPrefs.SetInt("CarColor",2);
	}
	public void DodgeColor4()
	{	
		
		render[0].sharedMaterial.mainTexture = texMain[3];
		PlayerPrefs.SetInt("CarColor",3);
	}
	public void DodgeColor5()
	{	
		
		render[0].sharedMaterial.mainTexture = texMain[4];
		PlayerPrefs.SetInt("CarColor",4);
	}
	public void DodgeColor6()
	{	
		
		render[0].sharedMaterial.mainTexture = texMain[5];
		PlayerPrefs.SetInt("CarColor",5);
	}

	//mustang
	public void MustangColor1()
	{	
		// For car 1, this uses textures 6 to 11 and stores the index under "CarColor1".
		render[1].sharedMaterial.mainTexture = texMain[6];
		PlayerPrefs.SetInt("CarColor1",0);
	}
	public void MustangColor2()
	{	
		
		render[1].sharedMaterial.mainTexture = texMain[7];
		PlayerPrefs.SetInt("CarColor1",1);
	}
	public void MustangColor3()
	{	
		
		render[1].sharedMaterial.mainTexture = texMain[8];
		PlayerPrefs.SetInt("CarColor1",2);
	}
	public void MustangColor4()
	{	
		
		render[1].sharedMaterial.mainTexture = texMain[9];
		PlayerPrefs.SetInt("CarColor1",3);
	}
	public void MustangColor5()
	{	
		
		render[1].sharedMaterial.mainTexture = texMain[10];
		PlayerPrefs.SetInt("CarColor1",4);
	}
	public void MustangColor6()
	{	
		
		render[1].sharedMaterial.mainTexture = texMain[11];
		PlayerPrefs.SetInt("CarColor1",5);
	}

	//camaro
	public void CamaroColor1()
	{	
		// For car 2, this uses textures 12 to 17 and stores the index under "CarColor2".
		render[2].sharedMaterial.mainTexture = texMain[12];
		PlayerPrefs.SetInt("CarColor2",0);
	}
	public void CamaroColor2()
	{	
		
		render[2].sharedMaterial.mainTexture = texMain[13];
		PlayerPrefs.SetInt("CarColor2",1);
	}
	public void CamaroColor3()
	{	
		
		render[2].sharedMaterial.mainTexture = texMain[14];
		PlayerPrefs.SetInt("CarColor2",2);
	}
	public void CamaroColor4()
	{	
		
		render[2].sharedMaterial.mainTexture = texMain[15];
		PlayerPrefs.SetInt("CarColor2",3);
	}
	public void CamaroColor5()
	{	
		
		render[2].sharedMaterial.mainTexture = texMain[16];
		PlayerPrefs.SetInt("CarColor2",4);
	}
	public void CamaroColor6()
	{	
		
		render[2].sharedMaterial.mainTexture = texMain[17];
		PlayerPrefs.SetInt("CarColor2",5);
	}

	//lamb
	public void lambColor1()
	{	
		// For car 3, this uses textures 18 to 23 and stores the index under "CarColor3".
		render[3].sharedMaterial.mainTexture = texMain[18];
		PlayerPrefs.SetInt("CarColor3",0);
	}
	public void lambColor2()
	{	
		
		render[3].sharedMaterial.mainTexture = texMain[19];
		PlayerPrefs.SetInt("CarColor3",1);
	}
	public void lambColor3()
	{	
		
		render[3].sharedMaterial.mainTexture = texMain[20];
		PlayerPrefs.SetInt("CarColor3",2);
	}
	public void lambColor4()
	{	
		
		render[3].sharedMaterial.mainTexture = texMain[21];
		PlayerPrefs.SetInt("CarColor3",3);
	}
	public void lambColor5()
	{	
		
		render[3].sharedMaterial.mainTexture = texMain[22];
		PlayerPrefs.SetInt("CarColor3",4);
	}
	public void lambColor6()
	{	
		
		render[3].sharedMaterial.mainTexture = texMain[23];
		PlayerPrefs.SetInt("CarColor3",5);
	}

	//buggatti
	public void BuggattiColor1()
	{	
		// For car 4, this uses textures 24 to 29 and stores the index under "CarColor4".
		render[4].sharedMaterial.mainTexture = texMain[24];
		PlayerPrefs.SetInt("CarColor4",0);
	}
	public void BuggattiColor2()
	{	
		
		render[4].sharedMaterial.mainTexture = texMain[25];
		PlayerPrefs.SetInt("CarColor4",1);
	}
	public void BuggattiColor3()
	{	
		
		render[4].sharedMaterial.mainTexture = texMain[26];
		PlayerPrefs.SetInt("CarColor4",2);
	}
	public void BuggattiColor4()
	{	
		
		render[4].sharedMaterial.mainTexture = texMain[27];
		PlayerPrefs.SetInt("CarColor4",3);
	}
	public void BuggattiColor5()
	{	
		
		render[4].sharedMaterial.mainTexture = texMain[28];
		PlayerPrefs.SetInt("CarColor4",4);
	}
	public void BuggattiColor6()
	{	
		
		render[4].sharedMaterial.mainTexture = texMain[29];
		PlayerPrefs.SetInt("CarColor4",5);
	}
}
