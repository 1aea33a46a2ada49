// The example host: does Unity's part for OPSChallenge. It builds the scene, starts the Google Analytics
// stand-in and points HttpClient's proxy at it, then runs the frames and the player's commands (README),
// one a line, from a script file or standard input.
//   dotnet run --project example -- [--data FOLDER] [SCRIPT]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

static class Program
{
    static int Main(string[] args)
    {
        // Both the default for new threads and the current thread are set, so float.Parse of
        // script values such as "0.3" and the F2/F1 numbers in screen dumps read and print the
        // same on any machine. The collect server's pool threads are covered too.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        List<string> rest = new List<string>(args);
        int data = rest.IndexOf("--data");
        if (data >= 0)
        {
            // --data consumes the argument after it as the folder. Both entries are removed, so
            // rest[0] is the script path whatever order the two were given in.
            Application.persistentDataPath = Path.GetFullPath(rest[data + 1]);
            rest.RemoveRange(data, 2);
        }
        // Start returns the loopback port it listens on. Every HttpClient request then goes
        // through that local listener, which prints the hit instead of sending it on. This is set
        // before the scene is built and before any frame runs.
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + GoogleAnalyticsStandIn.CollectServer.Start());

        Scene.Build();
        // With no script argument, commands are read from standard input, so the host can be piped
        // or typed into.
        TextReader input = rest.Count > 0 ? new StreamReader(rest[0]) : Console.In;
        string line;
        while ((line = input.ReadLine()) != null)
        {
            int comment = line.IndexOf(" #");
            // A " #" cuts the rest of the line, for example "wait 1 # settle" becomes "wait 1". A
            // "#" with no space before it stays, which FindPath needs for NAME#N.
            line = (comment >= 0 ? line.Substring(0, comment) : line).Trim();
            if (line.Length == 0 || line.StartsWith("#"))
                continue;
            // Each command is echoed before it runs, so the lines it causes follow it in the
            // output; tests match on that order.
            Console.WriteLine("> " + line);
            int space = line.IndexOf(' ');
            string command = space < 0 ? line : line.Substring(0, space);
            // The argument is everything after the first space, so "click Canvas/A B" keeps
            // "Canvas/A B" whole for paths that contain spaces.
            string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
            if (!Run(command, arg))
                Console.WriteLine("HOST: unknown command: " + line);
        }

        // The hits still on their way
        for (int i = 0; i < 300 && Engine.RunningCoroutines > 0; i++)
        {
            // Up to 300 more frames, 10 ms apart, run while coroutines are still going, so hits
            // already started can finish. The final 100 ms sleep gives the server threads time to
            // print.
            System.Threading.Thread.Sleep(10);
            Engine.Frame();
        }
        System.Threading.Thread.Sleep(100);
        return 0;
    }

    static bool Run(string command, string arg)
    {
        // Returns false only for a word it does not know. Each known command returns true even
        // when it only printed a HOST notice. The split drops empty pieces, so doubled spaces
        // between numbers do no harm.
        string[] a = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (command)
        {
            case "wait":
                Frames(float.Parse(a[0]));
                return true;
            case "click":
                GameObject go = FindPath(arg);
                // A click needs a Button that is enabled on an object active in the hierarchy.
                // FindPath also finds inactive objects, so this check is what refuses them.
                Button button = go != null ? go.GetComponent<Button>() : null;
                if (button != null && button.enabled && go.activeInHierarchy)
                    button.onClick.Invoke();
                else
                    Console.WriteLine("HOST: no active button at " + arg);
                // The frame runs even when the click failed, so a failed click still advances time
                // by one step.
                Engine.Frame();
                return true;
            case "key":
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg));
                Engine.Frame();
                return true;
            case "drag":
                Vector3 from = new Vector3(float.Parse(a[0]), float.Parse(a[1]), 0), to = new Vector3(float.Parse(a[2]), float.Parse(a[3]), 0);
                // Arguments are x1 y1 x2 y2 seconds. The number of steps is the duration divided
                // by Time.Step, rounded, and at least 1.
                int steps = Math.Max(1, (int)Math.Round(float.Parse(a[4]) / Time.Step));
                // With i running from 0 to steps, there are steps+1 held frames: the first at the
                // start point and the last at the end point. A release frame at the end point
                // follows.
                for (int i = 0; i <= steps; i++)
                {
                    Input.SetMouse(0, true, Vector3.Lerp(from, to, (float)i / steps));
                    Engine.Frame();
                }
                Input.SetMouse(0, false, to);
                Engine.Frame();
                return true;
            case "mouse":
                Vector3 at = new Vector3(float.Parse(a[1]), float.Parse(a[2]), 0);
                // Arguments are the button number, x and y. Press and release are both set before
                // the one frame runs.
                Input.SetMouse(int.Parse(a[0]), true, at);
                Input.SetMouse(int.Parse(a[0]), false, at);
                Engine.Frame();
                return true;
            case "contact":
                Contact(arg);
                Engine.Frame();
                return true;
            case "see":
                // See runs its own frames, so none is added here.
                See(arg);
                return true;
            case "gui":
                GUI.Press(arg);
                Engine.Frame();
                return true;
            case "screen":
                // Only prints; no frame runs, so a dump never changes the game.
                PrintScreen();
                return true;
        }
        return false;
    }

    static void Frames(float seconds)
    {
        // Seconds become whole frames, rounded to the nearest. A wait shorter than half a step
        // runs no frame.
        for (int i = (int)Math.Round(seconds / Time.Step); i > 0; i--)
            Engine.Frame();
    }

    // Root/Child/...; NAME#N is the N-th child of that name
    static GameObject FindPath(string path)
    {
        // The search starts from the engine's root objects and, after each part, moves down to the
        // children of the match.
        IEnumerable<Transform> level = Engine.Roots.Select(g => g.transform);
        Transform found = null;
        foreach (string part in path.Split('/'))
        {
            int sharp = part.LastIndexOf('#');
            string name = sharp > 0 ? part.Substring(0, sharp) : part;
            // The '#' must come after at least one character, so a leading '#' is part of the
            // name. N counts from 1. For example "DebugStateItem(Clone)#6" skips five same-named
            // siblings.
            int n = sharp > 0 ? int.Parse(part.Substring(sharp + 1)) : 1;
            // Names match exactly, and active state is ignored here. Any missing part makes the
            // whole lookup return null.
            found = level.Where(t => t.name == name).Skip(n - 1).FirstOrDefault();
            if (found == null)
                return null;
            level = Enumerable.Range(0, found.childCount).Select(found.GetChild);
        }
        return found.gameObject;
    }

    // The newest thrown ball touches the collider of that name
    static void Contact(string name)
    {
        // The thrown ball is the last active Paper, in the returned order, whose Rigidbody is not
        // frozen on every axis. A frozen ball counts as not thrown.
        Paper ball = Resources.FindObjectsOfTypeAll<Paper>().LastOrDefault(p => p.gameObject.activeInHierarchy && p.GetComponent<Rigidbody>().constraints != RigidbodyConstraints.FreezeAll);
        Collider collider = Resources.FindObjectsOfTypeAll<Collider>().FirstOrDefault(c => c.name == name && c.gameObject.activeInHierarchy);
        if (ball == null || collider == null)
        {
            Console.WriteLine("HOST: no thrown ball or no active collider " + name);
            return;
        }
        // A trigger collider gets OnTriggerEnter with the collider. A solid one gets
        // OnCollisionEnter with a Collision whose relativeVelocity is the ball's current velocity.
        if (collider.isTrigger)
            ball.gameObject.SendMessage("OnTriggerEnter", collider);
        else
            ball.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = collider, relativeVelocity = ball.GetComponent<Rigidbody>().velocity });
    }

    // The AR camera sees the poster of that tag, then loses it
    static void See(string tag)
    {
        GameObject camera = FindPath("AR/ARCamera");
        // Posters match by the enum name of tagAffiche, for example "IntroElise_performance".
        DetectionAffiche poster = Resources.FindObjectsOfTypeAll<DetectionAffiche>().FirstOrDefault(d => d.tagAffiche.ToString() == tag);
        if (camera == null || !camera.activeInHierarchy || poster == null)
        {
            Console.WriteLine("HOST: the AR camera is off or there is no poster " + tag);
            return;
        }
        // The poster is set to TRACKED and then NOT_FOUND with a frame after each, so its handlers
        // get a found and then a lost change in separate frames.
        poster.GetComponent<TrackableBehaviour>().SetStatus(TrackableBehaviour.Status.TRACKED);
        Engine.Frame();
        poster.GetComponent<TrackableBehaviour>().SetStatus(TrackableBehaviour.Status.NOT_FOUND);
        Engine.Frame();
    }

    static void PrintScreen()
    {
        Console.WriteLine("--- screen at " + Time.time.ToString("F2") + " s");
        foreach (GameObject root in Engine.Roots)
            Print(root.transform, root.name);
        Console.WriteLine("---");
    }

    static void Print(Transform t, string path)
    {
        // An object inactive in itself is skipped with all its children, so dumps show only what
        // is shown.
        if (!t.gameObject.activeSelf)
            return;
        CanvasGroup group = t.GetComponent<CanvasGroup>();
        if (group != null && group.alpha < 1)
            Console.WriteLine(path + " (fading, alpha " + group.alpha.ToString("F2") + ")");
        Text text = t.GetComponent<Text>();
        if (text != null)
            Console.WriteLine(path + ": " + text.text.Replace("\n", " / "));
        Image image = t.GetComponent<Image>();
        if (image != null)
            Console.WriteLine(path + " [image " + (image.sprite != null ? image.sprite.name : "none") + "]");
        Button button = t.GetComponent<Button>();
        if (button != null && button.enabled)
            Console.WriteLine(path + " [button]");
        if (t is RectTransform && t.localEulerAngles.z != 0)
            Console.WriteLine(path + " (turned " + t.localEulerAngles.z.ToString("F0") + " deg)");
        MediaPlayer player = t.GetComponent<MediaPlayer>();
        // A video is reported only while it is playing or paused. The time is given in seconds
        // from the player's milliseconds.
        if (player != null && (player.Control.IsPlaying() || player.Control.IsPaused()))
            Console.WriteLine("video: " + player.videoPath + (player.Control.IsPlaying() ? " playing " : " paused ")
                + (player.Control.GetCurrentTimeMs() / 1000).ToString("F1") + " s, subtitles: " + (player.subtitlesPath ?? "none"));
        // Only bodies not frozen on every axis are listed, with the shadow position when the body
        // has one.
        if (t.GetComponent<Rigidbody>() != null && t.GetComponent<Rigidbody>().constraints != RigidbodyConstraints.FreezeAll)
        {
            Console.WriteLine(path + " at " + t.position + " moving " + t.GetComponent<Rigidbody>().velocity);
            if (t.GetComponent<OmbreAuSol>() != null)
                Console.WriteLine(path + " shadow at " + t.GetComponent<OmbreAuSol>().shadowObject.transform.position);
        }
        for (int i = 0; i < t.childCount; i++)
        {
            Transform child = t.GetChild(i);
            // A "#N" suffix is added only when siblings share a name. N is the 1-based count of
            // same-named siblings up to this one, so printed paths can be given straight back to
            // FindPath. For example, the second of three "Button" children prints as "Button#2".
            int same = 0, index = 0;
            for (int j = 0; j < t.childCount; j++)
                if (t.GetChild(j).name == child.name)
                {
                    same++;
                    if (j <= i)
                        index = same;
                }
            Print(child, path + "/" + child.name + (same > 1 ? "#" + index : ""));
        }
    }
}
