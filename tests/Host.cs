/*
 * Runs example.dll in a separate process on a script written to a temporary file, optionally under
 * faketime, and returns its standard output. Shown and LastScreen pull a path's text out of the
 * last screen dump in that output. Each Host gets its own data folder, so a second Run on the same
 * Host sees the settings the first one saved. The assembly attribute keeps tests from running in
 * parallel, because they share static state and redirect Console.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the example host, as the README starts it, on a script; the player's settings in a folder of the test's own
public class Host
{
    public const string Before = "2017-02-20 10:00:00", EventDay = "2017-02-28 10:00:00";
    public const string Debug = "click Canvas/ButtonDEBUG\n";
    public const string Start = "wait 1\nclick Canvas/SelectLanguage/English\nwait 1\n";
    public const string Video = "Canvas/DuringEvent/Video/VideoContent/";
    public const string Items = "Canvas/DuringEvent/Quizz/Background/Scroll View/Viewport/Content/Layout/QuizzItem(Clone)#";

    /// <summary>
    /// Fixed for the Host's lifetime; a new Host means a fresh, empty player.
    /// </summary>
    public readonly string Data = Path.Combine(Path.GetTempPath(), "ops-" + Guid.NewGuid().ToString("N"));

    public string Run(string script, string date = null)
    {
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");
        File.WriteAllText(file, script);
        string dll = Path.Combine(AppContext.BaseDirectory, "example.dll");
        // With a date, faketime becomes the program and "dotnet" its second argument, so the host
        // process sees that clock time.
        ProcessStartInfo start = new ProcessStartInfo(date == null ? "dotnet" : "faketime") { RedirectStandardOutput = true };
        foreach (string a in (date == null ? new string[0] : new[] { date, "dotnet" }).Concat(new[] { dll, "--data", Data, file }))
            start.ArgumentList.Add(a);
        using (Process p = Process.Start(start))
        {
            // All of stdout is read before WaitForExit; waiting first could block once the pipe
            // buffer fills.
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            File.Delete(file);
            return output;
        }
    }

    // The text of that path on the last screen printed
    public static string Shown(string output, string path)
    {
        // Returns null when no line on the last screen starts with the path followed by ": ", and
        // otherwise the text after that separator.
        string line = LastScreen(output).Split('\n').FirstOrDefault(l => l.StartsWith(path + ": "));
        return line == null ? null : line.Substring(path.Length + 2);
    }

    public static string LastScreen(string output)
    {
        // If output has no "--- screen" marker, LastIndexOf returns -1 and Substring throws.
        return output.Substring(output.LastIndexOf("--- screen"));
    }
}
