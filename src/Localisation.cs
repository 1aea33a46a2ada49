/*
 * Loads the "lang" text resource as INI-style sections, with one section per language holding
 * ID=text pairs. Init must run before the other methods, which otherwise return false, "Error" or
 * an empty list. The current language is kept in mLangue and saved to PlayerPrefs under
 * "UsedLanguage". GetString reads from the current section, and ReApplyLanguage marks every
 * LocalizeText dirty so its Update rewrites the text.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class Localisation
{
    /// <summary>
    /// The sender argument is the current language string, not an object.
    /// </summary>
    static public event EventHandler onApplyLocalisation;

    private static string mLangue;
    /// <summary>
    /// The outer key is the section (language) name, and the inner key is the sentence ID.
    /// </summary>
    private static Dictionary<string, Dictionary<string, string>> LangSections = null;

    public static void Init()
    {
        TextAsset txtAsset = Resources.Load("lang", typeof(TextAsset)) as TextAsset;
        if (!txtAsset)
        {
            Debug.LogError("ERROR Lang file not found !!!");
            return;
        }

        // A repeated section header makes Dictionary.Add throw, so loading stops and checkLang
        // never runs.
        LangSections = IniFileToHastable(txtAsset);

        checkLang();
    }


    /// <summary>
    /// Checks every ordered pair of distinct sections and logs each key of the first that is
    /// missing from the second. For example, if French has TITLE and English lacks it, one error
    /// names TITLE, French and English. Nothing is removed. It returns false only when nothing is
    /// loaded.
    /// </summary>
    public static bool checkLang()
    {
        if (null == LangSections)
            return false ;

        foreach (KeyValuePair<string, Dictionary<string, string>> section1 in LangSections)
        {
            Debug.Log ("Found Language: " + section1.Key );
            // Enum.IsDefined matches SystemLanguage member names exactly, so "French" passes,
            // while "french" only logs a warning.
            if (!IsASystemLanguage ("" + section1.Key)) {
				Debug.LogWarning (section1.Key + " n'est pas une langue reconnue par le systeme");
			}

            // -- pour chaque section ... 
            Dictionary<string, string> sectionEntries1 = section1.Value;

            // -- on re-teste avec les section restantes pour voir si l'ID existe
            foreach (KeyValuePair<string, Dictionary<string, string>> section2 in LangSections)
            {
                Dictionary<string, string> sectionEntries2 = section2.Value;
                
                if (section1.Key != section2.Key)
                {
                    foreach (KeyValuePair<string, string> pair1 in sectionEntries1)
                    {
                        //verifier si le key1 est present dans la section de la langue secondaire !
                        if (!sectionEntries2.ContainsKey(pair1.Key))
                        {
                            Debug.LogError("Check Lang Error - ID \"" + pair1.Key + "\" in lang \"" + section1.Key + "\" is not found in lang \"" + section2.Key + "\"");
                        }
                    }
                }
            }
        }
        return true;
    }

	public static bool IsASystemLanguage(string lang)
	{
		return Enum.IsDefined(typeof(SystemLanguage), lang) ;
	}


    /// <summary>
    /// Applique les modifications de text au Canvas
    /// </summary>
    public static void ReApplyLanguage()
    {
        LocalizeUI();

        if (onApplyLocalisation != null)
        {
            onApplyLocalisation(mLangue, EventArgs.Empty);
        }
    }

    ///<summary>
    ///Met a jour le texte sur les canvas
    ///</summary>
    public static void LocalizeUI()
    {

        // FindObjectsOfTypeAll also returns inactive objects, so hidden texts update once they
        // become active and run Update.
        LocalizeText[] allTextLocalized =  Resources.FindObjectsOfTypeAll<LocalizeText>();
        for (int a = 0; a < allTextLocalized.Length; a++)
        {
            LocalizeText text = allTextLocalized[a];
            text.SetDirty ();
        } 

    }

    public static string GetLangue()
    {
        return mLangue;
    }

    /// <summary>
    /// Returns the section's position in dictionary enumeration, so with French then English,
    /// "English" gives 1. It also returns 0 when the language is not found.
    /// </summary>
    public static int GetLangueIndex()
    {
        int i = 0;
        foreach (KeyValuePair<string, Dictionary<string, string>> section1 in LangSections)
        {
            if (mLangue == section1.Key)
                return i;
            i++;
        }
        return 0;
    }

    public static void SetLang(string lang)
    {

		if (LangSections == null) {
			return ;
		}

        // An unknown language leaves the current language, the saved preference and the displayed
        // texts unchanged.
        if (!LangSections.ContainsKey(lang))
        {
            Debug.LogError("Lang Error. Lang: \"" + lang + "\" inconue !!! Verifier le fichier de langue.");
            return;
        }

        mLangue = lang;

        // Saved so that ReadLanguage restores this choice on the next launch.
        PlayerPrefs.SetString("UsedLanguage", mLangue);

        ReApplyLanguage();
    }


    /// <summary>
    /// Reloads the file, then takes the saved language if it still exists, otherwise the first
    /// section, otherwise "". It does not mark texts dirty, but a new LocalizeText fills itself on
    /// its first Update anyway.
    /// </summary>
    public static void ReadLanguage()
    {
        Init();
        mLangue = "";
        if (PlayerPrefs.HasKey("UsedLanguage"))
            mLangue = PlayerPrefs.GetString("UsedLanguage", "");

        if (!LangExist(mLangue))
        {
            List<string> langList = GetLangList();
            if (langList.Count > 0)
            {
                mLangue = langList[0];
            }
            else
            {
                mLangue = "";
            }
        }

        if (mLangue == "")
            Debug.LogError("Aucun language n'a pu etre selectionné !!");
    }

    public static bool LangExist(string language)
    {
		if (LangSections == null) {
			return false;
		}

        return LangSections.ContainsKey(language);
    }

    public static List<string> GetLangList()
    {
        List<string> list = new List<string>();

		if (LangSections == null) {
			return list;
		}
        foreach (KeyValuePair<string, Dictionary<string, string>> section1 in LangSections)
        {
            list.Add(section1.Key);
        }

        return list;
    }

    public static string GetString(string sentenceID, bool debugMode = false)
    {
        return GetString(mLangue, sentenceID, debugMode);
    }

    public static string  GetString(string language, string sentenceID, bool debugMode = false)
    {
        // Debug mode always returns the placeholder, whether or not the language or ID exists.
        if (debugMode)
        {
            return "######"; // N'affichE rien en jeu !
        }
		if (LangSections == null) {
			return  "Error";
		}

        if (!LangSections.ContainsKey(language))
        {
            Debug.LogError("language Error. Lang: \"" + language + "\" inconue !!! Verifier le fichier de langue.");
            return  "Error";
        }

        Dictionary<string, string> sectionEntries1 = LangSections[language];

        if (!sectionEntries1.ContainsKey(sentenceID))
        {
            Debug.LogError("Lang Error. ID: \"" + sentenceID + "\" introuvable dans la langue \"" + language + "\"");
            // A missing ID shows as "## " plus the ID, for example "## TITLE", which makes it
            // visible on screen.
            return  "## " + sentenceID;
        }
        string SentenceString = sectionEntries1[sentenceID];

        // The file marks a line break with '#' and a space with '$', so spaces at the edges
        // survive removeSpace. For example, "Hi#$you" becomes "Hi", a newline, then " you".
        SentenceString = SentenceString.Replace("#", "\n");
        SentenceString = SentenceString.Replace("$", " ");
        return(SentenceString);
    }

    /// <summary>
    /// Splits on '\n' only. A '\r' at the end of a line is not a space, so removeSpace keeps it.
    /// </summary>
    private static Dictionary<string, Dictionary<string, string>> IniFileToHastable(TextAsset txtFile)
    {
        char newLineDelimiter = ('\n');
        string[] allLines = txtFile.text.Split(newLineDelimiter);

        Dictionary<string, Dictionary<string, string>> theDico = new Dictionary<string, Dictionary<string, string>>();
        int i;
        string iLine;

        // Key lines before the first section header have no dictionary and are dropped.
        Dictionary<string, string> currentDico = null;
        for (i = 0; i < allLines.Length; i++)
        {
            iLine = allLines[i];

            // -- new SECTION ??
            if (isNewSection(iLine))
            {
                string section = getNewSection(iLine);
                currentDico = new Dictionary<string, string>();
                theDico.Add(section, currentDico);
            }
            else
            {
                // recherche des KEY et VALUE
                string[] strs = iLine.Split(("=")[0]);
                // A line must contain exactly one '='. "A=B=C" splits into three parts and is
                // skipped, as are blank lines and lines without '='.
                if (strs.Length == 2)
                {
                    // suppression des espaces superflux
                    string k = removeSpace(strs[0]);
                    string v = removeSpace(strs[1]);

                    if (null != currentDico)
                    {
                        // For a duplicate ID in one section, the first value is kept and the
                        // duplicate is logged.
                        if (currentDico.ContainsKey(k))
                        {
                            Debug.LogError("Localisation: cette key existe deja: " + k);
                        }
                        else
                            currentDico.Add(k, v);
                    }
                }
            }
        }

        return theDico;
    }

    /// <summary>
    /// A header needs '[' first and a ']' at index 3 or later. "[FR]" qualifies, while "[X]" is too
    /// short and is read as a key line instead.
    /// </summary>
    static bool isNewSection(string line)
    {
        if (line.Length <= 3) return false;

        if (line[0] == ("[")[0])
        {
            // -- je recherche le ] de fermeture
            for (int i = 1; i < line.Length; i++)
            {
                if (i > 2)
                {
                    if (line[i] == ("]")[0])
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the text between '[' and the first ']', so "[French] x" gives "French".
    /// </summary>
    static string getNewSection(string line)
    {
        string result = string.Empty;
        for (int i = 1;  i<line.Length ; i++)
        { 
            if (line[i] == ("]")[0])
                return result;
            result += line[i];
        }
        return string.Empty;
    }

    /// <summary>
    /// Trims spaces in three passes: copy without leading spaces, copy backwards without trailing
    /// spaces, then reverse back. For example, "  key a " gives "key a". Only ' ' is trimmed, so
    /// tabs stay.
    /// </summary>
    static string removeSpace(string str)
    {
        string result = string.Empty;
        string result2 = string.Empty;
        string result3 = string.Empty;
        
        int i;
        bool textFound = false;
        for (i = 0 ; i < str.Length ; i++)
        {
            if (str[i] != (" ")[0])
            {
                result += str[i];
                textFound = true;
            }
            else if (textFound)
                result += str[i];
        }
        // An all-space input has no text to keep, so it is returned unchanged.
        if (!textFound)
            result = str;
        
        textFound = false;
        for (i = result.Length - 1 ; i >= 0 ; i--)
        {
            if (result[i] != (" ")[0])
            {
                result2 += result[i];
                textFound = true;
            }
            else if (textFound)
                result2 += result[i];
        }
        
        if (!textFound)
            result3 = result;
        else
        {
            result3 = string.Empty;
            for (i = result2.Length-1 ; i >= 0 ; i--)
            {
                result3 += result2[i];
            }
        }
        
        return result3;
    }

}
