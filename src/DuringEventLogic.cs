/*
 * Runs the event's flow as a static state machine: an intro video, a paper-launch game, a results
 * page, AR poster scans, four case-study quizzes and an end page. Init must run once, before
 * anything else, to find the scene objects, fill the page dictionary and wire the buttons, the
 * media-player listener and the language handler. After that, Process runs each frame: it resolves
 * the Init state and feeds the game. SetState runs OnExitState and then OnEnterState. Each entered
 * state opens its pages and registers callbacks, and those callbacks call SetState when a video
 * ends, a poster is detected, a quiz is finished or the game ends. Progress is stored in
 * PlayerPrefs through SaveState, which lets the Init state resume a session.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using RenderHeads.Media.AVProVideo;


//================================================================================================================================
//================================================================================================================================
//================================================================================================================================

public class DuringEventLogic
{
	/// <summary>
	/// Member order matters because the scan page's Revoir button steps back with GetState()-1, so
	/// ScanAffiche1 goes back to VideoPresentationElise and ScanAfficheMaturite goes back to
	/// BravoScanPerf. Member names are also saved as strings and read back with Enum.Parse.
	/// Renaming a member makes old saved progress fail to parse.
	/// </summary>
	public enum eState
	{
		/// <summary>
		/// Starting value. Process does nothing until SetState moves the machine on.
		/// </summary>
		Nothing,
		
		/// <summary>
		/// Resolved on the next Process tick, which reads the saved progression and picks the real
		/// starting state.
		/// </summary>
		Init, 
		VideoIntroParcours,
		Game,
		VideoApresJeu,
		Resultats,
		VideoRechercheElise,
		ScanAffichePerf,
		BravoScanPerf,
		ScanAfficheMaturite,
		VideoPresentationElise,
		ScanAffiche1,
		ScanAffiche1_Bravo,
		ScanAffiche2,
		ScanAffiche2_Bravo,
		ScanAffiche3,
		VideoBravo,
		VideoPresentationEtude,
		Quiz1,
		VideoFelicitationsQuizz1,
		Quiz2,
		VideoFelicitationsQuizz2,
		Quiz3,
		VideoFelicitationsQuizz3,
		Quiz4,
		VideoFelicitationsQuizz4,
		VideoMerciDAvoirParticipe,
		Fin
	}

	/// <summary>
	/// Keys into mPages. Init registers one scene object per member, and OpenPage, ClosePage and
	/// PageIsOpen all look pages up here.
	/// </summary>
	public enum ePage
	{
		Topbar,
		Param,
		Fin,
		Resultats,
		Quizz,
		Popup,
		Video,
		Scan,
		Background
	}

	/// <summary>
	/// Poster tags a scan can ask for. The debug ButtonDetectBad reports NotDefined to simulate a
	/// wrong poster.
	/// </summary>
	public enum eTagAffiche
	{ 
		IntroElise_maturite,
		IntroElise_performance,
		Definition1,
		Definition2,
		Definition3,
		NotDefined
	}


	static GameObject mCanvas;
	public static GameObject mTopbar, mParameters;
	/// <summary>
	/// Filled by Init with Add. Before Init, any page lookup throws KeyNotFoundException.
	/// </summary>
	static Dictionary<ePage, GameObject> mPages = new Dictionary<ePage, GameObject>();
	public static GameObject mPageVideo, mPageVideoUI, mPageVideoUIPause;
	public static GameObject mQuizz;
	public static GameObject mPageScan;
	public static GameObject mPageResultats;
	public static GameObject mPageScanPictoOk, mPageScanPictoBad;
	public static GameObject mPageFin;
	public static GameObject mDebugState;
	public static GameObject mPopup;
	public static GameObject mGame;
	public static GameObject mBackground;
	public static GameObject mQuizzPictoOk, mQuizzPictoBad;

	static GameObject mARCam;

	public static MediaPlayer mMediaPlayer;
	public static Text mPageBeforeEvent_RemainingTime;
	public static Text mDebugText;
	public static Text mDebugText2;

	/// <summary>
	/// Set by StartVideo and run by OnMediaPlayerEvent when the media player reports
	/// FinishedPlaying.
	/// </summary>
	static Action mVideoEndCallback;
	/// <summary>
	/// Set by OpenPageVideo. It runs from the Continuer button, the Skip button, or straight away
	/// at video end when autoNext is true.
	/// </summary>
	static Action mVideoContinuerCallback;
	/// <summary>
	/// Set by OpenPageVideo. It is run by the Precedent button, which is only shown when this
	/// callback is non-null.
	/// </summary>
	static Action mVideoPrecedentCallback;

	/// <summary>
	/// Stored by StartScan for the detection handling that reads these public members.
	/// </summary>
	public static Action mScanGoodDetectionCallback;
	public static Action mScanBadDetectionCallback;
	/// <summary>
	/// StartScan resets this to false, so each new scan starts with no detection recorded.
	/// </summary>
	public static bool mScanTagAlreadyDetected;
	public static bool mScanTagBadIconDisplaying;
	/// <summary>
	/// Set to true by StartVideo and ReStartVideo, and to false by Init and FinishedPlaying. It
	/// gates PlayPauseVideo, PauseVideo and the subtitle refresh on a language change.
	/// </summary>
	public static bool mVideoIsPlaying;
	public static eTagAffiche mScanDesiredTag;


	static eState mState = eState.Nothing;
	/// <summary>
	/// Reset to zero by every SetState.
	/// </summary>
	static float mElapsedTime = 0;


	/// <summary>
	/// Case-study index, 0 to 3. It chooses the elise3 video variant and the quiz content. It is
	/// set from the game result or the results-page buttons and saved in PlayerPrefs.
	/// </summary>
	public static int mIndexEtudeDeCas = 0;

	/// <summary>
	/// Quiz index and case study of the open quiz. They are kept so a language change can reload
	/// the same quiz, and a wrong answer can restart it.
	/// </summary>
	static int mCurrentQuizzIndex;
	static int mCurrentQuizzEtudeDeCas;
	static Action mEndQuizzCallback;
	/// <summary>
	/// Subtitle path template that still holds the LANG placeholder, so the subtitles can be
	/// rebuilt for another language.
	/// </summary>
	static string mCurrentVideoSubtitleFile;


	//================================================================================================================================
	//================================================================================================================================
	//================================================================================================================================
	
	public static void Init()
	{
		mVideoIsPlaying = false;
		
		// GameObject.Find returns null when a name is missing, so each lookup below throws if the
		// scene lacks the expected hierarchy.
		mGame = GameObject.Find("GAME");
		mCanvas = GameObject.Find ("Canvas");
		mTopbar = mCanvas.transform.FindChild ("DuringEvent/Topbar").gameObject;
		mParameters = mCanvas.transform.FindChild ("DuringEvent/Parameters").gameObject;
		mPageResultats = mCanvas.transform.FindChild ("DuringEvent/Resultats").gameObject;
		mQuizz = mCanvas.transform.FindChild ("DuringEvent/Quizz").gameObject;
		mPopup = mCanvas.transform.FindChild ("DuringEvent/Popup").gameObject;
		mDebugText = mCanvas.transform.FindChild ("DebugText").GetComponent<Text>();
		mDebugText2 = mCanvas.transform.FindChild ("Scan/DebugText2").GetComponent<Text>();
		mPageVideo = mCanvas.transform.FindChild ("DuringEvent/Video").gameObject;
		mPageFin = mCanvas.transform.FindChild ("DuringEvent/Fin").gameObject;
		mBackground = mCanvas.transform.FindChild ("DuringEvent/Background").gameObject;
		mPageVideoUI = mPageVideo.transform.FindChild("VideoContent/UI").gameObject;
		mPageVideoUIPause = mPageVideo.transform.FindChild("VideoContent/UI_Play").gameObject;

		// The game root and every DuringEvent page start hidden. States open them as needed.
		mGame.transform.FindChild("Root").gameObject.SetActive(false);
		mTopbar.SetActive(false);
		mParameters.SetActive(false);
		mPageVideo.SetActive(false);
		mPageVideoUI.SetActive(false);
		mPageVideoUIPause.SetActive(false);
		mQuizz.SetActive(false);
		mPageResultats.SetActive(false);
		mPageFin.SetActive(false);;
		mPopup.SetActive(false);
		
		// The AR camera stays off until StartScan turns it on.
		mARCam = GameObject.Find ("AR").transform.FindChild("ARCamera").gameObject;
		mARCam.SetActive(false); 
		
		mPageScan = mCanvas.transform.FindChild ("Scan").gameObject;
		mPageScanPictoOk = mPageScan.transform.FindChild("Ok").gameObject;
		mPageScanPictoBad = mPageScan.transform.FindChild("Bad").gameObject;
		mPageScanPictoOk.SetActive(false);
		mPageScanPictoBad.SetActive(false);
		
		mMediaPlayer = GameObject.Find("MediaPlayer").GetComponent<MediaPlayer>();
		// Registering this listener is what lets a finished video run mVideoEndCallback.
		mMediaPlayer.Events.AddListener(OnMediaPlayerEvent);

		mQuizzPictoOk = mQuizz.transform.FindChild("Ok").gameObject;
		mQuizzPictoBad = mQuizz.transform.FindChild("Bad").gameObject;
		mQuizzPictoOk.SetActive(false);
		mQuizzPictoBad.SetActive(false);


		mDebugState = mCanvas.transform.FindChild ("DebugState").gameObject;
		mDebugState.SetActive(false);

		// DestroyImmediate removes each child at once, so childCount drops on each pass. A
		// deferred Destroy would never empty the loop.
		while(mDebugState.transform.childCount>0)
			GameObject.DestroyImmediate(mDebugState.transform.GetChild(0).gameObject);

		// Builds one debug button per state. A click jumps to that state with a from-scratch reset
		// and hides the list.
		foreach(eState st in Enum.GetValues(typeof(eState)))
		{
			GameObject go = MonoBehaviour.Instantiate(Resources.Load<GameObject>("Prefabs/DebugStateItem")) as GameObject;
			go.transform.SetParent(mDebugState.transform);
			go.ResetScale();
			go.transform.FindChild("Text").GetComponent<Text>().text = "" + st;
			go.transform.GetComponent<Button>().onClick.AddListener(delegate { SetState(st,true); mDebugState.SetActive(false); });
		}



		// Refreshes the visible content after a language change, and only while the main logic is
		// in its DuringEvent state. Quiz texts are reloaded, the game gets the new language, and a
		// playing video swaps its subtitles.
		Localisation.onApplyLocalisation += delegate(object sender, EventArgs args) 
		{
			if(MainLogic.GetState() == MainLogic.eState.DuringEvent)
			{
				if(GetState() == eState.Quiz1 || GetState() == eState.Quiz2 || GetState() == eState.Quiz3 || GetState() == eState.Quiz4)
					UpdateQuizzIfLanguageChange();

				if(GetState() == eState.Game)
					PaperLaunch.UpdateGameIfLanguageChange(Localisation.GetLangue());

				if(mVideoIsPlaying)
					UpdateVideoIfLanguageChange();
			}
		};







		// Dictionary.Add throws on a duplicate key, so a second Init call fails here.
		mPages.Add(ePage.Topbar,mTopbar);
		mPages.Add(ePage.Param,mParameters);
		mPages.Add(ePage.Fin,mPageFin);
		mPages.Add(ePage.Resultats,mPageResultats);
		mPages.Add(ePage.Quizz,mQuizz);
		mPages.Add(ePage.Popup,mPopup);
		mPages.Add(ePage.Video,mPageVideo);
		mPages.Add(ePage.Scan,mPageScan);
		mPages.Add(ePage.Background,mBackground);


		mTopbar.transform.FindChild("ButtonParam").GetComponent<Button>().onClick.AddListener(()=>
		{
			EventsManager.OnClicParameters();
		});

		mPopup.transform.FindChild("Background/ButtonSortir").GetComponent<Button>().onClick.AddListener(()=>
		{
			ClosePage(ePage.Popup);
		});

		// Shows the summary text of the quiz data JsonManager last loaded.
		mQuizz.transform.FindChild("Background/ButtonResume").GetComponent<Button>().onClick.AddListener(()=>
		{
			StartPopup(JsonManager.mData.quizz.resume);
		});

		// Replays the current video in place. The page stays open and the callbacks are kept.
		mPageVideo.transform.FindChild("VideoContent/UI/ButtonRevoir").GetComponent<Button>().onClick.AddListener(()=>
		{
			ReStartVideo();
		});

		mPageVideo.transform.FindChild("VideoContent/UI/ButtonContinuer").GetComponent<Button>().onClick.AddListener(()=>
		{
			if(mVideoContinuerCallback != null)
				mVideoContinuerCallback();
		});

		mPageVideo.transform.FindChild("VideoContent/UI/ButtonPrecedent").GetComponent<Button>().onClick.AddListener(()=>
		{
			if(mVideoPrecedentCallback != null)
				mVideoPrecedentCallback();
		});


		mPageVideo.transform.FindChild("VideoContent/BigButton").GetComponent<Button>().onClick.AddListener(()=>
		{
			Debug.Log("BigButton / PlayPause");
			PlayPauseVideo();
		});

		// Stops playback and moves straight to the continue callback. The end callback is not run
		// here, so the end-of-video buttons do not appear.
		mPageVideo.transform.FindChild("VideoContent/ButtonSkip").GetComponent<Button>().onClick.AddListener(()=>
		{
			mMediaPlayer.Control.Stop();
			if(mVideoContinuerCallback != null)
				mVideoContinuerCallback();
		});

		mPageResultats.transform.FindChild("ButtonContinuer").GetComponent<Button>().onClick.AddListener(()=>
		{
			EventsManager.OnResultatsContinuer();
		});

		// The four case-study buttons only overwrite and save mIndexEtudeDeCas, replacing the
		// value the game computed. The state does not change until Continuer is pressed.
		mPageResultats.transform.FindChild("ButtonEtude1").GetComponent<Button>().onClick.AddListener(()=>
		{
			mIndexEtudeDeCas = 0;
			PlayerPrefs.SetInt(Settings.KeyUserEtudeDeCas,mIndexEtudeDeCas);
		});

		mPageResultats.transform.FindChild("ButtonEtude2").GetComponent<Button>().onClick.AddListener(()=>
		{
			mIndexEtudeDeCas = 1;
			PlayerPrefs.SetInt(Settings.KeyUserEtudeDeCas,mIndexEtudeDeCas);
		});

		mPageResultats.transform.FindChild("ButtonEtude3").GetComponent<Button>().onClick.AddListener(()=>
		{
			mIndexEtudeDeCas = 2;
			PlayerPrefs.SetInt(Settings.KeyUserEtudeDeCas,mIndexEtudeDeCas);
		});

		mPageResultats.transform.FindChild("ButtonEtude4").GetComponent<Button>().onClick.AddListener(()=>
		{
			mIndexEtudeDeCas = 3;
			PlayerPrefs.SetInt(Settings.KeyUserEtudeDeCas,mIndexEtudeDeCas);
		});

		mParameters.transform.FindChild ("Layout/ButtonSortir").GetComponent<Button>().onClick.AddListener(()=>
		{
			ClosePage(ePage.Param);
		});

		// Saves Init as the progression and restarts from scratch. On the next Process tick the
		// saved name equals mState, so the flow goes to VideoIntroParcours.
		mParameters.transform.FindChild ("Layout/ButtonReinit").GetComponent<Button>().onClick.AddListener(()=>
		{
			Debug.Log("REINIT");
			if(MainLogic.GetState() == MainLogic.eState.DuringEvent)
			{
				SaveState(eState.Init);
				SetState(eState.Init,true);
			}
		});

		// Steps back one enum member, which depends on the declared order of eState. For example,
		// ScanAffiche2 goes back to ScanAffiche1_Bravo.
		mPageScan.transform.FindChild ("ButtonRevoir").GetComponent<Button>().onClick.AddListener(()=>
		{
			SetState(GetState()-1,true);
		});
		
		// Debug shortcut: reports the desired poster as found without using the camera.
		mPageScan.transform.FindChild ("ButtonDetectOk").GetComponent<Button>().onClick.AddListener(()=>
		{
			// ForceTrackingFound
			EventsManager.OnTrackingFound(mScanDesiredTag);
		});
		
		mPageScan.transform.FindChild ("ButtonDetectBad").GetComponent<Button>().onClick.AddListener(()=>
		{
			// ForceTrackingFound
			EventsManager.OnTrackingFound(eTagAffiche.NotDefined);
		});



	}
	
	//================================================================================================================================
	//================================================================================================================================
	//================================================================================================================================
	
	public static void Process()
	{
		// Space toggles the debug state list. Showing the list also pauses any playing video.
		if (Input.GetKeyDown (KeyCode.Space))
		{
			mDebugState.SetActive(!mDebugState.activeSelf);
			if(mDebugState.activeSelf)
			{
				PauseVideo();
			}
		}





		switch(mState)
		{
		case eState.Nothing:
			break;


		case eState.Init:

			// Reads the saved progression and last scores, with defaults of an empty string, 0 and
			// 0 when nothing is stored.
			string progression = PlayerPrefs.GetString(Settings.KeyUserProgression,string.Empty);
			float lastMaturite = PlayerPrefs.GetFloat(Settings.KeyUserMaturite,0);
			float lastPerformance = PlayerPrefs.GetFloat(Settings.KeyUserPerformance,0);
			mIndexEtudeDeCas = PlayerPrefs.GetInt(Settings.KeyUserEtudeDeCas,0);
			// Scores are fractions shown as rounded percentages, so 0.756 becomes 76%.
			mPageResultats.transform.FindChild("Cadres/TextPerformanceValue").GetComponent<Text>().text = Mathf.RoundToInt(lastPerformance*100)+"%";
			mPageResultats.transform.FindChild("Cadres/TextMaturiteValue").GetComponent<Text>().text = Mathf.RoundToInt(lastMaturite*100)+"%";

			// Enum.Parse throws on a name that no longer exists in eState. A saved "Init" equals
			// the current state, so it falls back to the intro video without a reset. Any other
			// saved name is entered with a full reset.
			if(!string.IsNullOrEmpty(progression))
			{
				eState lastState = (eState)Enum.Parse(typeof(eState),progression);
				if(lastState == mState)
					SetState(eState.VideoIntroParcours);
				else
				    SetState(lastState,true);
			}
			else
			{
				SetState(eState.VideoIntroParcours);
			}
			
			break;
			
			
		case eState.VideoIntroParcours:
			
			break;
			
			
		case eState.Game:
			
			// While in the game state, each frame is handed to PaperLaunch.
			PaperLaunch.Process();
			
			break;
		}



	}
	
	//================================================================================================================================
	//================================================================================================================================
	//================================================================================================================================
	
	public static void OpenPage(ePage p, bool immediatly=false)
	{
		Debug.Log ("OPEN PAGE : " + p);
		
		// With immediatly set, the page is toggled at once. Otherwise it fades over
		// Settings.PageFadeDuration.
		if(immediatly)
			mPages[p].SetActive(true);
		else
			mPages[p].ShowFadingAnimated(true,Settings.PageFadeDuration);
	}

	//================================================================================================================================
	
	public static void ClosePage(ePage p, bool immediatly=false)
	{
		Debug.Log ("CLOSE PAGE : " + p);
		
		if(immediatly)
			mPages[p].SetActive(false);
		else
			mPages[p].ShowFadingAnimated(false,Settings.PageFadeDuration);
	}
	
	//================================================================================================================================

	public static bool PageIsOpen(ePage p)
	{
		// Reports only the page object's activeSelf, so the result while a fade is running depends
		// on when ShowFadingAnimated changes it.
		return mPages[p].activeSelf;
	}

	//================================================================================================================================
	//================================================================================================================================
	//================================================================================================================================
	//================================================================================================================================
	//================================================================================================================================

	public static void OpenPageVideo(string video, string subtitle, Action onContinuer, Action onPrecedent, bool autoNext = false)
	{
		// The callbacks are stored before the video starts so the buttons wired in Init find them.
		mVideoContinuerCallback = onContinuer;
		mVideoPrecedentCallback = onPrecedent;

		// Hides the end-of-video buttons while the video plays. The Precedent button is shown only
		// when there is somewhere to go back to.
		mPageVideoUI.SetActive(false);
		mPageVideoUI.transform.FindChild("ButtonPrecedent").gameObject.SetActive(onPrecedent != null);

		OpenPage(ePage.Video);

		// At video end, autoNext runs the continue callback at once, without a null check, so
		// callers must pass one. Without autoNext, the Revoir, Continuer and Precedent buttons
		// fade in.
		StartVideo(video, subtitle, delegate { 

			if(autoNext)
			{
				mVideoContinuerCallback();
			}
			else
			{
				mPageVideoUI.ShowFadingAnimated(true,Settings.PageFadeDuration);
			}

		});
	}

	//================================================================================================================================
	
	public static void ClosePageVideo()
	{
		ClosePage(ePage.Video);
	}


	//================================================================================================================================
	
	public static void ShowScanGoodPicto(Action cbEnd)
	{
		// Shows the scan picto for Settings.PictoDuration and then runs cbEnd.
		mPageScanPictoOk.ShowObjectTemporairement(Settings.PictoDuration,0.2f,cbEnd);
	}
	
	//================================================================================================================================
	
	public static void ShowScanBadPicto(Action cbEnd)
	{
		mPageScanPictoBad.ShowObjectTemporairement(Settings.PictoDuration,0.2f,cbEnd);
	}
	
	//================================================================================================================================
	
	public static void StartPopup(string text)
	{
		// The popup has a single text field, so each call replaces the previous message.
		mPages[ePage.Popup].transform.FindChild("Texte").GetComponent<Text>().text = text;

		OpenPage(ePage.Popup);
	}
	
	//================================================================================================================================
	
	public static void StartQuizz(int quizzIndex, int etudeDeCasIndex, Action cbEnd)
	{
		Debug.Log ("StartQuizz idx="+quizzIndex + "  etude=" +etudeDeCasIndex);
		// These values are kept for UpdateQuizzIfLanguageChange, for the wrong-answer restart, and
		// for the quiz-completed callback.
		mCurrentQuizzIndex = quizzIndex;
		mCurrentQuizzEtudeDeCas = etudeDeCasIndex;
		mEndQuizzCallback = cbEnd;

		// Loads the quiz into JsonManager.mData. Everything below reads the question and answers
		// from there.
		JsonManager.ReadJSonQuizz(quizzIndex,etudeDeCasIndex,Localisation.GetLangue());
		
		GameObject layout = mQuizz.transform.FindChild("Background/Scroll View/Viewport/Content/Layout").gameObject;
		// Removes the answer items of any earlier quiz. DestroyImmediate is needed so childCount
		// falls on each pass.
		while(layout.transform.childCount>0)
			GameObject.DestroyImmediate(layout.transform.GetChild(0).gameObject);

		mQuizz.transform.FindChild("Background/Text").GetComponent<Text>().text = JsonManager.mData.quizz.question;

		List<Reponse> listRep = JsonManager.mData.GetReponsesList();
		foreach(Reponse r in listRep)
		{
			// Clears the selection flag so an earlier attempt does not count toward completion.
			r.habeBeenSelectedByUser = false;
			GameObject go = MonoBehaviour.Instantiate(Resources.Load<GameObject>("Prefabs/QuizzItem")) as GameObject;
			go.transform.SetParent(layout.transform);
			go.ResetScale();

			UpdateQuizzItem(go,r,listRep);
		}

		// A vertical normalized position of 1 scrolls the answer list back to the top.
		mQuizz.transform.FindChild("Background/Scroll View").GetComponent<ScrollRect>().verticalNormalizedPosition = 1;

		OpenPage(ePage.Quizz);
	}

	//================================================================================================================================
	
	public static void ShowQuizzGoodPicto(Action cbEnd)
	{
		// Quiz pictos use a fixed 0.5 duration, unlike the scan pictos, which use
		// Settings.PictoDuration.
		mQuizzPictoOk.ShowObjectTemporairement(0.5f,0.2f,cbEnd);
	}
	
	//================================================================================================================================
	
	public static void ShowQuizzBadPicto(Action cbEnd)
	{
		mQuizzPictoBad.ShowObjectTemporairement(0.5f,0.2f,cbEnd);
	}

	//================================================================================================================================
	
	public static void UpdateQuizzItem(GameObject item, Reponse r, List<Reponse> repList)
	{
		// The info button is drawn at 0.2 alpha and its button disabled when the answer has no
		// info text.
		item.transform.FindChild("Value/Text").GetComponent<Text>().text = r.text;
		item.transform.FindChild("ButtonInfos").GetComponent<UnityEngine.UI.Image>().color = new Color(1,1,1,string.IsNullOrEmpty(r.infos) ? 0.2f : 1);
		
		if(string.IsNullOrEmpty(r.infos))
			item.transform.FindChild("ButtonInfos/Button").GetComponent<Button>().enabled = false;
		
		// Listeners are cleared first because this method also rebinds existing items after a
		// language change. Without that, clicks would stack handlers.
		item.transform.FindChild("Value/Button").GetComponent<Button>().onClick.RemoveAllListeners();
		item.transform.FindChild("Value/Button").GetComponent<Button>().onClick.AddListener
		(
			delegate 
			{ 
				r.habeBeenSelectedByUser = true;
				// Loads Textures/quizz_reponse_vert for a correct answer and
				// Textures/quizz_reponse_rouge for a wrong one.
				item.transform.FindChild("Value").GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>("Textures/quizz_reponse_"+ (r.isAGoodResponse?"vert":"rouge"));
				
				if(r.isAGoodResponse)
				{
					// After the picto, the quiz ends only once every correct answer has been
					// selected. A quiz with three correct answers needs three correct clicks.
					ShowQuizzGoodPicto(delegate
					{
						// On verifie si toutes les bonnes reps ont ete selectionnees
						
						if(CheckIfAllGoodResponseHaveBeenSelected(repList))
						{
							mEndQuizzCallback();
						}
					});
				}
				else
				{
					ShowQuizzBadPicto(delegate
					{
						// A wrong answer restarts the same quiz from scratch. stopIfSameState is
						// false because mState already equals that quiz, so this rebuilds the
						// items and clears every selection. For example, index 2 re-enters Quiz3.
						switch(mCurrentQuizzIndex)
						{
						case 0: SetState(eState.Quiz1,true,false);break;
						case 1: SetState(eState.Quiz2,true,false);break;
						case 2: SetState(eState.Quiz3,true,false);break;
						case 3: SetState(eState.Quiz4,true,false);break;
						}

					});
				}

			} 
		);

		item.transform.FindChild("ButtonInfos/Button").GetComponent<Button>().onClick.RemoveAllListeners();
		item.transform.FindChild("ButtonInfos/Button").GetComponent<Button>().onClick.AddListener
		(
			delegate 
			{ 
				if(!string.IsNullOrEmpty(r.infos))
					StartPopup(r.infos);
			} 
		);
	}

	//================================================================================================================================
	
	public static void UpdateQuizzIfLanguageChange()
	{
		// Saves the selection flags by position, reloads the quiz in the new language, and copies
		// the flags back by index. This assumes both languages list the same number of answers in
		// the same order.
		List<bool> repSavedList = new List<bool>();
		foreach(Reponse r in JsonManager.mData.GetReponsesList())
		{
			repSavedList.Add(r.habeBeenSelectedByUser);
		}

		JsonManager.ReadJSonQuizz(mCurrentQuizzIndex,mCurrentQuizzEtudeDeCas,Localisation.GetLangue());

		List<Reponse> listRep = JsonManager.mData.GetReponsesList();
		for(int i=0;i<listRep.Count;i++)
			listRep[i].habeBeenSelectedByUser = repSavedList[i];

		mQuizz.transform.FindChild("Background/Text").GetComponent<Text>().text = JsonManager.mData.quizz.question;
		
		GameObject layout = mQuizz.transform.FindChild("Background/Scroll View/Viewport/Content/Layout").gameObject;
			// Reuses the existing item objects by child index instead of recreating them, so the
			// selection sprites stay. listRep must have at least as many entries as there are
			// children.
			for(int i=0;i<layout.transform.childCount;i++)
		{
			Reponse r = listRep[i];
			GameObject item = layout.transform.GetChild(i).gameObject;
			UpdateQuizzItem(item,r,listRep);
		}
	}

	//================================================================================================================================
	
	public static bool CheckIfAllGoodResponseHaveBeenSelected(List<Reponse> repList)
	{
		// Returns true when no correct answer is left unselected. This includes an empty list and
		// a list with no correct answers.
		foreach(Reponse r in repList)
		{
			if(r.isAGoodResponse && !r.habeBeenSelectedByUser)
				return false;
		}
		return true;
	}

	//================================================================================================================================
	//================================================================================================================================
	//================================================================================================================================
	//================================================================================================================================
	//================================================================================================================================

	public static void StartVideo(string video, string subtitle, Action cbEnd)
	{
		// Clears any leftover subtitle line before the new video starts.
		mVideoIsPlaying = true;
		mPageVideoUIPause.SetActive(false);

		mPages[ePage.Video].transform.FindChild("VideoContent/SubtitlesText").GetComponent<Text>().text = string.Empty;

		// The template is kept with LANG in it. The copy used now gets the current language, so
		// "SRT/pablo1/pablo1_LANG.srt" with language "en" becomes "SRT/pablo1/pablo1_en.srt".
		mCurrentVideoSubtitleFile = subtitle;
		subtitle = subtitle.Replace("LANG",Localisation.GetLangue());

		// Paths are relative to StreamingAssets. The final true asks the player to start playback
		// once the file opens.
		mMediaPlayer.OpenVideoFromFile(MediaPlayer.FileLocation.RelativeToStreamingAssetsFolder, video, true);

		// An empty subtitle path (surprise.mp4 passes string.Empty) turns subtitles off.
		if(string.IsNullOrEmpty(subtitle))
		{
			mMediaPlayer.DisableSubtitles();
		}
		else
		{
			// NOTE : USED PACKAGE AVProVideo AddOn + DLL DirectShow + Patch addon Subtitle for unity 5+ multi platform
			mMediaPlayer.EnableSubtitles(MediaPlayer.FileLocation.RelativeToStreamingAssetsFolder, subtitle);
		}

		// Replaces any earlier end callback, so only the newest video's callback runs on
		// FinishedPlaying.
		mVideoEndCallback = cbEnd;
	}
	
	//================================================================================================================================
	
	public static void PlayPauseVideo()
	{
		// Ignored once the video has finished. Otherwise it toggles between paused, with the pause
		// overlay shown, and playing.
		if(!mVideoIsPlaying)
			return;

		if(mMediaPlayer.Control.IsPaused())
		{
			mPageVideoUIPause.SetActive(false);
			mMediaPlayer.Control.Play();
		}
		else
		{
			mMediaPlayer.Control.Pause();
			mPageVideoUIPause.SetActive(true);
		}
	}

	//================================================================================================================================
	
	public static void PauseVideo()
	{
		if(!mVideoIsPlaying)
			return;

		// Unlike PlayPauseVideo, this only pauses and never resumes.
		if(!mMediaPlayer.Control.IsPaused())
		{
			mMediaPlayer.Control.Pause();
			mPageVideoUIPause.SetActive(true);
		}
	}

	//================================================================================================================================
	
	public static void UpdateVideoIfLanguageChange()
	{
		// Only the subtitle file follows the language. The video file itself is not reopened.
		string subFile = mCurrentVideoSubtitleFile.Replace("LANG",Localisation.GetLangue());
		
		if(string.IsNullOrEmpty(subFile))
		{
			mMediaPlayer.DisableSubtitles();
		}
		else
		{
			// NOTE : USED PACKAGE AVProVideo AddOn + DLL DirectShow + Patch addon Subtitle for unity 5+ multi platform
			mMediaPlayer.EnableSubtitles(MediaPlayer.FileLocation.RelativeToStreamingAssetsFolder, subFile);
		}
	}

	//================================================================================================================================
	
	public static void ReStartVideo()
	{
		// Hides the pause overlay and the end buttons, then reapplies subtitles in the current
		// language before rewinding.
		mPageVideoUIPause.SetActive(false);
		mPageVideoUI.SetActive(false);
		
		string subFile = mCurrentVideoSubtitleFile.Replace("LANG",Localisation.GetLangue());
		
		if(string.IsNullOrEmpty(subFile))
		{
			mMediaPlayer.DisableSubtitles();
		}
		else
		{
			// NOTE : USED PACKAGE AVProVideo AddOn + DLL DirectShow + Patch addon Subtitle for unity 5+ multi platform
			mMediaPlayer.EnableSubtitles(MediaPlayer.FileLocation.RelativeToStreamingAssetsFolder, subFile);
		}

		mMediaPlayer.Control.Rewind();
		mMediaPlayer.Control.Play();
		// FinishedPlaying cleared this flag, so it is set again. mVideoEndCallback is kept, so the
		// end buttons return when the replay ends.
		mVideoIsPlaying = true;
	}
	
	//================================================================================================================================
	
	public static void OnMediaPlayerEvent(MediaPlayer mp, MediaPlayerEvent.EventType et, RenderHeads.Media.AVProVideo.ErrorCode errorCode)   
	{
		// Only FinishedPlaying acts. It clears the playing flag before the end callback runs, so a
		// callback that starts another video leaves the flag set to true.
		switch(et)
		{
		case MediaPlayerEvent.EventType.MetaDataReady:
			break; 
		case MediaPlayerEvent.EventType.FirstFrameReady:
			break;
		case MediaPlayerEvent.EventType.FinishedPlaying:
			mVideoIsPlaying = false;
			if(mVideoEndCallback != null)
				mVideoEndCallback();
			break;
		}
	}


	//================================================================================================================================
	//================================================================================================================================
	//================================================================================================================================
	//================================================================================================================================
	//================================================================================================================================

	public static void StartGame(Action<float, int,float> cbEnd)
	{
		// PaperLaunch reports performance, successful launch count and maturity through cbEnd. The
		// black and background pages are closed so the game is visible.
		mGame.transform.FindChild("Root").gameObject.SetActive(true);
		PaperLaunch.ReStart(Localisation.GetLangue(),cbEnd);
		MainLogic.ClosePage(MainLogic.ePage.Black);
		ClosePage(ePage.Background);
	}

	//================================================================================================================================
	
	public static void StopGame()
	{
		// Reverses StartGame: hides the game root and covers the screen with the black and
		// background pages.
		mGame.transform.FindChild("Root").gameObject.SetActive(false);
		MainLogic.OpenPage(MainLogic.ePage.Black);
		OpenPage(ePage.Background);
	}

	//================================================================================================================================
	//================================================================================================================================
	//================================================================================================================================
	//================================================================================================================================
	//================================================================================================================================

	public static void StartScan(eTagAffiche desiredtag, string idDesc, Action cbOnGoodDetect, Action cbOnBadDetect)
	{
		// Stores what counts as a good detection and what to run for good or bad detection.
		mScanDesiredTag = desiredtag;
		mScanGoodDetectionCallback = cbOnGoodDetect;
		mScanBadDetectionCallback = cbOnBadDetect;

		mScanTagAlreadyDetected = false;

		// Activation cam
		mARCam.SetActive(true);

		// Focus
		Vuforia.CameraDevice.Instance.SetFocusMode (Vuforia.CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);

		//..................................

		mPageScan.transform.FindChild("ZoneTexte/Text").GetComponent<Text>().text = Localisation.GetString(idDesc,false);

		//..................................
		
		mARCam.transform.FindChild("Camera/BackgroundPlane").gameObject.SetActive(true);
		// The scan page opens and the black cover closes, so the camera feed is visible.
		OpenPage(ePage.Scan);
		MainLogic.ClosePage(MainLogic.ePage.Black);
	}

	//================================================================================================================================
	
	public static void StopScan()
	{
		// Turns the camera and its background plane off and puts the black page back over the
		// screen.
		mARCam.SetActive(false);
		mARCam.transform.FindChild("Camera/BackgroundPlane").gameObject.SetActive(false);
		MainLogic.OpenPage(MainLogic.ePage.Black);
	}

	//================================================================================================================================
	//================================================================================================================================
	//================================================================================================================================

	public static void SetState(eState st, bool isASetStateFromScratch = false, bool stopIfSameState = true)
	{
		// Re-entering the current state is refused unless stopIfSameState is false, which is how
		// the wrong-answer quiz restart gets through.
		if(mState == st)
		{
			Debug.LogWarning("DuringEventLogic SetState avec meme state: "+st);
			if(stopIfSameState)
				return;
		}
		else
		{
			Debug.Log ("DuringEventLogic SetState : " + st);
		}

		// A from-scratch entry first stops the video and force-closes pages. This is used when
		// jumping backward or out of order.
		if(isASetStateFromScratch)
		{
			ResetBeforeSetStateFromScratch();
		}

		OnExitState(mState);
		// mState is updated before OnEnterState, so a SaveState call inside the entry code saves
		// the new state.
		mState = st;
		OnEnterState(st);
		mElapsedTime = 0;

		// Sends the state name as an analytics event on every transition.
		GA.OnEvent("" + st);
	}




	/// <summary>
	/// Stops the video and closes most pages immediately. Topbar and Background are not closed
	/// here, and StopScan and StopGame then reopen the black page and the background.
	/// </summary>
	public static void ResetBeforeSetStateFromScratch()
	{
		mMediaPlayer.Control.Stop();

		ClosePage(ePage.Fin,true);
		ClosePage(ePage.Param,true);
		ClosePage(ePage.Popup,true);
		ClosePage(ePage.Quizz,true);
		ClosePage(ePage.Resultats,true);
		ClosePage(ePage.Video,true);
		ClosePage(ePage.Scan,true);
		StopScan();
		StopGame();
	}

	//================================================================================================================================
	//================================================================================================================================
	//================================================================================================================================



	public static void OnExitState(eState exitedState)
	{
		// Only Init has an exit case, and it does nothing.
		switch(exitedState)
		{
		case eState.Init:
			break;
		}

	}






	//================================================================================================================================
	//================================================================================================================================
	//================================================================================================================================




	public static void OnEnterState(eState enteredState)
	{

		switch(enteredState)
		{
		// Shows the top bar at once, then runs the normal open call on it.
		case eState.Init:
			mTopbar.SetActive(true);
			OpenPage(ePage.Topbar);
			break;

		case eState.VideoIntroParcours: 
			if(!PageIsOpen(ePage.Topbar))
				OpenPage(ePage.Topbar);
			// This state saves its name, but the Game state it leads to never saves. A session
			// quit during the game resumes at this intro video.
			SaveState();
			// The continue action enters Game from scratch. No Precedent button is passed and
			// autoNext is off, so the end buttons wait for the user.
			OpenPageVideo("pablo1.mp4","SRT/pablo1/pablo1_LANG.srt",
			              delegate
			              {
								ClosePageVideo();
								SetState(eState.Game,true);
			              },null
			              );
			break;
			
		case eState.Game:
			if(!PageIsOpen(ePage.Topbar))
				OpenPage(ePage.Topbar);
			StartGame(delegate (float performance, int nbLaunchOk, float maturite)
			          {
				// Scores are clamped to 0..1 before display and saving, so a raw 1.3 is shown as
				// 100%.
				performance = Mathf.Clamp01(performance);
				maturite = Mathf.Clamp01(maturite);

						StopGame();

						mPageResultats.transform.FindChild("Cadres/TextPerformanceValue").GetComponent<Text>().text = Mathf.RoundToInt(performance*100)+"%";
						mPageResultats.transform.FindChild("Cadres/TextMaturiteValue").GetComponent<Text>().text = Mathf.RoundToInt(maturite*100)+"%";

				// Maps successful launches to a case study: 0–1 gives 0, 2–3 gives 1, 4–5 gives 2,
				// and 6 or more gives 3. For example, 4 launches selects index 2, logged as
				// EtudeDeCas_3.
				if(nbLaunchOk<=1)
					mIndexEtudeDeCas = 0;
				else if(nbLaunchOk<=3)
					mIndexEtudeDeCas = 1;
				else if(nbLaunchOk<=5)
					mIndexEtudeDeCas = 2;
				else
					mIndexEtudeDeCas = 3;
						Debug.Log("----> EtudeDeCas_" + (mIndexEtudeDeCas+1));
						GA.OnEvent("EtudeDeCas_" + (mIndexEtudeDeCas+1));

						PlayerPrefs.SetFloat(Settings.KeyUserMaturite,maturite);
						PlayerPrefs.SetFloat(Settings.KeyUserPerformance,performance);
						PlayerPrefs.SetInt(Settings.KeyUserEtudeDeCas,mIndexEtudeDeCas);
						SetState(eState.VideoApresJeu);
			});
			break;
			
		// With autoNext on, the end of pablo2 goes straight to results. Precedent replays the game
		// from scratch.
		case eState.VideoApresJeu: 
			SaveState();
			if(!PageIsOpen(ePage.Topbar))
				OpenPage(ePage.Topbar);
			OpenPageVideo("pablo2.mp4","SRT/pablo2/pablo2_LANG.srt",
			              delegate
			              {
				ClosePageVideo();
				SetState(eState.Resultats);
			              },
			              delegate
			              {
				SetState(eState.Game,true);
			              },true);
			break;

		// Only opens the results page. Leaving it goes through EventsManager.OnResultatsContinuer.
		case eState.Resultats:
			SaveState();
			if(!PageIsOpen(ePage.Topbar))
				OpenPage(ePage.Topbar);
			OpenPage(ePage.Resultats);
			break;

		// The results page is closed here, since the state before this one left it open.
		case eState.VideoRechercheElise: 
			SaveState();
			if(!PageIsOpen(ePage.Topbar))
				OpenPage(ePage.Topbar);
			ClosePage(ePage.Resultats);
			OpenPageVideo("pablo3.mp4","SRT/pablo3/pablo3_LANG.srt",
			              delegate
			              {
					ClosePageVideo();
					SetState(eState.ScanAffichePerf);
			              },
			              delegate
			              {
				SetState(eState.Game,true);
			              },true);
			break;
			
		// The background and top bar are hidden so the camera feed fills the screen. Scan states
		// do not save, so a resumed session restarts at the preceding video. A bad detection does
		// nothing here.
		case eState.ScanAffichePerf:
			ClosePage(ePage.Background);
			ClosePage(ePage.Topbar);
			StartScan(DuringEventLogic.eTagAffiche.IntroElise_performance,"Scan_Desc_RechercheElise2",delegate
			          {

							// A good detection restores the background and top bar, closes the
							// scan page and stops the camera before moving on.
							OpenPage(ePage.Background);
							OpenPage(ePage.Topbar);
							ClosePage(ePage.Scan);
							StopScan();
							SetState(eState.BravoScanPerf);
			          },delegate
			          {
				// CB Tag found error
			          });
			
			break;
			
		case eState.BravoScanPerf: 
			SaveState();
			if(!PageIsOpen(ePage.Topbar))
				OpenPage(ePage.Topbar);
			OpenPageVideo("pablo4.mp4","SRT/pablo4/pablo4_LANG.srt",
			              delegate
			              {
								ClosePageVideo();
								SetState(eState.ScanAfficheMaturite);
			              },
			              delegate
			              {
								SetState(eState.ScanAffichePerf,true);
			              },true);
			break;
			
		case eState.ScanAfficheMaturite: 
			ClosePage(ePage.Background);
			ClosePage(ePage.Topbar);
			StartScan(DuringEventLogic.eTagAffiche.IntroElise_maturite,"Scan_Desc_RechercheElise1",delegate
			          {

							OpenPage(ePage.Background);
							OpenPage(ePage.Topbar);
							ClosePage(ePage.Scan);
							StopScan();
					SetState(eState.VideoPresentationElise);
			          },delegate
			          {
				// CB Tag found error
			          });
			
			break;
			
		// Without autoNext, the Continuer button goes to ScanAffiche1 without closing the video
		// page. ScanAffiche1 closes it after starting the scan.
		case eState.VideoPresentationElise: 
			SaveState();
			if(!PageIsOpen(ePage.Topbar))
				OpenPage(ePage.Topbar);
			OpenPageVideo("elise1.mp4","SRT/elise1/elise1_LANG.srt",
			              delegate
			              {
								SetState(eState.ScanAffiche1);
			              },
			              delegate
			              {
								SetState(eState.ScanAffichePerf,true);
			              },false);
			break;
			
			
		case eState.ScanAffiche1: 
			ClosePage(ePage.Background);
			ClosePage(ePage.Topbar);
			// A good detection here goes straight to the bravo video and leaves the camera
			// running. The camera keeps running through ScanAffiche2 and is stopped only when
			// ScanAffiche3 succeeds.
			StartScan(DuringEventLogic.eTagAffiche.Definition1,"Scan_Desc_Quizz1",delegate
			          {
				SetState(eState.ScanAffiche1_Bravo);
			          },
			          delegate
			          {
				// CB Tag found error
			          });
			ClosePageVideo();
			break;
			
			
		case eState.ScanAffiche1_Bravo:
			SaveState();
			if(!PageIsOpen(ePage.Topbar))
				OpenPage(ePage.Topbar);
			OpenPageVideo("elise_bravo.mp4","SRT/elise_bravo/elise_bravo_LANG.srt",
			              delegate
			              {
								ClosePageVideo();
								SetState(eState.ScanAffiche2);
			              },
			              delegate
			              {
								SetState(eState.ScanAffiche1,true);
			              },true);
			break;
			
		case eState.ScanAffiche2: 
			
			// The pages are checked first because the preceding bravo state may have reopened the
			// top bar and left the background open.
			if(PageIsOpen(ePage.Background))
				ClosePage(ePage.Background);
			if(PageIsOpen(ePage.Topbar))
				ClosePage(ePage.Topbar);
			
			StartScan(DuringEventLogic.eTagAffiche.Definition2,"Scan_Desc_Quizz2",delegate
			          {
				SetState(eState.ScanAffiche2_Bravo);
			          },
			          delegate
			          {
				// CB Tag found error
			          });
			break;
			
			
		case eState.ScanAffiche2_Bravo:
			SaveState();
			if(!PageIsOpen(ePage.Topbar))
				OpenPage(ePage.Topbar);
			OpenPageVideo("elise_bravo.mp4","SRT/elise_bravo/elise_bravo_LANG.srt",
			              delegate
			              {
								ClosePageVideo();
								SetState(eState.ScanAffiche3);
			              },
			              delegate
			              {
								// Precedent returns to ScanAffiche1, not ScanAffiche2.
								SetState(eState.ScanAffiche1,true);
			              },true);
			break;
			
		case eState.ScanAffiche3: 
			
			if(PageIsOpen(ePage.Background))
				ClosePage(ePage.Background);
			if(PageIsOpen(ePage.Topbar))
				ClosePage(ePage.Topbar);

			StartScan(DuringEventLogic.eTagAffiche.Definition3,"Scan_Desc_Quizz3",delegate
			          {
							
							OpenPage(ePage.Background);
							OpenPage(ePage.Topbar);
							ClosePage(ePage.Scan);
							StopScan();
				SetState(eState.VideoBravo);
			          },
			          delegate
			          {
				// CB Tag found error
			          });
			break;
			
		case eState.VideoBravo: 
			SaveState();
			if(!PageIsOpen(ePage.Topbar))
				OpenPage(ePage.Topbar);
			// The Continuer button enters the next video state without closing this page, so the
			// same video page carries on.
			OpenPageVideo("elise2.mp4","SRT/elise2/elise2_LANG.srt",
			              delegate
			              {
								SetState(eState.VideoPresentationEtude);
			              },
			              delegate
			              {
								SetState(eState.ScanAffiche1,true);
			              },false);
			break;
			
		case eState.VideoPresentationEtude: 
			SaveState();
			if(!PageIsOpen(ePage.Topbar))
				OpenPage(ePage.Topbar);
			// The video names depend on the case study. Index 2 plays "elise3_3.mp4" with
			// "SRT/elise3/elise3_3_LANG.srt".
			OpenPageVideo("elise3_"+(mIndexEtudeDeCas+1)+".mp4","SRT/elise3/elise3_"+(mIndexEtudeDeCas+1)+"_LANG.srt",
			              delegate
			              {
								ClosePageVideo();
								SetState(eState.Quiz1);
			              },
			              delegate
			              {
								SetState(eState.ScanAffiche1,true);
			              },false);
			break;

		// Quiz states do not save, so a session quit during a quiz resumes at the video before it.
		// Quiz n loads quiz index n-1 for the current case study.
		case eState.Quiz1:
			if(!PageIsOpen(ePage.Topbar))
				OpenPage(ePage.Topbar);
			StartQuizz(0,mIndexEtudeDeCas,delegate
			           {
					ClosePage(ePage.Quizz);
					SetState(eState.VideoFelicitationsQuizz1);
			           });
			break;
		case eState.VideoFelicitationsQuizz1:
			SaveState();
			if(!PageIsOpen(ePage.Topbar))
				OpenPage(ePage.Topbar);
			OpenPageVideo("elise4.mp4","SRT/elise4/elise4_LANG.srt",
			              delegate
			              {
								ClosePageVideo();
								SetState(eState.Quiz2);
			              },
			              delegate
			              {
								SetState(eState.Quiz1,true);
			              },false);
			break;

		case eState.Quiz2:
			if(!PageIsOpen(ePage.Topbar))
				OpenPage(ePage.Topbar);
			StartQuizz(1,mIndexEtudeDeCas,delegate
			           {
					ClosePage(ePage.Quizz);
					SetState(eState.VideoFelicitationsQuizz2);
			           });
			break;
		case eState.VideoFelicitationsQuizz2:
			SaveState();
			if(!PageIsOpen(ePage.Topbar))
				OpenPage(ePage.Topbar);
			OpenPageVideo("elise5_1.mp4","SRT/elise5_1/elise5_1_LANG.srt",
			              delegate
			              {
								ClosePageVideo();
								SetState(eState.Quiz3);
			              },
			              delegate
			              {
								// Every congratulation video after the first quiz sends Precedent
								// back to Quiz1.
								SetState(eState.Quiz1,true);
			              },false);
			break;

		case eState.Quiz3:
			if(!PageIsOpen(ePage.Topbar))
				OpenPage(ePage.Topbar);
			StartQuizz(2,mIndexEtudeDeCas,delegate
			           {
					ClosePage(ePage.Quizz);
					SetState(eState.VideoFelicitationsQuizz3);
			           });
			break;
		case eState.VideoFelicitationsQuizz3:
			SaveState();
			if(!PageIsOpen(ePage.Topbar))
				OpenPage(ePage.Topbar);
			OpenPageVideo("elise5_2.mp4","SRT/elise5_2/elise5_2_LANG.srt",
			              delegate
			              {
								ClosePageVideo();
								SetState(eState.Quiz4);
			              },
			              delegate
			              {
								SetState(eState.Quiz1,true);
			              },false);
			break;

		case eState.Quiz4:
			if(!PageIsOpen(ePage.Topbar))
				OpenPage(ePage.Topbar);
			StartQuizz(3,mIndexEtudeDeCas,delegate
			           {
					ClosePage(ePage.Quizz);
					SetState(eState.VideoFelicitationsQuizz4);
			           });
			break;
		case eState.VideoFelicitationsQuizz4:
			SaveState();
			if(!PageIsOpen(ePage.Topbar))
				OpenPage(ePage.Topbar);
			OpenPageVideo("elise6.mp4","SRT/elise6/elise6_LANG.srt",
			              delegate
			              {
								SetState(eState.VideoMerciDAvoirParticipe);
			              },
			              delegate
			              {
								SetState(eState.Quiz1,true);
			              },false);
			break;

			
		case eState.VideoMerciDAvoirParticipe:
			SaveState();
			if(!PageIsOpen(ePage.Topbar))
				OpenPage(ePage.Topbar);
			// string.Empty as the subtitle path makes StartVideo disable subtitles for this video.
			OpenPageVideo("surprise.mp4",string.Empty,
			              delegate
			              {
					ClosePageVideo();
					SetState(eState.Fin);
			              },
			              delegate
			              {
								SetState(eState.Quiz1,true);
			              },true);
			break;

			
		// Saving Fin means a later Init resumes directly on the end page.
		case eState.Fin:
			SaveState();
			if(!PageIsOpen(ePage.Topbar))
				OpenPage(ePage.Topbar);
			OpenPage(ePage.Fin);
			break;
		}





	}
	
	//================================================================================================================================
	//================================================================================================================================
	//================================================================================================================================
	
	public static eState GetState()
	{
		return mState;
	}
	
	//================================================================================================================================
	//================================================================================================================================
	//================================================================================================================================
	
	public static void SaveState()
	{
		// Saves the current state's name. This is what the Init state later parses.
		PlayerPrefs.SetString(Settings.KeyUserProgression, ""+mState);
	}
	
	//================================================================================================================================
	
	public static void SaveState(eState st)
	{
		// Saves the given name without changing mState. The Reinit button uses it before
		// re-entering Init.
		PlayerPrefs.SetString(Settings.KeyUserProgression, ""+st);
	}
	
	//================================================================================================================================
	//================================================================================================================================
	//================================================================================================================================
	//================================================================================================================================
	//================================================================================================================================


}
