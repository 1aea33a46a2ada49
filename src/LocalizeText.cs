/*
 * Sets the Text component to the localized string for localizationCode. haveBeenDone starts false,
 * so the first Update fills it. SetDirty, called from Localisation.LocalizeUI, makes the next
 * Update fill it again.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
[DisallowMultipleComponent]
public class LocalizeText : MonoBehaviour
{
    public string localizationCode;
    private bool haveBeenDone;

    void Start()
    {
    }

    public void SetDirty()
    {
        haveBeenDone = false;
    }

        void Update()
    {    
        if (!haveBeenDone)
        {
            GetComponent<Text>().text = Localisation.GetString(localizationCode);
            haveBeenDone = true;
        }

    }
}
