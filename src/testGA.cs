/*
 * Debug overlay with two 200x30 buttons stacked at the top left (y 0 and 30). Each click passes
 * the button's label to GA.OnEvent.
 */
using UnityEngine;

public class testGA : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }

    void OnGUI()
    {
        if (GUI.Button(new Rect(0, 0, 200, 30), "OnNavigationBonus"))
        {
            GA.OnEvent("OnNavigationBonus");

        }
        if (GUI.Button(new Rect(0, 30, 200, 30), "OnClicExteriorHelp"))
        {
            GA.OnEvent("OnClicExteriorHelp");

        }
    }
}
