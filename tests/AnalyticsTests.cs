using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class AnalyticsTests
{
    static string[] Cids(string output)
    {
        // Gathers every distinct cid value across all printed hit lines, so one client id gives a
        // one-element array.
        return Regex.Matches(output, "GA hit: .* cid=([0-9]+)").Select(m => m.Groups[1].Value).Distinct().ToArray();
    }

    [Fact]
    public void TheHitsReachTheStandInWithTheFieldsTheCodeSetAndTheSameClientIdAcrossStarts()
    {
        Host host = new Host();
        // The first second of frames sends the start hits; the gui command then presses
        // OnNavigationBonus and gives its hit a second to arrive.
        string output = host.Run("wait 1\ngui OnNavigationBonus\nwait 1\n");
        Assert.Matches("GA hit: POST http://www.google-analytics.com/collect v=1 tid=YOUR_GOOGLE_ANALYTICS_ID cid=[0-9]+ t=appview dh=Start dp=Start dt= cd=Start av=1.0 an=OPSChallenge", output);
        Assert.Matches("t=event ec=StartByPlatform ea=LinuxPlayer el=1.0 ev=0", output);
        Assert.Matches("t=event ec=StartByDeviceID ea=[0-9a-f-]{36} el=1.0 ev=0", output);
        Assert.Matches("t=event ec=LanguageSelection ea=LanguageSelection", output);
        Assert.Matches("t=event ec=OnNavigationBonus ea=OnNavigationBonus", output);
        Assert.DoesNotContain("GA Error", output);
        string cid = Assert.Single(Cids(output));
        // A second Run on the same Host starts again and must reuse the first run's client id.
        Assert.Equal(cid, Assert.Single(Cids(host.Run("wait 1\n"))));
    }
}
