using System.Collections;
using UnityEngine;


public class SkidTrail : MonoBehaviour
{
	[SerializeField]
	private float m_PersistTime;
	private IEnumerator Start ()
	{
		while (true)
		{
			yield return null;
			// A grandparent of null means the trail has come off its wheel; the destroy is asked
			// for again on every frame after that.
			if (transform.parent.parent == null) // if skidmarks is no longer connected to wheel let them exist for m_PersistTime seconds then kill them
			{
				Destroy (gameObject, m_PersistTime);
			}
		}
	}
}
