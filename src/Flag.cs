/*
 * Language button component. On Start it sends its own clicks to
 * EventsManager.OnSelectLanguageFromUI. SetSelectionState shows or hides the child object named
 * "Select", and OnValidate applies the inspector's selected value.
 */
using UnityEngine;
using UnityEngine.UI;

public class Flag : MonoBehaviour
{
    public eLanguage flag;
    public bool selected;
    /// <summary>
    /// Only StartPage makes the handler recompute the start screen after a language change.
    /// </summary>
    public enum eFrom { StartPage, ParametersPage}
     public eFrom from;

    void Start ()
    {
        GetComponent<Button>().onClick.AddListener(() => { EventsManager.OnSelectLanguageFromUI(this); });
    }

    void Update ()
    {
    }

    void OnValidate()
    {
        SetSelectionState(selected);
    }

    public void SetSelectionState(bool select)
    {
        selected = select;
        transform.FindChild("Select").gameObject.SetActive(selected);
    }

    public enum eLanguage
    {
        French,
        English,
        German,
        Chinese,
        Vietnamese,
        Spanish,
        Portuguese
    }
}
