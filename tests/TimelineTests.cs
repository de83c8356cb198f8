/*
 * Renders the Timeline page under SiteContext and checks its cycle titles, date ranges, outcome
 * chips, victory badges and scoreboard links in one test.
 */
using Bunit;
using EcoTormeVelScoreboard.Frontend.Pages;
using EcoTormeVelScoreboard.Frontend.Shared;
using MudBlazor;
using Xunit;

namespace EcoTormeVelScoreboard.Frontend.Tests;

public class TimelineTests : SiteContext
{
    [Fact]
    public void PageListsTheCyclesWithTheirBadgesAndScoreboardLinks()
    {
        var page = Render<Timeline>();
        // WaitForAssertion retries until three cards exist, so the later checks run against the
        // fully rendered list.
        page.WaitForAssertion(() => Assert.Equal(3, page.FindAll("div.mud-card").Count));

        Assert.Equal(new[] { "Cycle 1", "Cycle 2", "Cycle 3" }, page.FindAll("h5").Select(title => title.TextContent));
        Assert.Contains("4 January 2025 to 15 March 2025", page.Markup);
        Assert.Contains("1 November 2026 to now (still running)", page.Markup);
        Assert.Equal(new[] { "Defeat", "Victory" }, page.FindAll(".mud-chip").Select(chip => chip.TextContent.Trim()));

        var badges = page.FindComponents<VictoryBadge>().Select(badge => badge.Instance).ToArray();
        Assert.Equal(new[] { "Domination", "Science", "Domination", "Science", "Diplomatic", "Religion", "Culture" }, badges.Select(badge => badge.Name));
        // badges[1] is the first Science badge, expected achieved and drawn in Info colour.
        Assert.Equal(Color.Info, badges[1].IconColor);
        Assert.True(badges[1].VictoryDetails!.Achieved);
        // The first MudIcon showing the Domination badge's icon is expected in Default colour.
        Assert.Equal(Color.Default, page.FindComponents<MudIcon>().First(icon => icon.Instance.Icon == badges[0].Icon).Instance.Color);

        // Only two links are expected, so cycle 1 has no scoreboard link.
        Assert.Equal(new[] { "scoreboards/2", "scoreboards/3" }, page.FindAll("a").Select(link => link.GetAttribute("href")));
    }
}
