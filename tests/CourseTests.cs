/*
 * Plays the event day through the example host as command scripts and checks the text the host
 * prints: LOG lines, HOST notices and the screen dumps. Each test builds its script from the
 * helpers below and the host's own fragments, then splits the output on "--- screen". Index 0 is
 * what came before the first screen, so screens[1] is the first dump.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

// The event day's course, played through the example host at the date of 2017
public class CourseTests
{

    /// <summary>
    /// Presses Space, clicks the item-th same-named DebugStateItem(Clone) under Canvas/DebugState,
    /// then waits a second; the number follows the host's NAME#N path form.
    /// </summary>
    static string Jump(int item) { return "key Space\nclick Canvas/DebugState/DebugStateItem(Clone)#" + item + "\nwait 1\n"; }

    static string Throw(bool scored)
    {
        // A 600-pixel vertical drag over 0.3 s. A scored throw touches the basket's bottom trigger
        // at once, and a miss touches the floor 0.2 s later. The 1.6 s wait lets each throw end
        // before the next one.
        return "drag 540 400 540 1000 0.3\n" + (scored ? "contact CorbeilleColliderFond\n" : "wait 0.2\ncontact Sol\n") + "wait 1.6\n";
    }

    // Training, then a game of these throws, ended by a right click
    static string Game(params bool[] throws)
    {
        // Reaches the game from the video's Continuer button and the Explain button. The three
        // missed throws that follow come before ButtonStartGame, so they are training throws and
        // never count in a game's score.
        StringBuilder s = new StringBuilder(Host.Start + "wait 6\nclick " + Host.Video + "UI/ButtonContinuer\nwait 1\nclick GAME/Root/Canvas/Explain\nwait 2\n");
        for (int i = 0; i < 3; i++)
            s.Append(Throw(false));
        s.Append("wait 1.5\nclick GAME/Root/Canvas/ButtonStartGame\nwait 1.5\n");
        foreach (bool scored in throws)
            s.Append(Throw(scored));
        // A right click ends the game. Eight seconds later the screen dump holds the Resultats
        // page.
        return s.Append("mouse 1 540 960\nwait 8\nscreen\n").ToString();
    }

    [Fact]
    public void AVideoPausesResumesFollowsTheLanguageAndEndsOnItsButtons()
    {
        string output = new Host().Run(Host.Start + "wait 1\nclick " + Host.Video + "BigButton\nwait 1\nscreen\nclick " + Host.Video + "BigButton\nwait 1\n"
            + "click Canvas/DuringEvent/Topbar/ButtonParam\nwait 0.5\nclick Canvas/DuringEvent/Parameters/Layout/German\nwait 0.5\nscreen\n"
            + "click Canvas/DuringEvent/Parameters/Layout/ButtonSortir\nwait 4\nscreen\nclick " + Host.Video + "UI/ButtonRevoir\nwait 0.5\nscreen\n"
            + "wait 5\nclick " + Host.Video + "UI/ButtonContinuer\nwait 1\n", Host.EventDay);
        // screens[1] comes after the first BigButton click, screens[2] after switching to German,
        // screens[3] after the 4 s wait and screens[4] half a second after Revoir.
        string[] screens = output.Split("--- screen");
        Assert.Matches("video: pablo1.mp4 paused [0-9.]+ s, subtitles: SRT/pablo1/pablo1_English.srt", screens[1]);
        Assert.Contains(Host.Video + "UI_Play [image", screens[1]);
        Assert.Matches("video: pablo1.mp4 playing [0-9.]+ s, subtitles: SRT/pablo1/pablo1_German.srt", screens[2]);
        Assert.Contains(Host.Video + "UI/ButtonRevoir [button]", screens[3]);
        Assert.DoesNotContain("ButtonPrecedent", screens[3]);
        Assert.Contains("video: pablo1.mp4 playing 0.5 s", screens[4]);
        Assert.Contains("DuringEventLogic SetState : Game", output);
    }

    [Fact]
    public void AQuizNeedsEveryGoodAnswerKeepsTheChoicesAcrossLanguagesAndRestartsOnAWrongOne()
    {
        string debug = string.Concat(Enumerable.Repeat(Host.Debug, 11));
        // Eleven repeats of Host.Debug, then Jump(6), lead to ButtonEtude3, and Jump(21) opens the
        // quiz. The script then gives one good answer, reads an info popup, resumes and switches
        // to French. It goes on with another answer, and Jump(23) reaches Quiz3, where a wrong
        // answer is given.
        string output = new Host().Run(Host.Start + debug + Jump(6) + "click Canvas/DuringEvent/Resultats/ButtonEtude3\n" + Jump(21)
            + "click " + Host.Items + "1/Value/Button\nwait 0.5\nscreen\nwait 0.5\n"
            + "click " + Host.Items + "3/ButtonInfos/Button\nwait 0.5\nscreen\nclick Canvas/DuringEvent/Popup/Background/ButtonSortir\nwait 0.5\n"
            + "click Canvas/DuringEvent/Quizz/Background/ButtonResume\nwait 0.5\nscreen\nclick Canvas/DuringEvent/Popup/Background/ButtonSortir\nwait 0.5\n"
            + "click Canvas/DuringEvent/Topbar/ButtonParam\nwait 0.5\nclick Canvas/DuringEvent/Parameters/Layout/French\nwait 0.5\nscreen\n"
            + "click Canvas/DuringEvent/Parameters/Layout/ButtonSortir\nwait 0.5\nclick " + Host.Items + "2/Value/Button\nwait 1.5\n"
            + Jump(23) + "click " + Host.Items + "2/Value/Button\nwait 0.3\nscreen\nwait 1.2\nscreen\n", Host.EventDay);
        string[] screens = output.Split("--- screen");
        Assert.Contains("StartQuizz idx=1  etude=2", output);
        Assert.Contains(Host.Items + "1/Value [image quizz_reponse_vert]", screens[1]);
        Assert.Contains("Canvas/DuringEvent/Quizz/Ok [image", screens[1]);
        Assert.DoesNotContain("VideoFelicitationsQuizz2", screens[1]);
        Assert.Contains("Canvas/DuringEvent/Popup/Texte: Too complex, and nobody reads or uses it.", screens[2]);
        Assert.Contains("Canvas/DuringEvent/Popup/Texte: A good KPI", screens[3]);
        Assert.Contains("Canvas/DuringEvent/Quizz/Background/Text: Qu'est-ce qu'un bon indicateur", screens[4]);
        Assert.Contains("DuringEventLogic SetState : VideoFelicitationsQuizz2", output);
        // screens[5] is taken 0.3 s after the wrong answer and shows the red value and the Bad
        // image. screens[6], 1.2 s later, shows the choice cleared after the restart.
        Assert.Contains(Host.Items + "2/Value [image quizz_reponse_rouge]", screens[5]);
        Assert.Contains("Canvas/DuringEvent/Quizz/Bad [image", screens[5]);
        Assert.Contains("DuringEventLogic SetState avec meme state: Quiz3", output);
        Assert.Contains(Host.Items + "2/Value [image none]", screens[6]);
    }

    [Fact]
    public void AWrongPosterShowsBadAndStaysTheRightOneMovesOnAndRevoirGoesBack()
    {
        // The maturite poster is the wrong one for the performance scan, so it must show Bad and
        // stay. The performance poster then shows Ok and moves on once.
        string output = new Host().Run(Host.Start + Jump(8) + "screen\nsee IntroElise_maturite\nwait 0.3\nscreen\nwait 2\n"
            + "see IntroElise_performance\nwait 0.3\nscreen\nwait 2\n" + Jump(8) + "click Canvas/Scan/ButtonRevoir\nwait 1\n", Host.EventDay);
        string[] screens = output.Split("--- screen");
        Assert.Contains("Canvas/Scan/ZoneTexte/Text: Find Elise's poster about performance and scan it.", screens[1]);
        Assert.Contains("Canvas/Scan/Bad [image", screens[2]);
        Assert.Contains("Canvas/Scan/Ok [image", screens[3]);
        Assert.Matches("(?s)Ok \\[image.*SetState : BravoScanPerf", output);
        Assert.Single(Regex.Matches(output, "SetState : BravoScanPerf"));
        Assert.Matches("(?s)click Canvas/Scan/ButtonRevoir\n.*?LOG: DuringEventLogic SetState : VideoRechercheElise", output);
    }

    [Fact]
    public void AGameEndsOnResultatsAndItsScoresShowAfterTheEvent()
    {
        Host host = new Host();
        string output = host.Run(Game(true, false, true), Host.EventDay);
        // Six applied forces come from the three training throws plus the three game throws. The
        // two successes are the two scored game throws.
        Assert.Equal(6, Regex.Matches(output, "Apply Force").Count);
        Assert.Equal(2, Regex.Matches(output, "LOG: SUCESS").Count);
        Assert.Contains("----> EtudeDeCas_2", output);
        // Two hits out of three game throws give 66.67 %, which is printed rounded as 67%.
        Assert.Equal("67%", Host.Shown(output, "Canvas/DuringEvent/Resultats/Cadres/TextPerformanceValue"));
        string maturite = Host.Shown(output, "Canvas/DuringEvent/Resultats/Cadres/TextMaturiteValue");
        Assert.Matches("^[0-9]+%$", maturite);

        // The same Host is run again. Choosing English then opens the after-event page, which must
        // show the scores kept from the game.
        string after = host.Run("wait 1\nclick Canvas/SelectLanguage/English\nwait 1\nscreen\n");
        Assert.Equal("67%", Host.Shown(after, "Canvas/AfterEvent/Cadres/TextPerformanceValue"));
        Assert.Equal(maturite, Host.Shown(after, "Canvas/AfterEvent/Cadres/TextMaturiteValue"));
    }

    [Theory]
    [InlineData(1, 1)]
    [InlineData(3, 2)]
    [InlineData(5, 3)]
    [InlineData(6, 4)]
    public void TheCaseStudyFollowsTheHits(int hits, int etude)
    {
        // Each game scores every throw, so only the hit count picks the case study; for example 3
        // hits give EtudeDeCas_2.
        string output = new Host().Run(Game(Enumerable.Repeat(true, hits).ToArray()), Host.EventDay);
        Assert.Contains("----> EtudeDeCas_" + etude + "\n", output);
    }

    [Fact]
    public void ADragTooShortOrATapIsNoThrow()
    {
        // Before the right click it adds a 100-pixel drag and a plain left tap. The count of 3
        // forces equals the training throws alone, so neither of them threw.
        string output = new Host().Run(Game().Replace("mouse 1", "drag 540 400 540 500 0.3\nmouse 0 540 400\nscreen\nmouse 1"), Host.EventDay);
        Assert.Equal(3, Regex.Matches(output, "Apply Force").Count);
        Assert.Contains("GAME/Root/Canvas/Top/Compteur_performance [image compteur_performance_English]", output);
    }
}
