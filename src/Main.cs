/*
 * Scene entry point. Start resets debug fields outside the editor, initializes Localisation, the
 * logic classes and PaperLaunch in that order, and Update calls MainLogic.Process each frame.
 */
using UnityEngine;

public class Main : MonoBehaviour
{
    public float forceFactor = 1;

    public Camera gameCam;

    public GameObject boule;
    public GameObject startLaucnh;

    public float speedForDebug = 2f;
    public float yAngleForDebug    ;
    public float xAngleForDebug   ;

    public int forceTarget = 1;

    public bool avoidTime       ;

    void Start()
    {
        // In builds, these values override whatever was set in the inspector, so debug settings
        // apply only when running in the editor.
        if (!Application.isEditor)
        {
            speedForDebug = 0;
            yAngleForDebug = 0f;
            xAngleForDebug = 0f;
            forceTarget = -1;

            avoidTime = false;
        }

        //---------- INIT ---------- 
        Localisation.Init();

        MainLogic.Init();
        DuringEventLogic.Init();
        AfterEventLogic.Init();
        // OnEndGame is passed as a callback, so end-of-game results reach EventsManager.
        PaperLaunch.Init(boule, startLaucnh, this, gameCam.gameObject, EventsManager.OnEndGame );
    } 


	void Update () 
    {
        //---------- PROCESS ---------- 
        MainLogic.Process();

        
    }
}
