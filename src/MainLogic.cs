/*
 * Drives the app's top-level flow through a static state machine that picks one of several canvas
 * pages according to the current time relative to Settings.DateEvent. Init must run first: it
 * caches the page objects and text fields, hides every page except the black one, fills the page
 * dictionary and wires the button listeners. After that, each Process call advances mState.
 * SetState runs exit and enter hooks, and the enter hooks open and close pages and start the
 * sub-logic for the during-event or after-event phase. A hidden debug mode is turned on by rapid
 * presses on a debug button and shows extra buttons across this page and the DuringEventLogic
 * pages.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainLogic
{
	// **** Canvas Stuff
	static GameObject mCanvas;

	// Pages
	public static GameObject mPageLanguageSelection;
	/// <summary>
	/// Cached by Init. Pages can be reached either through these fields or through mPages by ePage.
	/// </summary>
	public static GameObject mPageBeforeEvent;
	public static GameObject mPageDuringEvent;
	public static GameObject mPageAfterEvent;
	public static GameObject mPageBlack;

	// UI Stuff
	public static Text[]		mPageBeforeEvent_RemainingTime = new Text[4];
	/// <summary>
	/// Shows the main and sub states on every Process call, so Init must have set it before Process
	/// first runs.
	/// </summary>
	public static Text			mDebugText = null;
	public static Text			mDebugText2 = null;

	// I - PAGES ------------------------

	public enum ePage
	{
		LanguageSelection,
		BeforeEvent, 
		DuringEvent, 
		AfterEvent, 
		Black
	}
	
	/// <summary>
	/// Filled once by Init. OpenPage, ClosePage and PageIsOpen index it, so they throw
	/// KeyNotFoundException if called before Init.
	/// </summary>
	static Dictionary<ePage, GameObject> mPages = new Dictionary<ePage, GameObject>();

	// II - GESTION DE L'ETAT -----------

	public enum eState
	{
		Nothing,
		Init,

		LanguageSelection,
		BeforeEvent, 
		DuringEvent_Game,
		DuringEvent,
		AfterEvent,
	}

	/// <summary>
	/// Starts at Nothing so the first Process call runs the setup path: debug hidden, then Init,
	/// then LanguageSelection.
	/// </summary>
	static eState mState = eState.Nothing;
	static float mElapsedTime = 0.0f;

	// III - TAGS -----------------------


	// Etats possibles des affichages
	public enum eTagAffiche
	{
		IntroElise = 0,
		Definition1,
		Definition2,
		Definition3,
		NotDefined
	};

	public static string mUniqueID = string.Empty;

	public static void Init()
	{
		// The ID is kept in PlayerPrefs, so it is generated once per install and reused on later
		// runs.
		mUniqueID = PlayerPrefs.GetString("UniqueID", string.Empty);
		if (mUniqueID == string.Empty)
		{
			mUniqueID = System.Guid.NewGuid().ToString();
			PlayerPrefs.SetString("UniqueID", mUniqueID);
		}
		
		// A - RECUPERATION DES INSTANCES DES PAGES -----------------------
		mCanvas = GameObject.Find("Canvas");
		mPageLanguageSelection	= mCanvas.transform.FindChild("SelectLanguage").gameObject;
		mPageBeforeEvent		= mCanvas.transform.FindChild("BeforeEvent").gameObject;
		mPageDuringEvent		= mCanvas.transform.FindChild("DuringEvent").gameObject;
		mPageAfterEvent			= mCanvas.transform.FindChild("AfterEvent").gameObject;
		mPageBlack				= mCanvas.transform.FindChild("Black").gameObject;

		// Index order is days, hours, minutes, seconds, matching how
		// ComputeRemainingTimeBeforeEvent writes them.
		mPageBeforeEvent_RemainingTime[0] = mPageBeforeEvent.transform.FindChild("Panneau/RemainingTime_d").GetComponent<Text>();
		mPageBeforeEvent_RemainingTime[1] = mPageBeforeEvent.transform.FindChild("Panneau/RemainingTime_h").GetComponent<Text>();
		mPageBeforeEvent_RemainingTime[2] = mPageBeforeEvent.transform.FindChild("Panneau/RemainingTime_m").GetComponent<Text>();
		mPageBeforeEvent_RemainingTime[3] = mPageBeforeEvent.transform.FindChild("Panneau/RemainingTime_s").GetComponent<Text>();
		
		mDebugText	= mCanvas.transform.FindChild("DebugText").GetComponent<Text>();
		mDebugText2 = mCanvas.transform.FindChild("Scan/DebugText2").GetComponent<Text>();
		
		mPageLanguageSelection.SetActive(false);
		mPageBeforeEvent.SetActive(false);
		mPageAfterEvent.SetActive(false);
		mPageDuringEvent.SetActive(false);
		mPageBlack.SetActive(true);

		// On range les instances des pages dans le dictionnaire
		mPages.Add(ePage.LanguageSelection, mPageLanguageSelection);
		// Dictionary.Add throws on a duplicate key, so a second call to Init would fail here.
		mPages.Add(ePage.BeforeEvent, mPageBeforeEvent);
		mPages.Add(ePage.DuringEvent, mPageDuringEvent);
		mPages.Add(ePage.AfterEvent, mPageAfterEvent);
		mPages.Add(ePage.Black, mPageBlack);


		// Bouton Debug 1
		mCanvas.transform.FindChild("ButtonStartAR").gameObject.SetActive(false);
		mCanvas.transform.FindChild("ButtonStartQuizz").gameObject.SetActive(false);

		mCanvas.transform.FindChild("ButtonStartAR").GetComponent<Button>().onClick.AddListener(
			() => 
			{
			} );

		mCanvas.transform.FindChild("ButtonStartQuizz").GetComponent<Button>().onClick.AddListener(
			() => 
			{
				DuringEventLogic.StartQuizz(0, DuringEventLogic.mIndexEtudeDeCas, delegate { DuringEventLogic.ClosePage(DuringEventLogic.ePage.Quizz); }); // Commence le quizz à la question no 0
			} );

		// Bouton Phase avant l'evenement
		mPageBeforeEvent.transform.FindChild("ButtonPlayNow").gameObject.SetActive(false);

		// The button was hidden just above. It is shown again only off Android and before the
		// fixed cutoff date.
		if (Application.platform == RuntimePlatform.Android)
		{
			mPageBeforeEvent.transform.FindChild("ButtonPlayNow").gameObject.SetActive(false);
		}
		else if (DateTime.Now >= DateTime.Parse("2017-02-25")) {
			// Si date est passee, en prod on cache le bouton
			mPageBeforeEvent.transform.FindChild("ButtonPlayNow").gameObject.SetActive(false);
		}
		else
		{
			mPageBeforeEvent.transform.FindChild("ButtonPlayNow").gameObject.SetActive(true);
		}


		mPageBeforeEvent.transform.FindChild("ButtonPlayNow").GetComponent<Button>().onClick.AddListener(
			() => 
			{
				// Putting the event at the current moment makes the next Process in BeforeEvent
				// see Now >= DateEvent and switch to DuringEvent.
				Settings.DateEvent = DateTime.Now + new TimeSpan(0, 0, 0);
			} );

		mPageBeforeEvent.transform.FindChild("ButtonSetEventNow").GetComponent<Button>().onClick.AddListener(
			() => 
			{
				Settings.DateEvent = DateTime.Now + new TimeSpan(0, 0, 0);
			} );

		mPageBeforeEvent.transform.FindChild("ButtonSetAfterEvent").GetComponent<Button>().onClick.AddListener(
			() => 
			{
				// Because the date is 25 hours back, it is also past the 24-hour window checked in
				// Process, so BeforeEvent jumps straight to AfterEvent.
				Settings.DateEvent = DateTime.Now - new TimeSpan(25, 0, 0); // 25H plus tot
			} );

		// Bouton Debug 2
		float timeOfLastPress = 0;
		// These locals are captured by the lambda below and persist between clicks as its private
		// counter state.
		int pressCount = 0;
		mCanvas.transform.FindChild("ButtonDEBUG").GetComponent<Button>().onClick.AddListener(
			() =>
			{
				float timeSinceLastPress = Time.time - timeOfLastPress;

				// A press more than one second after the previous one resets the count to 0. The
				// first press only starts a series, so ten further presses, each under a second
				// apart, reach the threshold and toggle debug mode.
				if (pressCount == 0) timeOfLastPress = Time.time;

				if(timeSinceLastPress < 1.0f)
				{
					pressCount += 1;
				}
				else
				{
					pressCount = 0;
				}
				timeOfLastPress = Time.time;

				if (pressCount >= 10)
				{
					pressCount = 0;
					SwitchDisplayDebug();
				}
			} );

		mCanvas.transform.FindChild("ButtonDEBUG_State").gameObject.SetActive(false);
		// The toggle has an effect only while the main state is DuringEvent. Showing the debug
		// panel also pauses the video.
		mCanvas.transform.FindChild("ButtonDEBUG_State").GetComponent<Button>().onClick.AddListener(
			() =>
			{
				// Si pendant l'event, montrer le debug état
				if (GetState() == MainLogic.eState.DuringEvent)
				{
					DuringEventLogic.mDebugState.SetActive(!DuringEventLogic.mDebugState.activeSelf);

					if (DuringEventLogic.mDebugState.activeSelf)
					{
						DuringEventLogic.PauseVideo();
					}
				}
			} );

		GA.OnEvent_Start(); // Envoie aux services d'analyse que l'utilisateur à démarré l'application (stats)
	}

	public static String GetUniqueID()
	{
		return mUniqueID;
	}

	public static void SwitchDisplayDebug()
	{
		DisplayDebug(!IsShowDisplayDebug());
	}

	public static bool IsShowDisplayDebug()
	{
		// The active state of ButtonSetEventNow serves as the debug flag, because DisplayDebug
		// always sets it together with the other debug widgets.
		return mPageBeforeEvent.transform.FindChild("ButtonSetEventNow").gameObject.activeSelf;
	}

	public static void DisplayDebug(bool show)
	{
		mPageBeforeEvent.transform.FindChild("ButtonSetEventNow").gameObject.SetActive(show);
		mPageBeforeEvent.transform.FindChild("ButtonSetAfterEvent").gameObject.SetActive(show);
		mDebugText.gameObject.SetActive(show);
		mDebugText2.gameObject.SetActive(show);
		
		DuringEventLogic.mPageVideo.transform.FindChild("VideoContent/ButtonSkip").gameObject.SetActive(show);
		
		DuringEventLogic.mPageScan.transform.FindChild("ButtonDetectOk").gameObject.SetActive(show);
		DuringEventLogic.mPageScan.transform.FindChild("ButtonDetectBad").gameObject.SetActive(show);
		
		DuringEventLogic.mPageResultats.transform.FindChild("ButtonEtude1").gameObject.SetActive(show);
		DuringEventLogic.mPageResultats.transform.FindChild("ButtonEtude2").gameObject.SetActive(show);
		DuringEventLogic.mPageResultats.transform.FindChild("ButtonEtude3").gameObject.SetActive(show);
		DuringEventLogic.mPageResultats.transform.FindChild("ButtonEtude4").gameObject.SetActive(show);

		GameObject.Find("CanvasFps").transform.FindChild("FPS").gameObject.SetActive(show);
		mCanvas.transform.FindChild("ButtonDEBUG_State").gameObject.SetActive(show);
	}

	/// <summary>
	/// Each call does at most one state's work. Nothing and Init each move on to the next state, so
	/// reaching LanguageSelection takes three calls.
	/// </summary>
	public static void Process()
	{
		switch(mState)
		{
		// Arrivé inévitablement tout en haut du process
		case MainLogic.eState.Nothing:
			DisplayDebug(false);
			SetState(MainLogic.eState.Init);
			break;
		
		// Initialise l'application une seule fois
		case MainLogic.eState.Init:
			SetState(MainLogic.eState.LanguageSelection);
			break;

		// Attend un choix de langage de la part de l'utilisateur
		// En cliquant sur un drapeau sur le Canvas, on SetState(eState.BeforeEvent)
		case MainLogic.eState.LanguageSelection:                    
			break;

		case MainLogic.eState.BeforeEvent:
			// Example: with the event at 10:00, a time of 09:00 the next day falls inside the
			// 24-hour window and gives DuringEvent. A time of 10:00 the next day or later gives
			// AfterEvent.
			if (DateTime.Now >= Settings.DateEvent)
			{
				DateTime lNewDateEvent = Settings.DateEvent + new System.TimeSpan(24, 0, 0); // On ajoute 24H pour obtenir la fin de la journée de l'evenement
				if (DateTime.Now >= lNewDateEvent)
				{
					ClosePage(ePage.BeforeEvent, false);
					// There is no return here, so the countdown below still runs once. Since Now
					// is past the event date, it writes "--" in all fields.
					SetState(eState.AfterEvent);
				}
				else
				{
					ClosePage(ePage.BeforeEvent, false);
					SetState(eState.DuringEvent);
					// The early return skips the countdown and the debug text update for this
					// call.
					return;
				}
			}
			ComputeRemainingTimeBeforeEvent();
			break;

		case MainLogic.eState.DuringEvent:
			DuringEventLogic.Process();
			break;

		case MainLogic.eState.AfterEvent:
			AfterEventLogic.Process();
			break;
		}

		// The debug text is updated after the switch, so it shows the state reached during this
		// call.
		mDebugText.text = "" + mState + " - " + DuringEventLogic.GetState();
	}

	public static void ComputeChoiceDependingDateTime()
	{
		// DateTime.Today has a midnight time, so the equality branch below matches only when
		// DateEvent also has no time-of-day part.
		if (UnityEngine.Application.isEditor)
		{
			// Deboggage : dans l'éditeur, on force la phase avant l'event
			SetState(MainLogic.eState.BeforeEvent);
		}
		else if (DateTime.Today < Settings.DateEvent)
		{
			// On est avant la période de l'event, alors on affiche quand ça va démarrer
			SetState(MainLogic.eState.BeforeEvent);
		}
		else if (DateTime.Today == Settings.DateEvent)
		{
			// On est pendant l'event
			SetState(MainLogic.eState.DuringEvent);
		}
		else
		{
			// Si on est après l'event, on montre les scores (s'il y a)
			SetState(MainLogic.eState.AfterEvent);
		}
	}

	public static void ComputeRemainingTimeBeforeEvent()
	{
		if (DateTime.Now < Settings.DateEvent)
		{
			TimeSpan t = Settings.DateEvent - DateTime.Now;

			// The cast truncates partial days. Example: a span of 1 day 2h 3m 4s shows "01", "02",
			// "03", "04". A count of 100 days or more shows three digits with no padding.
			int days = (int)t.TotalDays;
			mPageBeforeEvent_RemainingTime[0].text = (days <= 9 ? "0" : "") + days;
			mPageBeforeEvent_RemainingTime[1].text = (t.Hours <= 9 ? "0" : "") + t.Hours;
			mPageBeforeEvent_RemainingTime[2].text = (t.Minutes <= 9 ? "0" : "") + t.Minutes;
			mPageBeforeEvent_RemainingTime[3].text = (t.Seconds <= 9 ? "0" : "") + t.Seconds;
		}
		else
		{
			mPageBeforeEvent_RemainingTime[0].text = "--";
			mPageBeforeEvent_RemainingTime[1].text = "--";
			mPageBeforeEvent_RemainingTime[2].text = "--";
			mPageBeforeEvent_RemainingTime[3].text = "--";
		}
	}

	/// <summary>
	/// When immediatly is true the page toggles in the same call. Otherwise UITools fades it over
	/// Settings.PageFadeDuration.
	/// </summary>
	public static void OpenPage(ePage p, bool immediatly = false)
	{
		if (immediatly)
		{
			mPages[p].SetActive(true);
		}
		else
		{
			UITools.ShowFadingAnimated(mPages[p], true, Settings.PageFadeDuration, null);
		}
	}

	public static void ClosePage(ePage p, bool immediatly = false)
	{
		if (immediatly)
		{
			mPages[p].SetActive(false);
		}
		else
		{
			UITools.ShowFadingAnimated(mPages[p], false, Settings.PageFadeDuration, null);
		}
	}

	public static bool PageIsOpen(ePage p)
	{
		return mPages[p].activeSelf;
	}

	public static void UnSelectAllFlags()
	{
		// FindObjectsOfTypeAll also returns inactive flags, so flags on hidden pages are reset
		// too.
		Flag[] f = Resources.FindObjectsOfTypeAll<Flag>();
		foreach (Flag flag in f)
		{
			flag.SetSelectionState(false);
		}
	}

	public static void SelectFlag(string lang)
	{
		Flag[] f = Resources.FindObjectsOfTypeAll<Flag>();
		foreach (Flag flag in f)
		{
			// Matching uses the string form of each flag's flag value, so lang must equal that
			// text exactly. Several flags can be selected if they match.
			if (flag.flag.ToString() == lang)
			{
				flag.SetSelectionState(true);
			}
		}
	}

	public static void SetState(eState st)
	{
		// Setting the current state again only logs a warning. The hooks do not rerun and the
		// elapsed time is not reset.
		if (mState == st)
		{
			Debug.LogWarning("SetState avec meme state: " + st);
			return;
		}

		Debug.Log("SetState : " + st);
		// The exit hook sees the old state and the enter hook sees the new one, because mState is
		// assigned between the two calls.
		OnExitState(mState);
		mState = st;
		OnEnterState(st);

		mElapsedTime = 0.0f;

		// Pour faire des stats de navigation
		GA.OnEvent(st.ToString());
	}

	public static void OnExitState(eState exitedState)
	{
		switch(exitedState)
		{
		}
	}

	public static void OnEnterState(eState enteredState)
	{
		switch(enteredState)
		{
		case MainLogic.eState.Nothing:
			break;

		case MainLogic.eState.Init:
			// Setup order: all flags are cleared first, then the stored language is read and
			// applied, then only its flag is marked selected.
			JsonManager.ReadJSonGlossaire("French");
			UnSelectAllFlags();
			Localisation.ReadLanguage();
			Localisation.ReApplyLanguage();
			SelectFlag(Localisation.GetLangue());
			break;

		case MainLogic.eState.LanguageSelection:
			OpenPage(ePage.LanguageSelection, false);
			break;

		case MainLogic.eState.BeforeEvent:
			ClosePage(ePage.LanguageSelection, false);
			OpenPage(ePage.BeforeEvent, false);
			break;

		// The main page opens before the sub state machine is put into its Init state.
		case MainLogic.eState.DuringEvent:
			ClosePage(ePage.LanguageSelection, false);
			OpenPage(ePage.DuringEvent, false);
			DuringEventLogic.SetState(DuringEventLogic.eState.Init);
			break;

		case MainLogic.eState.AfterEvent:
			ClosePage(ePage.LanguageSelection, false);
			OpenPage(ePage.AfterEvent, false);
			AfterEventLogic.SetState(AfterEventLogic.eState.Init);
			break;
		}
	}

	public static eState GetState()
	{
		return mState;
	}
}
