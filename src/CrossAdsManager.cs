/*
 * Fetches one cross-promotion ad at startup and keeps its id, target link and image. Awake keeps
 * the object alive across scene loads and starts GetCrossAdInfo. That coroutine posts the game
 * name and platform, and on any reply other than "disabled" it parses the reply and starts
 * GetImage. GetImage fills textureAd from a local cache or a download; isFetched stays false until
 * the texture holds an image. ReportAdView and ReportAdClick post loadedAdId back and only log the
 * outcome.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CrossAdsManager : MonoBehaviour {
	private string viewAdURL = "http://ads.example/ads/CrossAdView.php";
	private string clickAdURL = "http://ads.example/ads/CrossAdClick.php";
	private string getCrossAdInfoURL = "http://ads.example/ads/CrossAdInfo.php";
	private string secretKey = "YOUR_SECRET_KEY";

	/// <summary>
	/// Stays 0 until the info request succeeds, so any report sent earlier carries id 0.
	/// </summary>
	public int loadedAdId;
	string urlImage;
	public string urlToOpen;
	public bool isFetched;
	public Texture2D textureAd;

	string platform;

	private static CrossAdsManager instance;
	public static CrossAdsManager Instance
	{
		get{ 
			if (instance == null) {
				instance = (CrossAdsManager)FindObjectOfType (typeof(CrossAdsManager));
			}
			return instance;
		}
	}
	// Use this for initialization
	void Awake () {
		DontDestroyOnLoad (this.gameObject);
		instance = this;
		platform = "android";
		StartCoroutine (GetCrossAdInfo ());
	}
		
	IEnumerator GetCrossAdInfo(){
		if (!InternetIsAvailable ()) {
			yield break;
		}
		WWWForm form = new WWWForm();
		form.AddField("game_name", "mrsquare");
		form.AddField("platform", platform);
		WWW www = new WWW(getCrossAdInfoURL, form);

		yield return www;
		if (www != null) {
			if (string.IsNullOrEmpty (www.error)) {
				string result = www.text;
				if(result != "disabled"){
					// The reply is read as id|image|link; for example "7|a.png|b" gives loadedAdId
					// 7, image a.png and link b. A reply with fewer than three parts, or with a
					// non-numeric id, throws here and ends the coroutine.
					string[] splitResult = result.Split('|');
					loadedAdId = int.Parse(splitResult[0]);
					urlImage = splitResult[1];
					urlToOpen = splitResult[2];
					print("SUCCESS: " + urlImage + "\n" + urlToOpen);
					StartCoroutine(GetImage());
				} else {
					print("CrossAD is DISABLED");
				}
			}
		}
	}

	/// <summary>
	/// Returned as an IEnumerator, so callers must run it through StartCoroutine; calling it
	/// directly sends nothing. ReportAdClick works the same way against the click endpoint.
	/// </summary>
	public IEnumerator ReportAdView(){
		if (!InternetIsAvailable ()) {
			yield break;
		}
		WWWForm form = new WWWForm();
		form.AddField("id", loadedAdId);
		form.AddField("platform", platform);
		WWW www = new WWW(viewAdURL, form);

		yield return www;
		if (www != null) {
			if(!string.IsNullOrEmpty(www.error)){
				print("Error Reporting AdView: " + www.error);
			} else {
				print ("REPORTADO COM SUCESSO(ReportAdView)");
			}
		}
	}

	public IEnumerator ReportAdClick(){
		if (!InternetIsAvailable ()) {
			yield break;
		}
		WWWForm form = new WWWForm();
		form.AddField("id", loadedAdId);
		form.AddField("platform", platform);
		WWW www = new WWW(clickAdURL, form);

		yield return www;
		if (www != null) {
			if(!string.IsNullOrEmpty(www.error)){
				print("Error Reporting AdClick: " + www.error);
			} else {
				print ("REPORTADO COM SUCESSO(ReportAdClick)");
			}
		}
	}

	public IEnumerator GetImage(){
		if (!InternetIsAvailable ()) {
			yield break;
		}
		textureAd = new Texture2D (512, 512, TextureFormat.ARGB32, false);
		// The cache file is named after the last path segment of the image URL. Two ads whose URLs
		// end in the same file name therefore share one cached image.
		string justFilename = Path.GetFileName (Instance.urlImage);
		string localName = Application.persistentDataPath + "/" + justFilename;

		if (File.Exists (localName)) {
			WWW cachedImage = new WWW ("file://"+localName);
			yield return cachedImage ;
			cachedImage.LoadImageIntoTexture (textureAd);
			isFetched = true;
		} else {
			WWW www = new WWW (Instance.urlImage);
			yield return www;
			// If the download fails, the texture stays blank, nothing is cached and isFetched
			// stays false.
			if(string.IsNullOrEmpty(www.error)){
				www.LoadImageIntoTexture (textureAd);
				File.WriteAllBytes (localName, www.bytes);
				isFetched = true;
			}
		}
	}
	/// <summary>
	/// Counts LAN or Wi-Fi and carrier data as online; only NotReachable falls through to false.
	/// </summary>
	private bool InternetIsAvailable(){
		switch (Application.internetReachability) {
		case NetworkReachability.ReachableViaLocalAreaNetwork:
			return true;
		case NetworkReachability.ReachableViaCarrierDataNetwork:
			return true;
		default:
			return false;
		}
	}
}
