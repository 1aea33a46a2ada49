/*
 * Runs the host around the event day to check four things: the countdown, the debug-button unlock,
 * saved progress with its reset, and the full course of DuringEvent states. The tests build
 * scripts from Host's constants and read the logged SetState lines and screen dumps from the
 * output.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// The phases around the event day, the debug tools, the saved progression and the whole course
public class PhasesTests
{
    const string Continuer = "click " + Host.Video + "UI/ButtonContinuer\n";

    [Fact]
    public void BeforeTheDayTheCountdownRunsAndPlayNowStartsTheEvent()
    {
        string output = new Host().Run(Host.Start + "screen\nclick Canvas/BeforeEvent/ButtonPlayNow\nwait 1\n", Host.Before);
        Assert.Equal("07", Host.Shown(output, "Canvas/BeforeEvent/Panneau/RemainingTime_d"));
        Assert.Equal("13", Host.Shown(output, "Canvas/BeforeEvent/Panneau/RemainingTime_h"));
        Assert.Equal("59", Host.Shown(output, "Canvas/BeforeEvent/Panneau/RemainingTime_m"));
        // Days, hours and minutes are exact, but the seconds only have to be two digits from 00 to
        // 59, since the clock keeps running while the script plays.
        Assert.Matches("^[0-5][0-9]$", Host.Shown(output, "Canvas/BeforeEvent/Panneau/RemainingTime_s"));
        Assert.Contains("Canvas/BeforeEvent/ButtonPlayNow [button]", output);
        Assert.Contains("LOG: SetState : DuringEvent", output);
    }

    [Fact]
    public void ElevenQuickTapsShowTheDebugButtonsAndTenDoNot()
    {
        string ten = string.Concat(Enumerable.Repeat(Host.Debug, 10));
        string output = new Host().Run(Host.Start + ten + "screen\n" + Host.Debug + "screen\nclick Canvas/BeforeEvent/ButtonSetAfterEvent\nwait 1\n", Host.Before);
        // Element 0 is the text before the first screen dump, so 1 is the screen after ten taps
        // and 2 the one after the eleventh.
        string[] screens = output.Split("--- screen");
        Assert.DoesNotContain("ButtonSetEventNow", screens[1]);
        Assert.Contains("Canvas/BeforeEvent/ButtonSetEventNow [button]", screens[2]);
        Assert.Contains("Canvas/ButtonDEBUG_State [button]", screens[2]);
        Assert.Contains("CanvasFps/FPS", screens[2]);
        Assert.Contains("LOG: SetState : AfterEvent", output);
    }

    [Fact]
    public void AStepIsSavedAndALaterStartResumesThereUntilReinit()
    {
        Host host = new Host();
        // The first run jumps to a state through debug item 17, and that progress is saved in the
        // Host's data folder.
        host.Run(Host.Start + "key Space\nclick Canvas/DebugState/DebugStateItem(Clone)#17\nwait 1\n", Host.EventDay);
        string resumed = host.Run(Host.Start + "screen\nclick Canvas/DuringEvent/Topbar/ButtonParam\nwait 0.5\nclick Canvas/DuringEvent/Parameters/Layout/ButtonReinit\nwait 1\nscreen\n", Host.EventDay);
        string[] screens = resumed.Split("--- screen");
        Assert.Contains("video: elise2.mp4 playing", screens[1]);
        Assert.Contains("video: pablo1.mp4 playing", screens[2]);
        // After Reinit from the parameters panel, the course restarts on another video and the
        // panel is gone.
        Assert.DoesNotContain("Parameters", screens[2]);
        string again = host.Run(Host.Start, Host.EventDay);
        Assert.Contains("DuringEventLogic SetState : VideoIntroParcours", again);
    }

    [Fact]
    public void TheWholeCourseRunsFromTheFirstVideoToTheEndPage()
    {
        // Three throws, each a drag followed by a reported contact with the ground.
        string throws = string.Concat(Enumerable.Repeat("drag 540 400 540 1000 0.3\nwait 0.3\ncontact Sol\nwait 1.6\n", 3));
        string quizz = "wait 1\nclick " + Host.Items + "1/Value/Button\nwait 1.5\nclick " + Host.Items + "3/Value/Button\nwait 1.5\nwait 6\n" + Continuer;
        string script = Host.Start + "wait 6\n" + Continuer + "wait 1\nclick GAME/Root/Canvas/Explain\nwait 2\n" + throws
            + "wait 1.5\nclick GAME/Root/Canvas/ButtonStartGame\nwait 1.5\ndrag 540 400 540 1000 0.3\ncontact CorbeilleColliderFond\nwait 1.6\nmouse 1 540 960\nwait 8\n"
            + "click Canvas/DuringEvent/Resultats/ButtonContinuer\nwait 6\nsee IntroElise_performance\nwait 8\nsee IntroElise_maturite\nwait 8\n" + Continuer
            + "wait 1\nsee Definition1\nwait 8\nsee Definition2\nwait 8\nsee Definition3\nwait 8\n" + Continuer + "wait 6\n" + Continuer
            + quizz + quizz + quizz + quizz.Replace(Continuer, Continuer + "wait 6\n") + "screen\n";
        string output = new Host().Run(script, Host.EventDay);
        // Collects the DuringEvent state names in log order, so a skipped or repeated state fails
        // the comparison.
        string[] steps = Regex.Matches(output, "LOG: DuringEventLogic SetState : (\\w+)").Select(m => m.Groups[1].Value).ToArray();
        Assert.Equal(new[] { "Init", "VideoIntroParcours", "Game", "VideoApresJeu", "Resultats", "VideoRechercheElise", "ScanAffichePerf", "BravoScanPerf",
            "ScanAfficheMaturite", "VideoPresentationElise", "ScanAffiche1", "ScanAffiche1_Bravo", "ScanAffiche2", "ScanAffiche2_Bravo", "ScanAffiche3",
            "VideoBravo", "VideoPresentationEtude", "Quiz1", "VideoFelicitationsQuizz1", "Quiz2", "VideoFelicitationsQuizz2", "Quiz3",
            "VideoFelicitationsQuizz3", "Quiz4", "VideoFelicitationsQuizz4", "VideoMerciDAvoirParticipe", "Fin" }, steps);
        Assert.Equal("Thank you for taking part!", Host.Shown(output, "Canvas/DuringEvent/Fin/Titre"));
        Assert.DoesNotContain("ERROR", output);
    }
}
