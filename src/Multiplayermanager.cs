/*
 * Signs the player into Google Play Games, sets up or joins a two-player real-time room, and
 * passes room events on to the race UI and the remote car. Start authenticates and registers the
 * invitation handler. UI buttons then call JoinGame, SendInvitation, Inbox, Accept or Decline, and
 * each passes the stored instance as the room listener. Once the room connects, the players' IDs
 * and names are written to MultiplayerOrganinser's static fields, both cars are placed on the
 * start spots and the race starts. Incoming messages update the MultiplayerCar taken from cars,
 * and departures are reported to racemanager.Ranking.
 */
using UnityEngine;
using System.Collections.Generic;
using GooglePlayGames; 
using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames.BasicApi;
using System.Linq;
using UnityEngine.UI;
using System;

public class Multiplayermanager : MonoBehaviour,RealTimeMultiplayerListener {

    /// <summary>
    /// Set in Awake and passed as the listener to every room call; if several instances wake, the
    /// last one wins.
    /// </summary>
    private static Multiplayermanager sInstance=null;
	private List<Participant> participant ;
	public GameObject cars;
	public GameObject mycar;
	public GameObject[] multiplayerneed;
	public MultiplayerRacemanger racemanager;
	public Transform[] carPOs;
	public Text[] playerName;
	public GameObject payPanel;
	public Text LogText;
	/// <summary>
	/// Taken from cars in Start; it receives the remote player's car selection and pose updates.
	/// </summary>
	MultiplayerCar multi_car;
    public Text opponentName;
	public GameObject[] images_vs_tyre;

	/// <summary>
	/// Stays null until OnInvitationReceived runs, so Accept and Decline need a received invitation
	/// first.
	/// </summary>
	Invitation mIncomingInvitation =null;
	public GameObject InvitationPanelObj;
	public Text invitation_text;

	void Awake () {
		sInstance = this;
	}

    void Start(){
		multi_car = cars.GetComponent<MultiplayerCar> ();
		Debug.Log("androidclient configurstion 1111:::");
        // When already signed in, only the invitation delegate is added. Otherwise the platform is
        // configured with that delegate, activated and asked to authenticate, and the callback
        // refreshes the buttons.
        if (PlayGamesPlatform.Instance.IsAuthenticated()) {
			PlayGamesPlatform.Instance.RegisterInvitationDelegate(OnInvitationReceived);
			checkbuttononSign(Social.localUser.authenticated);
		} else {
			// Activate the Google Play Games platform
			
			PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.
			Builder().WithInvitationDelegate(OnInvitationReceived).Build();
			
			PlayGamesPlatform.InitializeInstance (config);
			PlayGamesPlatform.DebugLogEnabled = true;
			PlayGamesPlatform.Activate ();
			Social.localUser.Authenticate ((bool success) =>	{
				checkbuttononSign(Social.localUser.authenticated);
			});
		}
		// Runs before the asynchronous sign-in callback, so the buttons show the current state now
		// and are refreshed again when authentication finishes.
		checkbuttononSign(Social.localUser.authenticated);
	}

    /// <summary>
    /// Element 1 is shown when signed in and element 0 when not. Element 2 is hidden in both cases
    /// and is only shown once matching starts.
    /// </summary>
    private void checkbuttononSign(bool signInstatus){
        if(signInstatus == true){ 
			multiplayerneed[0].SetActive(false);
			multiplayerneed[1].SetActive(true);
			multiplayerneed[2].SetActive(false);  
		}else{
			multiplayerneed[0].SetActive(true);
			multiplayerneed[1].SetActive(false);
			multiplayerneed[2].SetActive(false);
		}
    }
	public void joinRace(){
		payPanel.SetActive (true);

	}
	public void No(){
		payPanel.SetActive (false);
	}

	public List<Participant> GetPlayer(){
		return PlayGamesPlatform.Instance.RealTime.GetConnectedParticipants ();
	}

	public Participant myself(){
		return PlayGamesPlatform.Instance.RealTime.GetSelf ();
	}

	public void SignIn(){
        
		Social.localUser.Authenticate((bool signInsuccess)=> {
			if (signInsuccess) {
				LogText.text="SIGNED IN";
                checkbuttononSign(true);
			} else {
                LogText.text="SIGN in failed";
				checkbuttononSign(false);
			}
		});
	}

	public void SignOut(){
		PlayGamesPlatform.Instance.SignOut ();
        checkbuttononSign(false);
	}


	public void JoinGame() {
		payPanel.SetActive (false);
		// One minimum and one maximum opponent with variant 0 gives a two-player room; this object
		// receives the room callbacks.
		PlayGamesPlatform.Instance.RealTime.CreateQuickGame(1, 1, 0,sInstance);
		LogText.text="Connecting";
		multiplayerneed[1].SetActive(false);
		multiplayerneed[2].SetActive(true);
		images_vs_tyre[0].SetActive(false);
		images_vs_tyre[1].SetActive(true);
	}

	public void SendInvitation () {
		PlayGamesPlatform.Instance.RealTime.CreateWithInvitationScreen(1,1,0,sInstance);
	}

	public void Inbox () {
		PlayGamesPlatform.Instance.RealTime.AcceptFromInbox (sInstance);
	}

	public void OnInvitationReceived(Invitation invitation, bool shouldAutoAccept) {
		Debug.Log("androidclient configurstion OnInvitationReceived:::"+invitation+":::"+shouldAutoAccept);
		LogText.text = "Got invitation";
		mIncomingInvitation = invitation;
		// Falls back to "Someone" when the inviter or its display name is missing.
		InvitationPanel((mIncomingInvitation.Inviter != null && mIncomingInvitation.Inviter.DisplayName != null) ? mIncomingInvitation.Inviter.DisplayName : "Someone");
	}
	public void Accept () {
		PlayGamesPlatform.Instance.RealTime.AcceptInvitation (mIncomingInvitation.InvitationId,sInstance);
		InvitationPanelObj.SetActive(false);
	}

	public void Decline () {
		PlayGamesPlatform.Instance.RealTime.DeclineInvitation (mIncomingInvitation.InvitationId);
		InvitationPanelObj.SetActive(false);
	}

	void InvitationPanel(string name){
		LogText.text = "show Invitation Panel";
		InvitationPanelObj.SetActive(true);
		invitation_text.text = name+" Invite You To Play!";
	}
    
    public static Multiplayermanager Instance {
		get {
			return sInstance;
		}
	}

	#region RealTimeMultiplayerListener implementation

	public void OnRoomConnected(bool roomconnectsuccess) {
		if (roomconnectsuccess) {
			LogText.text="Connected! Loading Scene...";
			participant = GetPlayer();
			// The participant first in the connected list takes start spot 0 and the last one
			// takes spot 1; with one opponent, these are the two players.
			MultiplayerOrganinser.firstplayerID = GetPlayer ().First ().ParticipantId;
			MultiplayerOrganinser.secplayerID = GetPlayer ().Last ().ParticipantId;
			MultiplayerOrganinser.firstplayername = GetPlayer().First().DisplayName;
			MultiplayerOrganinser.secplayername = GetPlayer().Last().DisplayName;
			playerName [0].text = "" + MultiplayerOrganinser.firstplayername;
			playerName [1].text = "" + MultiplayerOrganinser.secplayername;

			if (MultiplayerOrganinser.firstplayerID == myself().ParticipantId) {
				mycar.transform.position = carPOs [0].position;
				cars.transform.position = carPOs [1].position;
                opponentName.text  = "" +MultiplayerOrganinser.secplayername;
			} else if (MultiplayerOrganinser.secplayerID == myself().ParticipantId) {
				cars.transform.position = carPOs [0].position;
                opponentName.text  = "" + MultiplayerOrganinser.firstplayername;
				mycar.transform.position = carPOs [1].position;
				
			}
			StartMultiplayerGame ();
		} else {
			LogText.text="Error";
			PlayGamesPlatform.Instance.RealTime.LeaveRoom();
		}
	}

	public void OnRoomSetupProgress(float progress) {
		// Only an exact value of 20 shows the searching text. Any other value shows the connecting
		// view and the percentage rounded down, so 45.7 shows 45%.
		if (progress == 20f) {
			LogText.text="Searching for player...";

		} else {
			LogText.text="Connecting";
			multiplayerneed[1].SetActive(false);
			multiplayerneed[2].SetActive(true);

			images_vs_tyre[0].SetActive(false);
			images_vs_tyre[1].SetActive(true);

			LogText.text="" + (int)progress + "%";
			
		}
	}
	
	public void OnPeersConnected(string[] participantIds) {
		foreach (string participantID in participantIds) {
			LogText.text=participantID + "Connected!";
		}
	}

    public void StartMultiplayerGame(){
		images_vs_tyre[0].SetActive(true);
		images_vs_tyre[1].SetActive(false);
		racemanager.latestart();
    }	

    public void OnPeersDisconnected(string[] participantIds) {
		foreach (string participantID in participantIds) {
			// Each disconnected ID other than the local player's reports Ranking(0), and the local
			// player's own ID reports Ranking(1).
			if (participantID != myself().ParticipantId) {
				
				racemanager.Ranking (0);
			}else{
				racemanager.Ranking(1);
				
			}
		}
	}

	public void OnLeftRoom() {
	}

	public void OnParticipantLeft(Participant part) {
		// Once multi_car.ranksend is true, an opponent leaving changes nothing; before that, it
		// reports Ranking(0) and shows a win message.
		if (multi_car.ranksend == true) {
		} else {
			racemanager.Ranking(0);
			LogText.text="You Win! Opponent Left Room!";
		}
	}
	#endregion

	public void OnRealTimeMessageReceived (bool isReliable, string senderId, byte[] data) {
		// Null or empty messages are dropped; the first byte selects the message type.
		if (data == null || data.Length < 1) {
			return;
		}
		char messageType = (char) data [0];  

		if (messageType == 'C') {
			// A 'C' message needs 7 bytes: the type byte, then 16-bit values read at offsets 1 and
			// 5 in the machine's byte order.
			if (data.Length < 7) {
				return;
			}
			int carType = BitConverter.ToInt16(data,1);
			int carColor = BitConverter.ToInt16(data,5);

			multi_car.carseletion(carType,carColor);
		}
		
		if (messageType == 'P') {
			// A 'P' message needs 25 bytes: the type byte, then six floats at offsets 1 to 21
			// holding position x, y and z, two Y angles, and speed.
			if (data.Length < 25) {
				return;
			}
			Vector3 PosRecieve;
			Vector3 rotRecieve;
			Vector3 steerRecieve;

			float x = BitConverter.ToSingle(data,1);
			float y = BitConverter.ToSingle(data,5);
			float z = BitConverter.ToSingle(data,9);
			float rot = BitConverter.ToSingle(data,13);
            float rot2 = BitConverter.ToSingle(data, 17);
			float speed = BitConverter.ToSingle(data,21);
			
			PosRecieve = new Vector3(x,y,z);
			rotRecieve = new Vector3(0,rot,0);
			steerRecieve = new Vector3 (0, rot2, 0);
			multi_car.recievepos = PosRecieve;
			multi_car.recieverot = rotRecieve;
			multi_car.recievesteer = steerRecieve;
			// The received speed is scaled by 3 before it is handed to the car, so 2.5 becomes
			// 7.5.
			multi_car.recievespeed = 3.0f * speed;
		}
	}

}
