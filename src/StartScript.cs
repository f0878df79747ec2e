using UnityEngine;

/// <summary>
/// Scene 0's script. A game whose tutorial is not done gets its first-run values and opens the
/// tutorial; once "TUT" is 1 it opens the menu.
/// </summary>
public class StartScript : MonoBehaviour {

	// Key prefixes of the five cars, with their first-run speed, accel, brake and handling: each
	// four upgrades below the garage's ceiling, as an engine upgrade adds 5 speed and 0.025 accel,
	// a brake upgrade 0.05 and a tyre upgrade 2.5.
	string[] carNames = {"Dodge","Mustang","Camaro","Lamb","Buggati"};
	float[,] firstRun = {{50f,0.2f,0.1f,25f},{55f,0.22f,0.12f,25f},{60f,0.25f,0.15f,30f},{70f,0.3f,0.2f,35f},{80f,0.4f,0.2f,35f}};

	void Start () {
		if (PlayerPrefs.GetInt ("TUT") != 1) {
			PlayerPrefs.SetInt ("Level", 1);
			PlayerPrefs.SetInt ("Level1", 1);
			for (int i = 0; i < carNames.Length; i++) {
				PlayerPrefs.SetFloat (carNames [i] + "Speed", firstRun [i, 0]);
				PlayerPrefs.SetFloat (carNames [i] + "Accel", firstRun [i, 1]);
				PlayerPrefs.SetFloat (carNames [i] + "Brake", firstRun [i, 2]);
				PlayerPrefs.SetFloat (carNames [i] + "Handling", firstRun [i, 3]);
			}
			Application.LoadLevel ("Tutorial");
		} else {
			Application.LoadLevel ("Menu");
		}
	}
}
