// The example's scene: what the Unity editor's scene and prefabs hold, built in code.
using System;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Vuforia;

static class Scene
{
    public static void Build()
    {
        // Layer 8 is named first, so NameToLayer in BuildGame finds it for the floor.
        LayerMask.mNames[8] = "BallShadowReceiver";
        // Prefabs are registered with Resources before any scene object that may load them by
        // path.
        BuildPrefabs();

        New("EventSystem", null, typeof(EventSystem), typeof(DragThresholdUtil));
        New("GoogleAnalytics", null, typeof(GoogleAnalytics));
        New("MediaPlayer", null, typeof(MediaPlayer));
        New("testGA", null, typeof(testGA));

        // Objects are found by name paths, for example
        // Canvas/DuringEvent/Parameters/Layout/German, so these names and their nesting are what
        // scripts and tests address.
        Transform canvas = Ui("Canvas", null);
        Transform select = Ui("SelectLanguage", canvas);
        Label("Titre", select, "Titre_Langue");
        // One flag button per language is placed on the language page, marked as coming from the
        // start page.
        Flags(select, Flag.eFrom.StartPage);

        Transform before = Ui("BeforeEvent", canvas);
        Label("Titre", before, "Titre_AvantEvent");
        Transform panneau = Ui("Panneau", before);
        foreach (string unit in new[] { "d", "h", "m", "s" })
            Text("RemainingTime_" + unit, panneau);
        Buttons(before, "ButtonPlayNow", "ButtonSetEventNow", "ButtonSetAfterEvent");

        Transform during = Ui("DuringEvent", canvas);
        Buttons(Ui("Topbar", during), "ButtonParam");
        Transform layout = Ui("Layout", Ui("Parameters", during));
        Buttons(layout, "ButtonSortir", "ButtonReinit");
        Flags(layout, Flag.eFrom.ParametersPage);
        Transform resultats = Ui("Resultats", during);
        Transform cadres = Ui("Cadres", resultats);
        Text("TextPerformanceValue", cadres);
        Text("TextMaturiteValue", cadres);
        Buttons(resultats, "ButtonContinuer", "ButtonEtude1", "ButtonEtude2", "ButtonEtude3", "ButtonEtude4");
        Transform quizz = Ui("Quizz", during);
        Ui("Ok", quizz, typeof(Image));
        Ui("Bad", quizz, typeof(Image));
        Transform background = Ui("Background", quizz);
        Buttons(background, "ButtonResume");
        Text("Text", background);
        // The chain is Scroll View, then Viewport, then Content. Content is set to expand
        // vertically, and the Layout under it gets ExpandLikeChildsBound.
        Transform content = Ui("Content", Ui("Viewport", Ui("Scroll View", background, typeof(ScrollRect))), typeof(ExpandLikeChild));
        content.GetComponent<ExpandLikeChild>().expandVerticaly = true;
        Ui("Layout", content, typeof(ExpandLikeChildsBound));
        Transform popup = Ui("Popup", during);
        Text("Texte", popup);
        Buttons(Ui("Background", popup), "ButtonSortir");
        Transform videoContent = Ui("VideoContent", Ui("Video", during));
        Buttons(Ui("UI", videoContent), "ButtonRevoir", "ButtonContinuer", "ButtonPrecedent");
        Ui("UI_Play", videoContent, typeof(Image));
        Buttons(videoContent, "BigButton", "ButtonSkip");
        Text("SubtitlesText", videoContent);
        Label("Titre", Ui("Fin", during), "Titre_Fin");
        Ui("Background", during);

        Transform after = Ui("AfterEvent", canvas);
        Label("Titre", after, "Titre_ApresEvent");
        Transform afterCadres = Ui("Cadres", after);
        Text("TextPerformanceValue", afterCadres);
        Text("TextMaturiteValue", afterCadres);
        Ui("Black", canvas);
        Text("DebugText", canvas);
        Transform scan = Ui("Scan", canvas);
        Text("DebugText2", scan);
        Ui("Ok", scan, typeof(Image));
        Ui("Bad", scan, typeof(Image));
        Text("Text", Ui("ZoneTexte", scan));
        Buttons(scan, "ButtonRevoir", "ButtonDetectOk", "ButtonDetectBad");
        // Scan is built with its children and then deactivated, so it starts hidden.
        scan.gameObject.SetActive(false);
        Ui("DebugState", canvas);
        Buttons(canvas, "ButtonStartAR", "ButtonStartQuizz", "ButtonDEBUG", "ButtonDEBUG_State");

        // The FPS text begins with a fixed value.
        Text("FPS", Ui("CanvasFps", null)).text = "30 FPS";

        Transform ar = New("AR", null);
        New("BackgroundPlane", New("Camera", New("ARCamera", ar)));
        // One poster per tag except NotDefined. Each is an ImageTargetBehaviour, which is a
        // TrackableBehaviour, so See can set its status. Its DetectionAffiche carries the tag.
        foreach (DuringEventLogic.eTagAffiche tag in Enum.GetValues(typeof(DuringEventLogic.eTagAffiche)))
            if (tag != DuringEventLogic.eTagAffiche.NotDefined)
                New("Affiche_" + tag, ar, typeof(ImageTargetBehaviour), typeof(DetectionAffiche)).GetComponent<DetectionAffiche>().tagAffiche = tag;

        BuildGame();
    }

    static void BuildGame()
    {
        Transform root = New("Root", New("GAME", null));
        Transform targets = New("Targets", root);
        // The six targets run along x from -1.5 to 1.5 in steps of 0.6 and move back in z, for
        // example i=1 at (-1.5, 0, 2.8) and i=6 at (1.5, 0, 4.3).
        for (int i = 1; i <= 6; i++)
            New("Target0" + i, targets).localPosition = new Vector3(-1.5f + 0.6f * (i - 1), 0, 2.5f + 0.3f * i);
        Transform corbeille = New("RootCorbeille", root);
        New("Fireline", corbeille, typeof(ParticleSystem));
        // The basket bottom is a trigger, so a contact there sends OnTriggerEnter.
        Box(New("CorbeilleColliderFond", corbeille), new Vector3(0.3f, 0.05f, 0.3f)).isTrigger = true;
        // The rim box is 0.4 high and centred at 0.2, so its base sits at the basket's origin.
        Box(New("CorbeilleBord", corbeille), new Vector3(0.35f, 0.4f, 0.35f)).center = new Vector3(0, 0.2f, 0);

        Transform canvas = Ui("Canvas", root);
        Text("TextDebug", canvas);
        Transform top = Ui("Top", canvas);
        Transform balles = Ui("Compteur_balles", top);
        Text("Text", balles);
        Transform time = Ui("Time", top);
        for (int i = 1; i <= 4; i++)
            Text("Text" + i, time);
        Transform maturite = Ui("Compteur_maturite", top, typeof(Image));
        Ui("Aiguille", maturite);
        Transform performance = Ui("Compteur_performance", top, typeof(Image));
        Ui("Aiguille", performance);
        foreach (Transform t in new[] { balles, time, maturite, performance })
            t.gameObject.SetActive(false);
        Ui("Black", canvas);
        Buttons(canvas, "ButtonStartTraining", "ButtonStartGame", "Explain");
        // Explain is the button made on the line above; its localized text becomes its child.
        Label("Text", canvas.FindChild("Explain"), "Jeu_Explication");
        Buttons(Ui("Debug", canvas), "ButtonHide3D");
        Transform sol = New("Sol", New("SimplyOffice", root));
        // The floor is on the shadow receiver layer. A box 0.1 thick centred at -0.05 puts its top
        // face at y = 0.
        sol.gameObject.layer = LayerMask.NameToLayer("BallShadowReceiver");
        Box(sol, new Vector3(20, 0.1f, 20)).center = new Vector3(0, -0.05f, 0);
        New("SoundApplause", New("Sounds", root), typeof(AudioSource));
        New("CameraInitPos", root).localPosition = new Vector3(0, 1.6f, -1.5f);
        Transform gamePos = New("CameraGamePos", root);
        gamePos.localPosition = new Vector3(0, 1.4f, 0);
        gamePos.localRotation = Quaternion.Euler(15, 0, 0);

        // The game camera is a root object. The launch point hangs under its Pivot, so it follows
        // the camera.
        Camera gameCam = New("GameCamera", null, typeof(Camera)).GetComponent<Camera>();
        Transform pivot = New("Pivot", gameCam.transform);
        pivot.localPosition = new Vector3(0, -0.3f, 0.5f);
        Transform startLaucnh = New("startLaucnh", pivot);

        // The ball is built once with a 0.1 box collider, a mass of 0.05 and an Ombre child as its
        // shadow. It is then deactivated, so it starts hidden.
        Transform boule = New("Boule", null, typeof(Rigidbody), typeof(Paper), typeof(AudioSource), typeof(OmbreAuSol));
        Box(boule, new Vector3(0.1f, 0.1f, 0.1f));
        boule.GetComponent<Rigidbody>().mass = 0.05f;
        boule.GetComponent<OmbreAuSol>().shadowObject = New("Ombre", boule).gameObject;
        boule.gameObject.SetActive(false);

        // Main is handed the camera, the ball and the launch point directly, rather than finding
        // them.
        Main main = New("Main", null, typeof(Main)).GetComponent<Main>();
        main.gameCam = gameCam;
        main.boule = boule.gameObject;
        main.startLaucnh = startLaucnh.gameObject;
    }

    static void BuildPrefabs()
    {
        // DebugStateItem is a root Button with a Text child, registered under
        // Prefabs/DebugStateItem.
        Transform item = Ui("DebugStateItem", null, typeof(Button));
        Text("Text", item);
        Resources.Register("Prefabs/DebugStateItem", item.gameObject);

        Transform quizzItem = Ui("QuizzItem", null);
        ((RectTransform)quizzItem).sizeDelta = new Vector2(900, 150);
        Transform value = Ui("Value", quizzItem, typeof(Image));
        Text("Text", value);
        Ui("Button", value, typeof(Button));
        Ui("Button", Ui("ButtonInfos", quizzItem, typeof(Image)), typeof(Button));
        Resources.Register("Prefabs/QuizzItem", quizzItem.gameObject);
    }

    static Transform New(string name, Transform parent, params Type[] components)
    {
        GameObject go = new GameObject(name, components);
        // A null parent leaves the object at the root.
        go.transform.SetParent(parent);
        return go.transform;
    }

    static Transform Ui(string name, Transform parent, params Type[] components)
    {
        // RectTransform is put first in the list, so each UI object is made with a RectTransform.
        // Print reports rotation only for those.
        Type[] all = new Type[components.Length + 1];
        all[0] = typeof(RectTransform);
        components.CopyTo(all, 1);
        return New(name, parent, all);
    }

    static void Buttons(Transform parent, params string[] names)
    {
        foreach (string n in names)
            Ui(n, parent, typeof(Button));
    }

    static Text Text(string name, Transform parent)
    {
        return Ui(name, parent, typeof(Text)).GetComponent<Text>();
    }

    // A static label, localized by its code of lang.txt
    static void Label(string name, Transform parent, string code)
    {
        // The label's Text gets its content from the LocalizeText code.
        Ui(name, parent, typeof(Text), typeof(LocalizeText)).GetComponent<LocalizeText>().localizationCode = code;
    }

    static void Flags(Transform parent, Flag.eFrom from)
    {
        foreach (Flag.eLanguage language in Enum.GetValues(typeof(Flag.eLanguage)))
        {
            // Each language button is named by its enum value and tagged with where it was placed.
            // Its Select image child starts hidden.
            Transform t = Ui(language.ToString(), parent, typeof(Button), typeof(Flag));
            t.GetComponent<Flag>().flag = language;
            t.GetComponent<Flag>().from = from;
            Ui("Select", t, typeof(Image)).gameObject.SetActive(false);
        }
    }

    static BoxCollider Box(Transform t, Vector3 size)
    {
        // Adds the collider and sets its size; callers adjust the centre or trigger flag on the
        // returned box.
        BoxCollider box = t.gameObject.AddComponent<BoxCollider>();
        box.size = size;
        return box;
    }
}
