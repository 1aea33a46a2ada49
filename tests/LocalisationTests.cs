/*
 * Checks language handling in two ways: through the example host, where a flag choice relabels the
 * screens and persists in the data folder, and through Localisation directly on a temporary
 * lang.txt. The direct test points Resources.mFolder and Application.persistentDataPath at that
 * file and captures Console to read what the parser logs.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class LocalisationTests
{
    [Fact]
    public void AFlagChoiceRelabelsTheScreenAndSurvivesARestart()
    {
        Host host = new Host();
        string output = host.Run("wait 1\nscreen\nclick Canvas/SelectLanguage/German\nwait 1\nscreen\n");
        Assert.Contains("Canvas/SelectLanguage/Titre: Choisissez votre langue", output);
        // Before any choice the screen is in French, and the French flag carries the selection
        // marker.
        Assert.Contains("Canvas/SelectLanguage/French/Select [image none]", output);
        Assert.Equal("Ihre Ergebnisse der OPS Challenge", Host.Shown(output, "Canvas/AfterEvent/Titre"));
        Assert.DoesNotContain("Check Lang Error", output);

        string restart = host.Run("wait 1\nscreen\n");
        Assert.Equal("Wählen Sie Ihre Sprache", Host.Shown(restart, "Canvas/SelectLanguage/Titre"));
        // After a restart with the same Host, and so the same data folder, the German flag is the
        // only one marked as selected.
        Assert.Equal("Canvas/SelectLanguage/German/Select [image none]", Assert.Single(restart.Split('\n'), l => l.EndsWith("/Select [image none]")));
    }

    [Fact]
    public void TheParserReadsSectionsTrimsSpacesAndKeepsTheFirstOfARepeatedKey()
    {
        string folder = Path.Combine(Path.GetTempPath(), "ops-lang-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        // The file has spaces around key and value, '#' and '$' inside a value, and a repeated
        // Titre key.
        File.WriteAllText(Path.Combine(folder, "lang.txt"), "[French]\n   Titre   =   Bonjour le monde  \nDeux = a#b$c\nTitre = encore\n[English]\nTitre = Hello\nDeux = two\n");
        string resources = Resources.mFolder;
        StringWriter log = new StringWriter();
        TextWriter console = Console.Out;
        Resources.mFolder = folder;
        Application.persistentDataPath = folder;
        Console.SetOut(log);
        try
        {
            Localisation.Init();
            Localisation.SetLang("French");
            Assert.Equal("Bonjour le monde", Localisation.GetString("Titre"));
            // The parser turns '#' into a newline and '$' into a space.
            Assert.Equal("a\nb c", Localisation.GetString("Deux"));
            Assert.Contains("cette key existe deja: Titre", log.ToString());
            // An unknown key yields "## " followed by the key rather than failing.
            Assert.Equal("## Inconnu", Localisation.GetString("Inconnu"));
            Assert.Equal("Hello", Localisation.GetString("English", "Titre"));

            Localisation.SetLang("Klingon");
            // An unknown language is logged and leaves the current one in place.
            Assert.Equal("French", Localisation.GetLangue());
            Assert.Contains("Lang: \"Klingon\" inconue", log.ToString());
        }
        finally
        {
            Console.SetOut(console);
            // Console and the resource folder are restored even if an assert fails, since other
            // tests run in the same process.
            Resources.mFolder = resources;
        }
    }
}
