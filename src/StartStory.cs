/*
 * Starts the story once, for the first entering collider that carries StoryLine.
 */
using UnityEngine;

public class StartStory : MonoBehaviour {
	bool story;
	void OnTriggerEnter(Collider other){

		if (other.gameObject.GetComponent<StoryLine>() && !story) {
			story = true;
			other.gameObject.GetComponent<StoryLine> ().TriggerStory ();		
		}
	}
}
