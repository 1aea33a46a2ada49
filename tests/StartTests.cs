/*
 * Without a fake date, the host runs on the real clock and, once English is chosen, shows the
 * after-event page with English labels and "--" as the performance score.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void ChoosingEnglishTodayShowsTheAfterEventPageInEnglish()
    {
        Host host = new Host();
        string output = host.Run("wait 1\nscreen\nclick Canvas/SelectLanguage/English\nwait 1\nscreen\n");
        Assert.Contains("Canvas/SelectLanguage/English [button]", output);
        Assert.Contains("LOG: SetState : AfterEvent", output);
        Assert.Equal("Your OPS Challenge scores", Host.Shown(output, "Canvas/AfterEvent/Titre"));
        Assert.Equal("--", Host.Shown(output, "Canvas/AfterEvent/Cadres/TextPerformanceValue"));
        Assert.DoesNotContain("ERROR", output);
    }
}
