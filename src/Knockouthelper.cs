/*
 * Holds a car's lap count, compared against finished laps during knockouts.
 */
using UnityEngine;

public class Knockouthelper : MonoBehaviour {

	public int lapCount=0;
}
