/*
 * Loads and saves the player's progress and settings under ES2 keys and forwards counts to Google
 * Play Games achievements and leaderboards. Awake sizes the chapter arrays from
 * qtyStageInChapters, sums totalStages and then calls Load, which reads the stored values, applies
 * the theme and seasonal skin rules and rebuilds the player's own stages from their saved strings.
 * Setters such as Money, Solutions, Music and Sound save at once and refresh the UI or audio, so
 * writing the backing field skips both. Per-stage flags share one five-character string per stage
 * id, and each method rewrites only its own positions.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Linq;

public class SaveManager : MonoBehaviour
{
	public bool isAmazonBuild;
	/// <summary>
	/// Resized in Awake to one entry per chapter, so the starting length of 8 does not last.
	/// </summary>
	[HideInInspector]
	public static bool[] chaptersUnlocked = new bool[8];
	public int selectedSkin;
	public bool adsDisabled, rated;
	public int qtyPlays, qtyRandomCompleted;
	public bool firstPlay, alreadyTriedLoginSocial;

	public int qtyChapterStagesCompleted;
	public int qtyWorkshopStagesCompleted;
	public int qtyTotalStagesCompleted;
	/// <summary>
	/// The setter saves under WorkCompl; Load assigns the backing field instead, which does not
	/// save again.
	/// </summary>
	public int QtyWorkshopStagesCompleted
	{
		get { return qtyWorkshopStagesCompleted; }
		set 
		{
			qtyWorkshopStagesCompleted = value;
			ES2.Save (qtyWorkshopStagesCompleted, "WorkCompl");
		}
	}

	public List<int> unlockedSkins = new List<int>();
	public List<Stage> top10Stages = new List<Stage>();
	public List<Stage> randomStages = new List<Stage>();
	public List<Stage> myStages = new List<Stage>();
	/// <summary>
	/// Holds every saved id, including deleted ones; deletions are only recorded in
	/// deletedMyStagesIds, and Load subtracts those when it rebuilds myStages.
	/// </summary>
	private List<string> myStagesIds = new List<string>();
	private List<string> deletedMyStagesIds = new List<string>();
	[HideInInspector]
	public int[] chaptersQtyStagesCompleted = new int[10];
	/// <summary>
	/// One array per chapter, filled by SetChapterStages and indexed with chapter - 1 and stage -
	/// 1.
	/// </summary>
	public List<ChapterStage[]> chapterStagesList = new List<ChapterStage[]>();

	private static SaveManager instance;
	public static SaveManager Instance
	{
		get 
		{ 
			if(instance == null)
			{
				instance = GameObject.FindObjectOfType<SaveManager>();
			}
			return instance; 
		}
	}

	/// <summary>
	/// The arrays are sized before Load because Load fills chaptersUnlocked by index. totalStages
	/// is added to its current value; for example, qtyStageInChapters {10, 12} adds 22.
	/// </summary>
	void Awake()
	{
		storeUrl = urlAndroid;
		instance = this;
		chaptersUnlocked = new bool[qtyStageInChapters.Length];
		chaptersQtyStagesCompleted = new int[qtyStageInChapters.Length];
		for(int i = 0; i < qtyStageInChapters.Length; i++)
		{
			totalStages += qtyStageInChapters[i];
		}
		Load();
	}

	private int money, solutions;
	public int Money
	{
		get { return money; }
		// Saves under "m" and refreshes the coin labels, so ScreenManager.Instance has to be
		// available.
		set
		{
			money = value;
			ES2.Save (money, "m");
			ScreenManager.Instance.UpdateCoinLabels();
		}
	}
	public int Solutions
	{
		get { return solutions; }
		set
		{
			solutions = value;
			ES2.Save (solutions, "s");
			ScreenManager.Instance.screenIngame.UpdateSolutionLabels();
		}
	}

	private bool music, sound;
	public bool Music
	{
		get { return music; }
		// Saves the flag and sets the music volume to 1 or 0.
		set
		{
			music = value;
			ES2.Save (music, "Music");
			SoundManager.SetVolumeMusic(music ? 1 : 0);
		}
	}
	public bool Sound
	{
		get { return sound; }
		// Besides the SFX volume, this also sets NGUI's UI sound volume.
		set
		{
			sound = value;
			ES2.Save (sound, "Sound");
			SoundManager.SetVolumeSFX(sound ? 1 : 0);
			NGUITools.soundVolume = sound ? 1 : 0;
		}
	}
	public int PurchasedSkins
	{
		get { return qtyPurchasedSkins; }
		// After saving the count, unlocks the skinBuySkins skin once the count reaches
		// StoreManager.qtySkinsPurchasedNeeded while that skin is still locked, then reports
		// Shopaholic progress.
		set
		{
			qtyPurchasedSkins = value;
			ES2.Save(qtyPurchasedSkins, "PurchasedSkins");
			if(!StageManager.Instance.playerSkins[StoreManager.skinBuySkins].unlocked && qtyPurchasedSkins >= StoreManager.qtySkinsPurchasedNeeded)
			{
				StoreManager.Instance.UnlockAchievementSkin(StoreManager.skinBuySkins, true);
			}
			AchievementShopaholic();
		}
	}
	public int qtyPurchasedSkins;
	public int Skin
	{
		get { return selectedSkin; }
		// Any value other than 999 must be a valid playerSkins index, because it is used directly
		// for currentPlayerSkin.
		set 
		{
			selectedSkin = value; 
			ES2.Save(selectedSkin, "SelectedSkin");
			if(selectedSkin != 999)
			{
				StageManager.Instance.currentPlayerSkin = StageManager.Instance.playerSkins[selectedSkin];
			}
		}
	}
	
	public int[] qtyStageInChapters;
	public int totalStages;

	/// <summary>
	/// Cuts StageManager.stagesList into chapters in order, with 1-based chapter and stage numbers.
	/// For example, counts {3, 2} give chapter 1 stages 1–3 from items 0–2 and chapter 2 stages 1–2
	/// from items 3–4. stagesList needs at least totalStages entries.
	/// </summary>
	public void SetChapterStages()
	{
		int count = 0;
		for(int i = 0; i < qtyStageInChapters.Length; i++)
		{
			ChapterStage[] chapterStages = new ChapterStage[qtyStageInChapters[i]];
			for(int x = 0; x < qtyStageInChapters[i]; x++)
			{
				chapterStages[x] = new ChapterStage(i + 1, x + 1, StageManager.Instance.stagesList[count]);
				count++;
			}
			chapterStagesList.Add(chapterStages);
		}
	}

	/// <summary>
	/// chapter and stage are 1-based. A stage past the chapter's end is ignored; an out-of-range
	/// chapter throws from the list indexer. Keys look like Ch2-Stg5.
	/// </summary>
	public void UnlockStage(int chapter, int stage)
	{
		if(stage - 1 < chapterStagesList[chapter - 1].Length)
		{
			ES2.Save(true, "Ch" + chapter + "-Stg" + stage);
			chapterStagesList[chapter - 1][stage - 1].unlocked = true;
		}
	}

	public void UnlockChapter(int chapter)
	{
		ES2.Save (true, "Chapter" + chapter);
		chaptersUnlocked[chapter - 1] = true;
	}

	public void SetCompleteStage(int id)
	{
		Stage stage = StageManager.Instance.currentStageOriginal;
		// A missing record starts as "00000", and a four-character one is padded with a trailing
		// "0". This method sets positions 0 and 4 and keeps 1–3: "01010" becomes "11011".
		string stageSolvedAndPlayed = "00000";
		if(ES2.Exists("Stg" + stage.id))
		{
			stageSolvedAndPlayed = ES2.Load<string>("Stg" + stage.id);
			if(stageSolvedAndPlayed.Length < 5)
			{
				stageSolvedAndPlayed = stageSolvedAndPlayed + "0";
			}
		}
		ES2.Save("1" + stageSolvedAndPlayed[1] + stageSolvedAndPlayed[2] + stageSolvedAndPlayed[3] + "1", "Stg" + stage.id);
	}

	/// <summary>
	/// Set by Load when the coin key "m" already exists, meaning the save comes from earlier play.
	/// </summary>
	bool alreadyInstalled;
	public string otherModeActive;
	public bool declinedLogin;
	/// <summary>
	/// The theme and seasonal skin choice is settled before the currentPlayerSkin lookup near the
	/// end. Chapter 1 and skin 0 are saved as unlocked before their loops, so they always load as
	/// unlocked.
	/// </summary>
	private void Load()
	{
		if(ES2.Exists("m"))
		{
			alreadyInstalled = true;
		}
		DateTime now = DateTime.Now;
		int day = now.Day;
		int month = now.Month;

		// A seasonal window from the device clock. Inside it, skin 47 is granted once and is also
		// selected when the save comes from an earlier install.
		if(month == 3 && day >= 26 || month == 4 && day <= 1)
		{
			// This check runs before the save below, so the selection happens only on the first
			// launch inside the window.
			if(alreadyInstalled && !ES2.Exists("Skin47"))
			{
				Skin = 47;
			}
			if(!ES2.Exists("Skin47"))
			{
				ES2.Save(true, "Skin47");
				StageManager.Instance.playerSkins[47].unlocked = true;
			}
		}

		otherModeActive = StageManager.Instance.currentTheme.ToString();
		switch (StageManager.Instance.currentTheme) 
		{
		case StageManager.Themes.Halloween:
			// Once the key exists, its stored value wins, so the date window decides only on the
			// first launch with this theme.
			if(ES2.Exists("HalloweenActive"))
			{
				StageManager.Instance.otherThemeActive = ES2.Load<bool>("HalloweenActive");
				selectedSkin = ES2.Exists("SelectedSkin")? ES2.Load<int>("SelectedSkin") : 0;
			}
			else
			{
				bool dateWindow = false;
				if((month == 10 && day >= 20) || month == 11 && day <= 5)
				{
					dateWindow = true;
				}
				// Turns the theme on and selects and unlocks skin 38 through the Skin setter,
				// which also saves the selection.
				if(dateWindow)
				{
					ES2.Save(true, "HalloweenActive");
					StageManager.Instance.otherThemeActive = true;
					Skin = 38;
					ES2.Save (true, "Skin38");
				}
				else
				{
					StageManager.Instance.otherThemeActive = false;
					ES2.Save(false, "HalloweenActive");
					selectedSkin = ES2.Exists("SelectedSkin")? ES2.Load<int>("SelectedSkin") : 0;
				}
			}
			break;
		case StageManager.Themes.Christmas:
			if(ES2.Exists("ChristmasActive"))
			{
				StageManager.Instance.otherThemeActive = ES2.Load<bool>("ChristmasActive");
				selectedSkin = ES2.Exists("SelectedSkin")? ES2.Load<int>("SelectedSkin") : 0;
			}
			else
			{
				bool dateWindow = false;
				// Same first-launch rule as Halloween, with skin 42.
				if((month == 11 && day >= 24) || (month == 12 || month == 1 && day <= 5))
				{
					dateWindow = true;
				}
				if(dateWindow)
				{
					ES2.Save(true, "ChristmasActive");
					StageManager.Instance.otherThemeActive = true;
					Skin = 42;
					ES2.Save (true, "Skin42");
				}
				else
				{
					StageManager.Instance.otherThemeActive = false;
					ES2.Save(false, "ChristmasActive");
					selectedSkin = ES2.Exists("SelectedSkin")? ES2.Load<int>("SelectedSkin") : 0;
				}
			}
			break;
		case StageManager.Themes.Night:
			// Night never turns itself on: a missing key is saved as false, and otherThemeActive
			// keeps its current value.
			selectedSkin = ES2.Exists("SelectedSkin")? ES2.Load<int>("SelectedSkin") : 0;
			if(ES2.Exists("NightActive"))
			{
				StageManager.Instance.otherThemeActive = ES2.Load<bool>("NightActive");
			}
			else
			{
				ES2.Save(false, "NightActive");
			}
			break;
		}

		if(ES2.Exists("Music"))
		{
			// Goes through the setter so the volume is applied as well; with no saved value, music
			// defaults to on.
			Music = ES2.Load<bool>("Music");
		}
		else
		{
			Music = true;
		}
		
		if(ES2.Exists("Sound"))
		{
			Sound = ES2.Load<bool>("Sound");
		}
		else
		{
			Sound = true;
		}

		if(ES2.Exists("Rated2"))
		{
			rated = ES2.Load<bool>("Rated2");
		}
		else
		{
			rated = false;
		} 

		// An existing balance goes into the field without saving; a new install goes through the
		// setter, so startCoins gets saved.
		if(ES2.Exists("m"))
		{
			money = ES2.Load<int>("m");
		}
		else
		{
			Money = StoreManager.startCoins;
		}

		if(ES2.Exists("DeclinedLogin"))
		{
			declinedLogin = ES2.Load<bool>("DeclinedLogin");
		}


		if(ES2.Exists("WorkCompl"))
		{
			qtyWorkshopStagesCompleted = ES2.Load<int>("WorkCompl");
		}

		// Labels are refreshed here because the field assignments above skip the setter.
		ScreenManager.Instance.UpdateCoinLabels();

		if(ES2.Exists("s"))
		{
			solutions = ES2.Load<int>("s");
		}
		else
		{
			// A new install starts with one solution, saved through the setter.
			Solutions = 1;
		}
		ScreenManager.Instance.screenIngame.UpdateSolutionLabels();

		adsDisabled = ES2.Exists("AdsDisabled")? ES2.Load<bool>("AdsDisabled") : false;

		// firstPlay is true only on the launch that creates the Played key.
		if(!ES2.Exists("Played"))
		{
			ES2.Save(true, "Played");
			firstPlay = true;
		}

		qtyPurchasedSkins = ES2.Exists ("PurchasedSkins") ? ES2.Load<int> ("PurchasedSkins") : 0;

		// Depends on the theme branches above having set selectedSkin to a valid index or 999.
		if(selectedSkin != 999)
		{
			StageManager.Instance.currentPlayerSkin = StageManager.Instance.playerSkins[selectedSkin];
		}
		ES2.Save (true, "Chapter1");
		for(int i = 0; i < chaptersUnlocked.Length; i++)
		{
			chaptersUnlocked[i] = ES2.Exists("Chapter" + (i + 1)) ? ES2.Load<bool>("Chapter" + (i + 1)) : false;
		}

		ES2.Save (true, "Skin0");
		// Appends to unlockedSkins without clearing it first.
		for (int i = 0; i < StageManager.Instance.playerSkins.Count; i++) 
		{
			StageManager.Instance.playerSkins[i].unlocked = ES2.Exists("Skin" + i) ? ES2.Load<bool>("Skin" + i) : false;

			if(StageManager.Instance.playerSkins[i].unlocked)
			{
				unlockedSkins.Add(i);
			}
		}

		// Deleted ids are loaded first because the MyStagesIds filter below uses them.
		if(ES2.Exists("DeletedMyStagesIds"))
		{
			string[] ids = ES2.Load<string> ("DeletedMyStagesIds").Split (new char[]{ ',' });
			deletedMyStagesIds = ids.ToList();
		}

		if(ES2.Exists("MyStagesIds"))
		{
			// myStagesIds keeps every saved id. Only the filtered copy is loaded, and ids with no
			// saved MyStage- string are skipped.
			string[] ids = ES2.Load<string> ("MyStagesIds").Split (new char[]{ ',' });
			myStagesIds = ids.ToList();
			List<string> listIds = ids.ToList();
			listIds.RemoveAll(x => deletedMyStagesIds.Any(y => y == x));
			for (int i = 0; i < listIds.Count; i++) 
			{
				if(ES2.Exists("MyStage-" + listIds[i]))
				{
					Stage theStage = FileReader.Instance.GetStageByString(ES2.Load<string>("MyStage-" + listIds[i]));
					theStage.SetShareCode();
					myStages.Add(theStage);
				}
			}
		}
	}

	/// <summary>
	/// Saves the raw string under MyStage-{id} and appends the id to the comma-separated
	/// MyStagesIds; a stored "4,7" plus id 9 becomes "4,7,9". When myStagesIds is empty, the saved
	/// list is replaced by this id alone.
	/// </summary>
	public Stage SaveMyStage(string stringStage)
	{
		myStages.Add(FileReader.Instance.GetStageByString(stringStage));
		Stage thisStage = myStages[myStages.Count - 1];
		thisStage.SetShareCode();
		ES2.Save(stringStage, "MyStage-" + thisStage.id);
		string ids = string.Empty;
		if(myStagesIds.Count == 0)
		{
			ids = thisStage.id.ToString();
		}
		else
		{
			ids = ES2.Exists("MyStagesIds")? ES2.Load<string>("MyStagesIds") + "," + thisStage.id : "" + thisStage.id;
		}
		myStagesIds.Add(thisStage.id.ToString());
		ES2.Save(ids, "MyStagesIds");
		return thisStage;
	}

	/// <summary>
	/// Only memory and the deleted-id list change; the MyStage- entry and MyStagesIds stay, and
	/// Load filters the id out.
	/// </summary>
	public void DeleteMyStage(Stage stage)
	{
		deletedMyStagesIds.Add(stage.id.ToString());
		myStages.Remove(stage);
		ES2.Save (string.Join(",",deletedMyStagesIds.ToArray()), "DeletedMyStagesIds");
	}

	/// <summary>
	/// Entries are separated by ';' and fields by '|'. "a|b/c|3|1" gives stage string "a/b/c", 3
	/// likes and 1 dislike, and validity is checked on "c". Invalid stages are kept but flagged.
	/// Results are appended, and a malformed entry throws.
	/// </summary>
	public void SetTop10Stages(string stringTop10Stages)
	{
		string[] stages = stringTop10Stages.Split(new char[]{ ';' });
		for (int i = 0; i < stages.Length; i++) 
		{
			string[] stageFields = stages[i].Split(new char[]{ '|' });
			Stage theStage = FileReader.Instance.GetStageByString(stageFields[0]+"/"+stageFields[1]);
			theStage.likes = int.Parse(stageFields[2]);
			theStage.dislikes = int.Parse(stageFields[3]);
			theStage.SetShareCode();
			theStage.isInvalid = !ServerManager.Instance.IsValidLevel(stageFields[1].Split (new char[]{'/'})[1]);
			top10Stages.Add(theStage);
		}
	}

	/// <summary>
	/// Same format, but the list is replaced, invalid stages are dropped rather than flagged, and
	/// the result is shuffled.
	/// </summary>
	public void SetRandomStages(string stringRandomStages)
	{
		randomStages = new List<Stage>();
		string[] stages = stringRandomStages.Split(new char[]{ ';' });
		for (int i = 0; i < stages.Length; i++) 
		{
			string[] stageFields = stages[i].Split(new char[]{ '|' });
			Stage theStage = FileReader.Instance.GetStageByString(stageFields[0]+"/"+stageFields[1]);
			theStage.likes = int.Parse(stageFields[2]);
			theStage.dislikes = int.Parse(stageFields[3]);
			theStage.SetShareCode();
			if(ServerManager.Instance.IsValidLevel(stageFields[1].Split (new char[]{'/'})[1]))
			{
				randomStages.Add(theStage);
			}
		}
		randomStages.Shuffle();
	}

	public void SaveSolvedStage()
	{
		Stage stage = StageManager.Instance.currentStageOriginal;
		string stageSolvedAndPlayed = "00000";
		if(ES2.Exists("Stg" + stage.id))
		{
			stageSolvedAndPlayed = ES2.Load<string>("Stg" + stage.id);
			if(stageSolvedAndPlayed.Length < 5)
			{
				stageSolvedAndPlayed = stageSolvedAndPlayed + "0";
			}
		}
		// Sets only position 1: "00000" becomes "01000".
		ES2.Save(stageSolvedAndPlayed[0] + "1" + stageSolvedAndPlayed[2] + stageSolvedAndPlayed[3] + stageSolvedAndPlayed[4], "Stg" + stage.id);
	}

	public void SetPlayedStage()
	{
		Stage stage = StageManager.Instance.currentStageOriginal;
		string stageSolvedAndPlayed = "00000";
		if(ES2.Exists("Stg" + stage.id))
		{
			stageSolvedAndPlayed = ES2.Load<string>("Stg" + stage.id);
			if(stageSolvedAndPlayed.Length < 5)
			{
				stageSolvedAndPlayed = stageSolvedAndPlayed + "0";
			}
		}
		// The empty string makes the expression string concatenation; two chars added directly
		// would sum as numbers. Sets position 3: "01000" becomes "01010".
		ES2.Save(stageSolvedAndPlayed[0] + "" + stageSolvedAndPlayed[1] + stageSolvedAndPlayed[2] + "1" + stageSolvedAndPlayed[4], "Stg" + stage.id);
	}

	public void BuySkin(int skinIndex)
	{
		// Drops the first 14 characters of the skin name for the analytics label, so a shorter
		// name throws.
		string skinName = StageManager.Instance.playerSkins[skinIndex].name.Remove(0,14);
		ScreenManager.Instance.googleAnalytics.LogEvent (new EventHitBuilder ().SetEventCategory ("Character").SetEventAction ("Unlocked").SetEventLabel (skinName));
		ES2.Save(true, "Skin" + skinIndex);
		PlayerSkin skin = StageManager.Instance.playerSkins[skinIndex];
		unlockedSkins.Add(skinIndex);
		skin.unlocked = true;
		// Subtracts the price through Money, which saves and refreshes labels; this method does
		// not check the balance.
		Money -= skin.price;
	}

	public void SetVotedStage(string id)
	{
		// Uses the stage being voted on, not the current stage, and sets position 2 of its record.
		Stage stage = ScreenManager.Instance.screenLevelComplete.stageToVote;
		string stageSolvedAndPlayed = "00000";
		if(ES2.Exists("Stg" + stage.id))
		{
			stageSolvedAndPlayed = ES2.Load<string>("Stg" + stage.id);
			if(stageSolvedAndPlayed.Length < 5)
			{
				stageSolvedAndPlayed = stageSolvedAndPlayed + "0";
			}
		}
		ES2.Save(stageSolvedAndPlayed[0] + "" + stageSolvedAndPlayed[1] + "1" + stageSolvedAndPlayed[3] + stageSolvedAndPlayed[4], "Stg" + stage.id);
	}

	public void DisableAds()
	{
		adsDisabled = true;
		ES2.Save(true, "AdsDisabled");
	}

	public void ShowPopupRate()
	{
		// Passes this GameObject and the method name "OpenRate", so renaming OpenRate changes what
		// the popup refers to.
		PopupDalrimex.Instance.ShowPopupRate(gameObject, "MessageRate", "OpenRate");
	}

	private string urlAndroid ="http://play.google.com/store/apps/details?id=com.fennotix.mrsquare";
	private string urlAmazon = "http://www.amazon.com/gp/mas/dl/android?p=com.fennotix.mrsquareamz";
	private string urlIOs = "http://itunes.apple.com/us/app/mr.-square/id1033690781";
	public string storeUrl;

	public void OpenRate()
	{
		// rated is saved under Rated2 before the store opens. isAmazonBuild picks urlAmazon, and
		// every other build gets urlAndroid.
		rated = true;
		ES2.Save(true, "Rated2");
		string url = urlIOs;
		
		if(isAmazonBuild)
		{
			url = urlAmazon;
		}
		else
		{
			url = urlAndroid;
		}

		Application.OpenURL (url);
	}

	public void UnlockRateSkin()
	{
		StoreManager.Instance.UnlockAchievementSkin (StoreManager.skinRate, true);
		ScreenManager.Instance.screenCustomize.EnableSelectButtonAndShowDesc (StoreManager.skinRate);
	}

	public void OpenFacebook()
	{
		// The skin is unlocked with false as its second argument. One second after the page opens,
		// UnlockLikeSkin updates the customize screen; Invoke finds it by name.
		StoreManager.Instance.UnlockAchievementSkin (StoreManager.skinLike, false);
		Application.OpenURL("http://facebook.com/FennoTix");
		Invoke("UnlockLikeSkin", 1);
	}

	private void UnlockLikeSkin()
	{
		ScreenManager.Instance.screenCustomize.EnableSelectButtonAndShowDesc(StoreManager.skinLike);
		ScreenPopup.Instance.ShowPopupSkinNotification(StoreManager.skinLike);
		ScreenManager.Instance.screenCustomize.UnlockButtonSkin (StoreManager.skinLike);
	}

	/// <summary>
	/// Checks only the last stage of each of the first six chapters, so SetChapterStages must have
	/// run and built at least six chapters.
	/// </summary>
	public bool IsGameCompleted()
	{
		bool completed = true;
		for (int i = 0; i < 6; i++) 
		{
			if(!SaveManager.Instance.chapterStagesList[i][SaveManager.Instance.qtyStageInChapters[i] - 1].stage.Completed)
			{
				completed = false;
				break;
			}
		}
		return completed;
	}

	public void UpdateAchievementChapters(int chapter, float progress)
	{
		string achievement = string.Empty;
		if(!isAmazonBuild)
		{
			switch(chapter)
			{
			case 1: achievement = "YOUR_ACHIEVEMENT_ID_CHAPTER_1"; break;
			case 2: achievement = "YOUR_ACHIEVEMENT_ID_CHAPTER_2"; break;
			case 3: achievement = "YOUR_ACHIEVEMENT_ID_CHAPTER_3"; break;
			case 4: achievement = "YOUR_ACHIEVEMENT_ID_CHAPTER_4"; break;
			case 5: achievement = "YOUR_ACHIEVEMENT_ID_CHAPTER_5"; break;
			case 6: achievement = "YOUR_ACHIEVEMENT_ID_CHAPTER_6"; break;
			case 7: achievement = "YOUR_ACHIEVEMENT_ID_CHAPTER_7"; break;
			case 8: achievement = "YOUR_ACHIEVEMENT_ID_CHAPTER_8"; break;
			}
			if(GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
			{
				Social.ReportProgress(achievement, progress, (bool success) => {});
			}
		}
	}

	public void UpdateChapterStagesCompleted()
	{
		// Clamped to totalStages: with 22 stages, a count of 22 stays at 22.
		qtyChapterStagesCompleted = Mathf.Clamp(qtyChapterStagesCompleted + 1, 0, totalStages);
		UpdateQtyStagesCompleted();
	}

	public void UpdateLeaderboardChapterStagesCompleted()
	{
		// Reports the current count without changing it.
		if(!isAmazonBuild)
		{
			if(GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
			{
				Social.ReportScore(qtyChapterStagesCompleted, "YOUR_LEADERBOARD_ID_STORY_MODE",
			                   	(bool success) => {});
			}
		}
	}

	public void UpdateLeaderboardWorkshopStagesCompleted()
	{
		// Goes through the property so the new count is saved before the total is recomputed.
		QtyWorkshopStagesCompleted++;
		UpdateQtyStagesCompleted();
		if(!isAmazonBuild)
		{
			if(GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
			{
				Social.ReportScore(qtyWorkshopStagesCompleted, "YOUR_LEADERBOARD_ID_WORKSHOP",
			                   	(bool success) => {});
			}
		}
	}

	public string GetLeaderboardId(int minigameID)
	{
		string leaderboard = string.Empty;
		// Unknown ids return an empty string. ReportScoreMinigame repeats this mapping, so both
		// need to change together.
		switch(minigameID)
		{
		case 1: leaderboard = "YOUR_LEADERBOARD_ID_MINIGAME_1"; break;
		case 2: leaderboard = "YOUR_LEADERBOARD_ID_MINIGAME_2"; break;
		case 3: leaderboard = "YOUR_LEADERBOARD_ID_MINIGAME_3"; break;
		}
		return leaderboard;
	}

	public void ReportScoreMinigame(int score, int minigameID)
	{
		string leaderboard = string.Empty;
		switch(minigameID)
		{
		case 1: leaderboard = "YOUR_LEADERBOARD_ID_MINIGAME_1"; break;
		case 2: leaderboard = "YOUR_LEADERBOARD_ID_MINIGAME_2"; break;
		case 3: leaderboard = "YOUR_LEADERBOARD_ID_MINIGAME_3"; break;
		}

		if(!isAmazonBuild)
		{
			if(GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
			{
				Social.ReportScore(score, leaderboard,
			                   	(bool success) => {});
			}
		}
	}

	public void UpdateAchievementLevels()
	{
		if(!isAmazonBuild)
		{
			if(GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
			{
				// Each achievement is the count clamped to its target, as a percentage: 30 stages
				// give 100, 50 and 20.
				float progress = Mathf.Clamp(qtyTotalStagesCompleted, 0, 5) / 5f * 100f;
				Social.ReportProgress("YOUR_ACHIEVEMENT_ID_LEVELS_5", progress, (bool success) => {});
				progress = Mathf.Clamp(qtyTotalStagesCompleted, 0, 60) / 60f * 100f;
				Social.ReportProgress("YOUR_ACHIEVEMENT_ID_LEVELS_60", progress, (bool success) => {});
				progress = Mathf.Clamp(qtyTotalStagesCompleted, 0, 150) / 150f * 100f;
				Social.ReportProgress("YOUR_ACHIEVEMENT_ID_LEVELS_150", progress, (bool success) => {});
			}
		}
	}

	public void UpdateQtyStagesCompleted()
	{
		// Needs to be called after either count changes; the two update methods above do this.
		qtyTotalStagesCompleted = qtyWorkshopStagesCompleted + qtyChapterStagesCompleted;
	}

	public void AchievementShopaholic()
	{
		// Clamped at 15 purchases: 6 skins give 40.
		float progress = Mathf.Clamp(qtyPurchasedSkins, 0, 15) / 15f * 100f;
		if(!isAmazonBuild)
		{
			if(GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
			{
				Social.ReportProgress("YOUR_ACHIEVEMENT_ID_SHOPAHOLIC", progress, (bool success) => {});
			}
		}
	}

	public void AchievementCreateLevel()
	{
		if(!isAmazonBuild)
		{
			if(GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
			{
				Social.ReportProgress("YOUR_ACHIEVEMENT_ID_CREATE_LEVEL", 100d, (bool success) => {});
			}
		}
	}

	public void CheckFirstSocialLogin()
	{
		// The flag is saved whatever the authentication state, so this catch-up runs at most once
		// per save.
		if(!ES2.Exists("SocialLogin2"))
		{
			ES2.Save(true, "SocialLogin2");
			if(!isAmazonBuild)
			{
				if(GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
				{
					AchievementShopaholic();
					UpdateAchievementLevels();
					Social.ReportScore(qtyChapterStagesCompleted, "YOUR_LEADERBOARD_ID_STORY_MODE", (bool success) => {});
					Social.ReportScore(qtyWorkshopStagesCompleted, "YOUR_LEADERBOARD_ID_WORKSHOP", (bool success) => {});
					for (int i = 0; i < qtyStageInChapters.Length; i++) 
					{
						if(chaptersQtyStagesCompleted[i] > 0)
						{
							// Reports each chapter's completion as a percentage: 5 of 20 stages
							// gives 25.
							SaveManager.Instance.UpdateAchievementChapters(i + 1, (float)chaptersQtyStagesCompleted[i] / qtyStageInChapters[i] * 100f);
						}
					}
				}
			}
		}
	}
}
