/*
 * Keeps this object alive across scene loads by marking its transform in Awake.
 */
using UnityEngine;

public class NeverDestroy : MonoBehaviour {

	void Awake(){
		DontDestroyOnLoad (transform);
	}
}
