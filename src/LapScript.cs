/*
 * Declares an empty UI component with no fields or behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class LapScript : MonoBehaviour {
}
