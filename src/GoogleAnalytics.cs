using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class GoogleAnalytics : MonoBehaviour
{
    static string Host = "http://www.google-analytics.com/collect";

    static GoogleAnalytics mInstance;
    static string CID = "UNKNOW";

    // Use this for initialization
    void Start()
    {
        mInstance = this;

        CID = PlayerPrefs.GetString("GA_CID", "" + Random.Range(0, 999999));
        PlayerPrefs.SetString("GA_CID", "" + CID);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public static void RegisterPageView(string ID, string appname, string appversion, string documentHostname, string page, string title)
    {
        if (mInstance == null)
        {
            Debug.LogWarning("GA RegisterView by instance NULL. GoogleAnalytics script must exist on scene.");
            return;
        }

        WWWForm form = new WWWForm();
        form.AddField("v", "1");        // Version.        
        form.AddField("tid", ID);            // Tracking ID / Property ID.
        form.AddField("cid", CID);              // Anonymous Client 
        form.AddField("t", "appview");               // Pageview hit type.        
        form.AddField("dh", documentHostname);     // Document hostname. 
        form.AddField("dp", page);        // Page. 
        form.AddField("dt", title);         // Title.        
        form.AddField("cd", page);          // Screen name / content description.
        form.AddField("av", appversion);          // App version
        form.AddField("an", appname);          // App name


        // -- Arm the headers ...
        Dictionary<string, string> headers = form.headers;
        headers["User-Agent"] = "Mobile/1.0";
        // Register it or sent it
        Debug.LogWarning("GA : RegisterView PageView=" + page);
        mInstance.StartCoroutine(mInstance.SendRequestPOST(Host, form, headers));
    }




    public static void RegisterEvent(string ID, string category, string action, string label, int value, string appversion = null)
    {
        if (mInstance == null)
        {
            Debug.LogWarning("GA RegisterEvent by instance NULL. GoogleAnalytics script must exist on scene.");
            return;
        }

        WWWForm form = new WWWForm();
        form.AddField("v", "1");        // Version.        
        form.AddField("tid", ID);            // Tracking ID / Property ID.
        form.AddField("cid", CID);            // Anonymous Client 
        form.AddField("t", "event");        // Event hit type.      
        form.AddField("ec", category);      // Category.
        form.AddField("ea", action);        // Action.
        form.AddField("el", label);         // Label.
        form.AddField("ev", value);         // Value.

        if (appversion != null)
            form.AddField("av", appversion);          // App version

        // -- Arm the headers ...
        Dictionary<string, string> headers = form.headers;
        headers["User-Agent"] = "Mobile/1.0";
        // Register it or sent it
        Debug.LogWarning("GA : RegisterEvent " + ID + "  Event, category:" + category + "  action:" + action + "  label:" + label + "  value:" + value);
        mInstance.StartCoroutine(mInstance.SendRequestPOST(Host, form, headers));
    }


    IEnumerator SendRequestPOST(string url, WWWForm form, Dictionary<string, string> header)
    {
        WWW www;

        if (null != header)
            www = new WWW(url, form.data, header); //POST with dictionary header.
        else
            www = new WWW(url, form); //POST with form, not including sometimes necessary header informations like mime-type.

        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
        }
        else
        {
            Debug.LogError("GA Error: " + www.error);
        }
    }

    IEnumerator SendRequestGET(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            Debug.Log("Request OK: " + www.text);
        }
        else
        {
            Debug.LogError("GA Error: " + www.error);
        }
    }
}
