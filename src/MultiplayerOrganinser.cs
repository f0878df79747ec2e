/*
 * Holds the two players' IDs, names and car positions in static fields, so any script can read
 * them without a scene reference.
 */
using UnityEngine;

public class MultiplayerOrganinser : MonoBehaviour 
{
	public static string firstplayerID ;
	public static string secplayerID;
	public static string firstplayername;
	public static string secplayername;
	public static Vector3 firstcarpos;
	public static Vector3 secondcarpos;

	static MultiplayerOrganinser mInstance= new MultiplayerOrganinser();
	public static MultiplayerOrganinser MInstance
	{
		get
		{
			return mInstance;
		}
	}
	
	// Use this for initialization
	void Start () 
	{	

	}
}
