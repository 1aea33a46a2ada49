/*
 * Fills the score texts of the after-event page: Init caches the two value Text fields of that
 * page and must run first, then SetState(Init) writes each saved PlayerPrefs score as a whole
 * percentage, or "--" while no performance score exists.
 */
using UnityEngine;
using UnityEngine.UI;

//================================================================================================================================
// Apres l'evenement : on montre les scores du jeu (s'il y en a)
//================================================================================================================================

public class AfterEventLogic
{
	public enum eState
	{
		Nothing,
		Init
	}

	static Text mTextPerformance;
	static Text mTextMaturite;

	public static void Init()
	{
		mTextPerformance = MainLogic.mPageAfterEvent.transform.FindChild("Cadres/TextPerformanceValue").GetComponent<Text>();
		mTextMaturite = MainLogic.mPageAfterEvent.transform.FindChild("Cadres/TextMaturiteValue").GetComponent<Text>();
	}

	public static void Process()
	{
	}

	public static void SetState(eState st)
	{
		Debug.Log ("AfterEventLogic SetState : " + st);

		if(st == eState.Init)
		{
			// "--" tant qu'aucune partie n'a ete jouee
			bool played = PlayerPrefs.HasKey(Settings.KeyUserPerformance);
			// A saved 0.734 becomes 73.4 and shows "73%"; since only the performance key is
			// checked, a missing maturity key then shows "0%".
			mTextPerformance.text = played ? Mathf.RoundToInt(PlayerPrefs.GetFloat(Settings.KeyUserPerformance,0)*100)+"%" : "--";
			mTextMaturite.text = played ? Mathf.RoundToInt(PlayerPrefs.GetFloat(Settings.KeyUserMaturite,0)*100)+"%" : "--";
		}
	}
}
