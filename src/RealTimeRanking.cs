/*
 * Shows car id 0's live place as "place/total". Cars report progress through carstatus, which
 * packs lap, next waypoint and distance into one score. Each frame the scores are copied into an
 * array and sorted ascending, and the index where id 0's score lands gives its place counted from
 * the top.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
public class RealTimeRanking : MonoBehaviour {

	List<Transform> realtimerank;
	public Transform realtimegroup;
	public int maxPlayer;
	int[] calcPosid;
	int calcPosid1,calcPosid2,calcPosid3,calcPosid4,calcPosid5,calcPosid6;
	int currPos;
	int playerid;
	public Text positionText;
	int[] ranking;
	int nexttrackposchanged;
	public KnockOutManager manager;
	public bool knockOutStatus;
	void Start(){
		
		calcPosid = new int [maxPlayer];
		ranking = new int[maxPlayer];
		Getrealtimeranktrack ();
	}

	void Getrealtimeranktrack(){
		Transform[] pathtransform = realtimegroup.GetComponentsInChildren<Transform> ();
		realtimerank = new List<Transform>();
		foreach (Transform path in pathtransform) {
			if (path != realtimegroup.transform) {
				realtimerank.Add(path);
			}
		}
	}
	/// <summary>
	/// Score = (lap+1)×10000 + next×1000 − dist, so laps outweigh waypoints, which outweigh
	/// distance. Example: lap 1, waypoint 3, dist 250 gives 22750. Ids outside 0–5 are ignored.
	/// </summary>
	public void carstatus(int id,int lap,int nextrealtimetrackpos,int dist){	
		if (id == 0) {			
			calcPosid1 = ((lap+1) *10000) +  (nextrealtimetrackpos * 1000) - dist;
		}
		if (id == 1) {
			calcPosid2 = ((lap+1)*10000) + (nextrealtimetrackpos * 1000) - dist;
		}
		if (id == 2) {
			calcPosid3 = ((lap+1)*10000) + (nextrealtimetrackpos * 1000) - dist;
		}
		if (id == 3) {
			calcPosid4 = ((lap+1)*10000) + (nextrealtimetrackpos * 1000) - dist;
		}
		if (id == 4) {
			calcPosid5 = ((lap+1)*10000) + (nextrealtimetrackpos * 1000) - dist;
		}
		if (id == 5) {
			calcPosid6 = ((lap+1)*10000) + (nextrealtimetrackpos * 1000) - dist;
		}

	}
	/// <summary>
	/// Ascending sort puts the leader last, so index i means place maxPlayer − i. With equal scores
	/// the loop keeps the last match, the better place.
	/// </summary>
	void realtimerankingcalculation(){

			if (maxPlayer == 2) {
				calcPosid [0] = calcPosid1;
				calcPosid [1] = calcPosid2;

				System.Array.Sort<int> (calcPosid);

				for (int i = 0; i < maxPlayer; i++) {
					if (calcPosid1 == calcPosid [i]) {
					
						positionText.text = "" + (maxPlayer - i) + "/" + maxPlayer;
					}
				}


			} else {
				// Six slots are written, so calcPosid, sized by maxPlayer, needs at least six.
				calcPosid [0] = calcPosid1;
				calcPosid [1] = calcPosid2;
				calcPosid [2] = calcPosid3;
				calcPosid [3] = calcPosid4;
				calcPosid [4] = calcPosid5;
				calcPosid [5] = calcPosid6;

				System.Array.Sort<int> (calcPosid);


				for (int i = 0; i < maxPlayer; i++) {
					if (calcPosid1 == calcPosid [i]) {
						// In knock-out mode the total comes from the manager's current player
						// count.
						if (knockOutStatus) {
							positionText.text = "" + (maxPlayer - i) + "/" + manager.max_player;
						} else {
							positionText.text = "" + (maxPlayer - i) + "/" + maxPlayer;
						}
					}
				}
			}

	}

	void Update(){
		
			realtimerankingcalculation ();
	}
}
