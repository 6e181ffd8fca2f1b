/*
 * Wraps the game's HTTP calls to one backend: fetching the server clock and the event schedule,
 * saving player-made stages, loading top, random or searched stages, redeeming promo codes, and
 * sending or reading likes and dislikes. Each request is a coroutine that yields on a Unity WWW
 * request and then splits the plain-text reply on '|', '/' or ','. It hands the parsed values to
 * the save, event, stage and screen singletons. On failure it hides the waiting popup and shows a
 * localized OK popup. Server time is stored once, together with the realtime clock reading at
 * receipt, so later reads can move it forward locally.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

public class ServerManager : MonoBehaviour {

	private static ServerManager instance;
	/// <summary>
	/// Lazily finds the component in the scene if Awake has not yet run; Awake then assigns it
	/// directly.
	/// </summary>
	public static ServerManager Instance {
		get {
			if(instance == null){
				instance = FindObjectOfType<ServerManager>();
			}
			return instance;
		}
	}
	private string secretKey = "SECRET_KEY_PLACEHOLDER";
	private string saveStageURL = "http://gameserver.example/server_mr/SaveStage.php";
	private string getTop10URL = "http://gameserver.example/server_mr/GetTop10_v2.php";
	private string getRandomURL = "http://gameserver.example/server_mr/GetRandomStages_v2.php";
	private string getStageByIDURL = "http://gameserver.example/server_mr/GetStageByID_v2.php";
	private string likeStageURL = "http://gameserver.example/server_mr/LikeStage_v2.php";
	private string dislikeStageURL = "http://gameserver.example/server_mr/DislikeStage_v2.php";
	private string getLikesDislikesURL = "http://gameserver.example/server_mr/GetLikesDislikes.php";
	private string getPromocodeURL = "http://gameserver.example/server_mr/GetPromocode.php";
	private string getEventsUrl = "http://gameserver.example/server_mr/GetEventInfo.php";
	private string getServerTimeUrl = "http://gameserver.example/server_mr/GetServerTime.php";
	/// <summary>
	/// Server clock as of the moment recorded in timeDifferenceSinceStartup; read it through
	/// GetUpdatedServerTime for the current value.
	/// </summary>
	public DateTime serverTime;
	/// <summary>
	/// Set by whichever request first delivers a server time; later event fetches then keep the
	/// existing value.
	/// </summary>
	public bool receivedServerTime;
	/// <summary>
	/// Holds Time.realtimeSinceStartup at the moment serverTime was received, not a difference.
	/// </summary>
	private float timeDifferenceSinceStartup;

	private void Awake () {
		instance = this;
		// The startup event fetch is also the first chance to learn the server time.
		StartCoroutine(GetEventsInfo());
	}

	/// <summary>
	/// Adds the realtime seconds elapsed since receipt, e.g. received at 10 s, now 70 s gives
	/// serverTime plus 60 seconds; realtime keeps counting while the game is paused.
	/// </summary>
	public DateTime GetUpdatedServerTime () {
		return serverTime.AddSeconds(Time.realtimeSinceStartup - timeDifferenceSinceStartup); 
	}

	private IEnumerator GetServerTime() {
		WWW www = new WWW(getServerTimeUrl);
		yield return www;

		if(www != null && string.IsNullOrEmpty(www.error)){
			// The receipt time is captured before parsing, so elapsed time counts from the moment
			// the reply arrived.
			timeDifferenceSinceStartup = Time.realtimeSinceStartup;
			// Convert.ToDateTime parses using the current culture and throws if the reply is not a
			// date.
			serverTime = Convert.ToDateTime(www.text);
			receivedServerTime = true;
		}
	}

	private int i = 0;

	private IEnumerator GetEventsInfo() {
		WWW www = new WWW(getEventsUrl);
		yield return www;

		if(www != null && string.IsNullOrEmpty(www.error)){
			
			string text = www.text;
			// Reply fields by position: [0] dash-separated integers, [1] the event start date, [2]
			// an integer, [3] the server time; all are passed to EventManager.SetEventSchedule.
			string[] splitInfo = text.Split('|');

			if(!receivedServerTime){
				timeDifferenceSinceStartup = Time.realtimeSinceStartup;
				serverTime = Convert.ToDateTime(splitInfo[3]);
				receivedServerTime = true;
			}

			EventManager.Instance.SetEventSchedule(Array.ConvertAll(splitInfo[0].Split('-'), int.Parse), Convert.ToDateTime(splitInfo[1]), int.Parse(splitInfo[2]));

			i++;
		}
	}

	private IEnumerator GetEventsInfoAndOpenScreen() {
		WWW www = new WWW(getEventsUrl);
		yield return www;

		if(www != null){
			if(string.IsNullOrEmpty(www.error)){
				
				string text = www.text;
				print(text);
				string[] splitInfo = text.Split('|');

				// The waiting popup is hidden before parsing continues, so the events screen opens
				// without it.
				ScreenManager.Instance.Hide(ScreenPopup.Instance);

				if(!receivedServerTime){
					timeDifferenceSinceStartup = Time.realtimeSinceStartup;
					serverTime = Convert.ToDateTime(splitInfo[3]);
					receivedServerTime = true;
				}

				EventManager.Instance.SetEventSchedule(Array.ConvertAll(splitInfo[0].Split('-'), int.Parse), Convert.ToDateTime(splitInfo[1]), int.Parse(splitInfo[2]));

				print("EVENT START TIME: " + EventManager.Instance.timeEventStart);
				print("SERVER TIME: " + serverTime);

				// Opens the events screen only after the schedule has been applied.
				ScreenManager.Instance.Show(ScreenManager.Instance.screenEvents);
			} else {
				ScreenManager.Instance.Hide(ScreenPopup.Instance);
				PopupDalrimex.Instance.ShowPopupOk("RetrievingInfoError");
			}
		}
	}

	private IEnumerator GetEventsInfoAndRefreshScreen() {
		WWW www = new WWW(getEventsUrl);
		yield return www;

		if(www != null){
			if(string.IsNullOrEmpty(www.error)){
				
				string text = www.text;
				print(text);
				string[] splitInfo = text.Split('|');

				ScreenManager.Instance.Hide(ScreenPopup.Instance);

				if(!receivedServerTime){
					timeDifferenceSinceStartup = Time.realtimeSinceStartup;
					serverTime = Convert.ToDateTime(splitInfo[3]);
					receivedServerTime = true;
				}

				EventManager.Instance.SetEventSchedule(Array.ConvertAll(splitInfo[0].Split('-'), int.Parse), Convert.ToDateTime(splitInfo[1]), int.Parse(splitInfo[2]));

				print("EVENT START TIME: " + EventManager.Instance.timeEventStart);
				print("SERVER TIME: " + serverTime);
				// Refreshes the buttons of the already open events screen instead of opening it
				// again.
				ScreenManager.Instance.screenEvents.SetButtons();

			} else {
				ScreenManager.Instance.Hide(ScreenPopup.Instance);
				PopupDalrimex.Instance.ShowPopupOk("RetrievingInfoError");
			}
		}
	}


	private IEnumerator SaveStage(object[] parameterStringStage){
		// Expects "a/b/c": the first two parts form the stage string and the third is the
		// solution, so "x/y/z" posts stringStage "x/y" and solution "z".
		string[] parameterSplit = parameterStringStage[0].ToString().Split('/');
		string stringStage = parameterSplit[0]+"/"+parameterSplit[1];
		string solution = parameterSplit[2];

		// The hash covers only the stage string plus the key; the solution is not part of it.
		string hash = MD5Test.Md5Sum(stringStage + secretKey);

		WWWForm form = new WWWForm();
		form.AddField("stringStage", stringStage);
		form.AddField("solution", solution);
		form.AddField("hash", hash);

		WWW www = new WWW(saveStageURL, form);
		yield return www;
		
		if(www != null){
			if(!string.IsNullOrEmpty(www.error)){
				ScreenManager.Instance.Hide(ScreenPopup.Instance);
				PopupDalrimex.Instance.ShowPopupOk("SaveStageError");
			} else {
				// The literal reply "error" marks a server-side rejection even when the transport
				// succeeded.
				if(www.text != "error"){
					// The reply text is put in front of the stage string and solution, and the
					// result is stored locally as one of the player's stages.
					Stage stage = SaveManager.Instance.SaveMyStage(www.text+"/"+stringStage+"/"+solution);
					ScreenManager.Instance.screenWorkshop.SaveStageCompleted(stage.shareCode);
				} else {
					ScreenManager.Instance.Hide(ScreenPopup.Instance);
					PopupDalrimex.Instance.ShowPopupOk("SaveStageError");
				}
			}
		}
	}

	private IEnumerator GetTop10(){
		WWW www = new WWW(getTop10URL);
		yield return www;

		if(www != null){
			if(!string.IsNullOrEmpty(www.error)){
				
				ScreenManager.Instance.Hide(ScreenPopup.Instance);
				PopupDalrimex.Instance.ShowPopupOk("RetrievingInfoError");
			} else {
				// An empty body is treated the same as a network error.
				if(www.text != string.Empty){
					SaveManager.Instance.SetTop10Stages(www.text);
					ScreenManager.Instance.screenWorkshop.SetTop10();
				} else {
					ScreenManager.Instance.Hide(ScreenPopup.Instance);
					PopupDalrimex.Instance.ShowPopupOk("RetrievingInfoError");
				}
			}
		}			
	}

	private IEnumerator GetRandom(){
		WWW www = new WWW(getRandomURL);
		yield return www;
		if(www != null){

			if(!string.IsNullOrEmpty(www.error)){
				ScreenManager.Instance.Hide(ScreenPopup.Instance);
				PopupDalrimex.Instance.ShowPopupOk("RetrievingInfoError");
			} else {
				if(www.text != string.Empty){
					// The popup is hidden before the first random stage loads, unlike GetTop10,
					// which leaves that to the workshop screen.
					ScreenManager.Instance.Hide(ScreenPopup.Instance);
					
					SaveManager.Instance.SetRandomStages(www.text);
					ScreenManager.Instance.screenWorkshop.LoadRandomStage(true);
				} else {
					ScreenManager.Instance.Hide(ScreenPopup.Instance);
					PopupDalrimex.Instance.ShowPopupOk("RetrievingInfoError");
				}
			}
		}
	}

	private IEnumerator GetStageByID(object[] parameterIDStage){
		string idStage = parameterIDStage[0].ToString();

		WWWForm form = new WWWForm();
		form.AddField("idStage", idStage);

		WWW www = new WWW(getStageByIDURL, form);
		yield return www;

		if(www != null){
			if(!string.IsNullOrEmpty(www.error)){
				ScreenManager.Instance.Hide(ScreenPopup.Instance);
				PopupDalrimex.Instance.ShowPopupOk("RetrievingInfoError");
			} else {
				if(www.text != string.Empty){
					// Reply layout is "part0|part1|likes|dislikes"; parts 0 and 1 are joined with
					// '/' to rebuild the stage string.
					string[] splitInfo = www.text.Split('|');
					Stage stage = FileReader.Instance.GetStageByString(splitInfo[0]+"/"+splitInfo[1]);
					stage.likes = int.Parse(splitInfo[2]);
					stage.dislikes = int.Parse(splitInfo[3]);
					stage.SetShareCode();

					ScreenManager.Instance.Hide(ScreenPopup.Instance);

					// The second '/' segment of part 1 is the cell grid; if it contains tile codes
					// this build does not know, the player is asked to update instead of loading
					// the stage.
					if(IsValidLevel(splitInfo[1].Split('/')[1])){
						ScreenManager.Instance.screenWorkshop.LoadSearchStage(stage);
					} else {
						// Yes/no popup that names GoToStore, the public method on this component
						// that opens the store page.
						PopupDalrimex.Instance.ShowPopupYesNo(gameObject, "UpdateYourGame", "GoToStore", string.Empty);
					}

					
				} else {
				
					ScreenManager.Instance.Hide(ScreenPopup.Instance);
					PopupDalrimex.Instance.ShowPopupOk("StageDontExist");
				}
			}
		}
	}

	private IEnumerator GetPromocode(object[] parameterID){
		string idStage = parameterID[0].ToString();

		WWWForm form = new WWWForm();
		form.AddField("idStage", idStage);

		WWW www = new WWW(getPromocodeURL, form);
		yield return www;

		if(www != null){
			if(!string.IsNullOrEmpty(www.error)){
				ScreenManager.Instance.Hide(ScreenPopup.Instance);
				PopupDalrimex.Instance.ShowPopupOk("RetrievingInfoError");
			} else {
				if(www.text != string.Empty){
					// Reply is "solutions[/coins[/flag]]", e.g. "3/100/1" grants 3 solutions and
					// 100 coins, and its flag unlocks every event.
					string[] splitInfo = www.text.Split('/');

					int prize = int.Parse(splitInfo[0]);
					int coinsPrize = 0;
					if(splitInfo.Length > 1){
						coinsPrize = int.Parse(splitInfo[1]);
					}

					// A flag of "1" purchases events 1 to minigames.Length; the loop index is
					// offset because event numbers start at 1.
					if(splitInfo.Length > 2 && splitInfo[2] == "1"){
						print("==== Liberou =====");
						for(int i = 0; i < EventManager.Instance.minigames.Length; i++){
							EventManager.Instance.PurchaseEvent(i+1);
						}
					}

					ScreenManager.Instance.Hide(ScreenPopup.Instance);
					print(coinsPrize+" "+prize);
					// With both rewards, one combined popup is shown; with one, its own popup;
					// when both are zero, no reward popup appears.
					if(coinsPrize > 0 && prize > 0){
						PopupDalrimex.Instance.ShowPopupOk("PromocodeBoth", new string[]{coinsPrize.ToString(), prize.ToString()});
					} else {
						if(coinsPrize > 0){
							PopupDalrimex.Instance.ShowPopupOk("PromocodeCoins", new string[]{coinsPrize.ToString()});
						}
						if(prize > 0){
							PopupDalrimex.Instance.ShowPopupOk("PromocodeSolutions", new string[]{prize.ToString()});
						}
					}


					ScreenManager.Instance.screenWorkshop.ButtonCloseSearch();
					// Rewards are added after the popups and the search panel close, using the
					// SaveManager properties.
					SaveManager.Instance.Solutions += prize;
					SaveManager.Instance.Money += coinsPrize;

				} else {
					
					ScreenManager.Instance.Hide(ScreenPopup.Instance);
					PopupDalrimex.Instance.ShowPopupOk("PromoDontExist");
				}
			}
		}
	}

	public string userId;

	public void GoToStore(){
		Application.OpenURL(SaveManager.Instance.storeUrl);
	}

	private IEnumerator LikeStage(object[] parameterIDStage){
		
		string idStage = parameterIDStage[0].ToString();

		// The hash covers only the stage id plus the key; idUser is sent unsigned and only when
		// set.
		string hash = MD5Test.Md5Sum(idStage + secretKey);

		WWWForm form = new WWWForm();
		form.AddField("idStage", idStage);
		if(!string.IsNullOrEmpty(userId)){
			form.AddField("idUser", userId);
		}
		form.AddField("hash", hash);

		WWW www = new WWW(likeStageURL, form);
		yield return www;
		if(www != null){
			if(!string.IsNullOrEmpty(www.error)){
				PopupDalrimex.Instance.ShowPopupOk("VoteError");
				ScreenManager.Instance.screenLevelComplete.VoteFail();
			} else {
				if(www.text != "error"){
					// Recording the vote locally happens only on success, so a failed vote can be
					// retried.
					SaveManager.Instance.SetVotedStage(idStage);
					ScreenManager.Instance.screenLevelComplete.VoteSuccess();
				} else {
					ScreenManager.Instance.screenLevelComplete.VoteFail();
					PopupDalrimex.Instance.ShowPopupOk("VoteError");
				}
			}
		}
	}

	private IEnumerator DislikeStage(object[] parameterIDStage){
		string idStage = parameterIDStage[0].ToString();

		// Same request shape as LikeStage, posted to the dislike endpoint.
		string hash = MD5Test.Md5Sum(idStage + secretKey);

		WWWForm form = new WWWForm();
		form.AddField("idStage", idStage);
		if(!string.IsNullOrEmpty(userId)){
			form.AddField("idUser", userId);
		}
		form.AddField("hash", hash);

		WWW www = new WWW(dislikeStageURL, form);
		yield return www;
		if(www != null){
			if(!string.IsNullOrEmpty(www.error)){
				PopupDalrimex.Instance.ShowPopupOk("VoteError");
				ScreenManager.Instance.screenLevelComplete.VoteFail();
			} else {
				if(www.text != "error"){
					SaveManager.Instance.SetVotedStage(idStage);
					ScreenManager.Instance.screenLevelComplete.VoteSuccess();
				} else {
					ScreenManager.Instance.screenLevelComplete.VoteFail();
					PopupDalrimex.Instance.ShowPopupOk("VoteError");
				}
			}
		}
	}

	private IEnumerator GetLikesDislikes(object[] parameterIDStage){
		string idStage = parameterIDStage[0].ToString();

		WWWForm form = new WWWForm();
		form.AddField("idStage", idStage);

		WWW www = new WWW(getLikesDislikesURL, form);
		yield return www;

		// Failures here are silent: no popup, and counts stay unchanged.
		if(www != null && string.IsNullOrEmpty(www.error)){
			if(www.text != string.Empty){
				// Reply is "likes,dislikes", e.g. "12,3".
				string[] splitInfo = www.text.Split(',');
				
				// The stage being played is updated first, and its ingame likes display is shown
				// 1.3 seconds later; otherwise the id is looked up among the player's saved stages
				// and ignored if absent.
				if(StageManager.Instance.currentStageOriginal.id.ToString() == idStage){
					StageManager.Instance.currentStageOriginal.SetMyStageLikes(int.Parse(splitInfo[0]), int.Parse(splitInfo[1]));
					
					ScreenManager.Instance.screenIngame.Invoke("ShowLikesDislikes", 1.3f);
				}  else {
					Stage stage = SaveManager.Instance.myStages.Find(s => s.id.ToString() == idStage);
					if(stage != null){
						stage.SetMyStageLikes(int.Parse(splitInfo[0]), int.Parse(splitInfo[1]));
					}
				}
			}
		}
	}

	/// <summary>
	/// Rows are separated by commas and cells by single spaces, and every cell must be one of
	/// validCodes: "E P,B M" is valid. An empty string yields one empty cell and is invalid, as are
	/// double spaces.
	/// </summary>
	public bool IsValidLevel(string stringStage)
	{
		string[] rows = stringStage.Split(',');
		List<string> bits = new List<string>();

		bool valid = true;

		for(int i = 0; i < rows.Length; i++){
			bits.AddRange(rows[i].Split(' ').ToList());
		}
		for(int i = 0; i < bits.Count; i++){
			if(!validCodes.Contains(bits[i])){
				valid = false;
				break;
			} 
		}

		return valid;
	}

	/// <summary>
	/// Tile codes this build accepts; stages using any other code fail IsValidLevel.
	/// </summary>
	private string[] validCodes = new string[]{
		"E",
		"PN",
		"PI",
		"B",
		"DR",
		"DL",
		"DU",
		"DD",
		"P",
		"BH",
		"BV",
		"M"
	};
}
