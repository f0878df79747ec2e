/*
 * Lays out the level map when it is enabled. The saved level picks which quadrant of the map is
 * shown, each map slot gets a flag sprite for its race type from menu.allStoredData, and only
 * reached levels have clickable flags. While active, a two-finger pinch zooms the map between 1x
 * and 2x.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapScript : MonoBehaviour {
	public Transform Maps;
	private int lvl;
	public Sprite[] flagRace;
	public Sprite[] flagKnockOut;
	public Sprite[] flagDual;
	public Image[] flagImageList;
	public MenuScript menu;
	public Button[] flagButton;
	// Use this for initialization
	void OnEnable () {
		lvl = PlayerPrefs.GetInt("Level");
		mapLocation();
		FlagSetUp();

	}
	void mapLocation()
	{
		// Levels fall into four bands of four, above 12, 9 to 12, 5 to 8 and 4 or below, each
		// shifting the map by half a screen to show one quadrant.
		if(lvl>12)
		{		
			Maps.localPosition = new Vector2((-Screen.width/2),(-Screen.height/2));
			}
		else if(lvl >8)
		{
			Maps.localPosition = new Vector2((Screen.width/2),(-Screen.height/2));
			}
		else if(lvl >4)
		{
			Maps.localPosition = new Vector2((Screen.width/2),(Screen.height/2));}
		else{
			Maps.localPosition = new Vector2((-Screen.width/2),(Screen.height/2));
		}
	}
	void FlagSetUp()
	{
		// Slots follow a repeating pattern of race, race, knockout, dual; each stored value picks
		// the sprite within that type's array.
		flagImageList [0].overrideSprite = flagRace [menu.allStoredData [0]];
		flagImageList [1].overrideSprite = flagRace [menu.allStoredData [1]];
		flagImageList [2].overrideSprite = flagKnockOut [menu.allStoredData [2]];
		flagImageList [3].overrideSprite = flagDual [menu.allStoredData [3]];
		flagImageList [4].overrideSprite = flagRace [menu.allStoredData [4]];
		flagImageList [5].overrideSprite = flagRace [menu.allStoredData [5]];
		flagImageList [6].overrideSprite = flagKnockOut [menu.allStoredData [6]];
		flagImageList [7].overrideSprite = flagDual [menu.allStoredData [7]];
		flagImageList [8].overrideSprite = flagRace [menu.allStoredData [8]];
		flagImageList [9].overrideSprite = flagRace [menu.allStoredData [9]];
		flagImageList [10].overrideSprite = flagKnockOut [menu.allStoredData [10]];
		flagImageList [11].overrideSprite = flagDual [menu.allStoredData [11]];
		flagImageList [12].overrideSprite = flagRace [menu.allStoredData [12]];
		flagImageList [13].overrideSprite = flagRace [menu.allStoredData [13]];
		flagImageList [14].overrideSprite = flagKnockOut [menu.allStoredData [14]];
		flagImageList [15].overrideSprite = flagDual [menu.allStoredData [15]];
		FlagButtonSetup ();
			}

	void FlagButtonSetup()
	{
		// Enables the first lvl buttons; a saved level of 0 leaves every flag disabled.
		for(int i=0;i<lvl;i++)
		{
			flagButton[i].interactable =true;
		}

		}
	// Update is called once per frame
	void Update () {

		if(Input.touchCount == 2){ // If two touches on the screen

			// Store both touches.
			Touch touchZero = Input.GetTouch(0);
			Touch touchOne = Input.GetTouch(1);
			
			// Find the position in the previous frame of each touch.
			Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
			Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;
			
			float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
			float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;
			
			// Positive when the fingers move closer together, which shrinks the scale; a 10-pixel
			// pinch at 0.02 s per frame lowers the scale by 10*0.02*0.02 = 0.004.
			float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;
			
			// Change the map's scale based on the change in distance between the touches.
			Maps.localScale = new Vector2(Mathf.Clamp(Maps.localScale.x - deltaMagnitudeDiff * Time.deltaTime*0.02f, 1f,2f),Mathf.Clamp(Maps.localScale.y - deltaMagnitudeDiff * Time.deltaTime*0.02f, 1f,2f));
					}

						}
}
