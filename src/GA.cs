/*
 * Sends screen views and events to GoogleAnalytics, filling in the tracking ID and app version
 * from Settings. OnEvent_Start reports the Start screen, then one event for the platform and one
 * for the device ID.
 */
using UnityEngine;

public static class GA
{
    public enum eEvent
    {
        StartByPlatform,
        StartByDeviceID,
        Page,

    }

    public enum eScreen
    {
        Start,
        DialogBox_Message,
    }

    public static void OnDisplayScreen(eScreen sc, string title = "")
    {
        // The enum name becomes the screen string, so eScreen.Start is sent as "Start".
        OnDisplayScreen(sc.ToString(), title);
    }

    public static void OnDisplayScreen(string sc, string title = "")
    {
        // sc is passed as both the hostname and the page.
        GoogleAnalytics.RegisterPageView(Settings.GoogleAnalitycsID, "OPSChallenge", Settings.AppVersion, sc, sc, title);
    }

    public static void OnEvent(eEvent ev)
    {
    }

    public static void OnEvent(string ev)
    {
        // ev is used as both category and action, and the device's unique ID is the label.
        GoogleAnalytics.RegisterEvent(Settings.GoogleAnalitycsID, ev, ev, MainLogic.GetUniqueID(), 0);
    }

    public static void OnEvent(eEvent ev, string label)
    {
    }

    public static void OnEvent_Start()
    {
        OnDisplayScreen(eScreen.Start);

        GoogleAnalytics.RegisterEvent(Settings.GoogleAnalitycsID, eEvent.StartByPlatform.ToString(), "" + Application.platform, "" + Settings.AppVersion, 0);
        GoogleAnalytics.RegisterEvent(Settings.GoogleAnalitycsID, eEvent.StartByDeviceID.ToString(), MainLogic.GetUniqueID(), "" + Settings.AppVersion, 0);
    }

    public static void OnEvent_Log(string logString, string stackTrace, LogType type)
    {
    }
}
