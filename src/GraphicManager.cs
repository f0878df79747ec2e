/*
 * At Awake, maps the saved graphic choice 0, 1 or 2 to quality level 0, 3 or 5; other values
 * change nothing.
 */
using UnityEngine;

public class GraphicManager : MonoBehaviour {

	int graphicStatus;
	void Awake()
	{
		graphicStatus = PlayerPrefs.GetInt ("graphic");

		if(graphicStatus == 0)
		{
			QualitySettings.SetQualityLevel(0);
		}
		else if(graphicStatus == 1)
		{
			QualitySettings.SetQualityLevel(3);
		}
		else if(graphicStatus == 2)
		{
			QualitySettings.SetQualityLevel(5);
		}
	}
}
