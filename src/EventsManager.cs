/*
 * Static entry points for UI buttons and tag-detection callbacks, which forward to MainLogic,
 * DuringEventLogic and Localisation. Flag buttons call OnSelectLanguageFromUI, and Main passes
 * OnEndGame to PaperLaunch.Init as its end-of-game callback. Scan handling relies on flags shared
 * in DuringEventLogic to avoid reacting twice to the same detection.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventsManager
{
    #region StartPage

    /// <summary>
    /// The enum name becomes the language key, so flag French gives "French", and the lang file
    /// needs a section with exactly that name. SetLang also marks every LocalizeText dirty, so
    /// texts change on their next Update.
    /// </summary>
    public static void OnSelectLanguageFromUI(Flag flag)
    {
        Debug.Log("OnSelectLanguage: "+flag.flag);
        // Clearing runs before selecting, so the new choice ends up as the selected flag.
        MainLogic.UnSelectAllFlags();
        MainLogic.SelectFlag(flag.flag.ToString());
        Localisation.SetLang(flag.flag.ToString());
        
        // si ok startPage, remettre a jour cet ecran
        if(flag.from == Flag.eFrom.StartPage)
            MainLogic.ComputeChoiceDependingDateTime();
    }

    #endregion

    #region ParametersPage

    public static void OnClicParameters()
    {
        // Toggles the parameters page: one click opens it, the next click closes it.
        if (!DuringEventLogic.PageIsOpen(DuringEventLogic.ePage.Param))
            DuringEventLogic.OpenPage(DuringEventLogic.ePage.Param, false);
        else
            DuringEventLogic.ClosePage(DuringEventLogic.ePage.Param, false);
    }

    #endregion

    #region Resultats

    public static void OnResultatsContinuer()
    {
        DuringEventLogic.SetState(DuringEventLogic.eState.VideoRechercheElise, false, true);
    }

    #endregion

    #region Vuforia

    public static void OnTrackingFound(DuringEventLogic.eTagAffiche tag)
    {
        Debug.Log("Detection TAG: " + tag);
        // Runs on every detection, repeats included, so the debug text shows the most recent tag
        // seen.
        DuringEventLogic.mDebugText2.GetComponent<Text>().text = "Detect ... " + tag;
        if (DuringEventLogic.mScanDesiredTag == tag)
        {
            // The latch stops repeated found events for the right tag from showing the good picto
            // and running its callback again.
            if (DuringEventLogic.mScanTagAlreadyDetected)
            {
                return;
            }

            DuringEventLogic.mScanTagAlreadyDetected = true;
            DuringEventLogic.mPageScanPictoBad.SetActive(false);
            DuringEventLogic.ShowScanGoodPicto(DuringEventLogic.mScanGoodDetectionCallback);
        }
        else
        {
            // Only one wrong-tag picto shows at a time. The flag stays set until ShowScanBadPicto
            // invokes the delegate below, which clears it before running the bad-detection
            // callback.
            if (DuringEventLogic.mScanTagBadIconDisplaying)
                return;
            DuringEventLogic.mScanTagBadIconDisplaying = true;

            DuringEventLogic.ShowScanBadPicto(delegate()
            {
                DuringEventLogic.mScanTagBadIconDisplaying = false;
                DuringEventLogic.mScanBadDetectionCallback();
            });
        }
    }
    public static void OnTrackingLost(DuringEventLogic.eTagAffiche tag)
    {
    }

    #endregion

    public static void OnEndGame(float performance, int successLaunch, float maturite)
    {
        if (MainLogic.GetState() == MainLogic.eState.DuringEvent)
        {
        }
        else if (MainLogic.GetState() == MainLogic.eState.AfterEvent)
        {
        }
    }
}
