/*
 * Tests the scoreboard page against the period data files, and GetScoreboardView on three
 * hand-built boards A, B and C. The page test checks the heading, event times, formatted rows, and
 * that the user filter keeps each user's rank. The view tests trace signed sums, tie order, Max
 * and filtering.
 */
using Bunit;
using EcoTormeVelScoreboard.Frontend.Models;
using EcoTormeVelScoreboard.Frontend.Pages;
using EcoTormeVelScoreboard.Frontend.Services;
using Xunit;

namespace EcoTormeVelScoreboard.Frontend.Tests;

public class ScoreboardTests : SiteContext
{
    [Fact]
    public void PageShowsTheCombinedBoardsAndTheFilterKeepsRanks()
    {
        var page = Render<Scoreboard>(parameters => parameters.Add(p => p.Id, "2"));
        // Period 2 shows seven tables once loaded, the events table among them.
        page.WaitForAssertion(() => Assert.Equal(7, page.FindAll("div.mud-table").Count));

        Assert.Equal("Cycle 2 - Industry and trade", page.Find("h2").TextContent);
        Assert.Equal(new[] { "Day 1, 01:00", "Day 2, 03:15", "Day 15, 07:00" }, Rows(page, "Events").Select(row => row[0]));
        // The first row is the board total; each share is the user's fraction of it, e.g. 300/725
        // = 41.38%.
        Assert.Equal(
            new[]
            {
                new[] { "", "Total", "725", "100.00%" },
                new[] { "1", "alice", "300", "41.38%" },
                new[] { "2", "erin", "210", "28.97%" },
                new[] { "3", "bob", "190", "26.21%" },
                new[] { "4", "carol", "25", "3.45%" },
            },
            Rows(page, "Crafting"));
        Assert.Equal(new[] { "", "Total", "€1,100.50", "100.00%" }, Rows(page, "Net Trade")[0]);
        // A negative score gives a negative share: -299.50/1,100.50 = -27.21%.
        Assert.Equal(new[] { "4", "bob", "€-299.50", "-27.21%" }, Rows(page, "Net Trade")[4]);
        Assert.Equal(new[] { "1", "alice", "300", "38.71%" }, Rows(page, "Land Claimed")[1]);
        Assert.Equal(new[] { "1", "carol", "91.00%" }, Rows(page, "Happiness")[0]);
        Assert.Equal(4, Rows(page, "Top Hunters").Length);

        // The filter ignores case, so BO matches bob, whose rows keep their whole-board ranks,
        // such as 3 on Crafting.
        page.Find("input[placeholder='Filter by user']").Input("BO");

        page.WaitForAssertion(() => Assert.Equal(2, Rows(page, "Crafting").Length));
        Assert.Equal(new[] { "3", "bob", "190", "26.21%" }, Rows(page, "Crafting")[1]);
        Assert.Equal(new[] { "2", "bob", "11.00", "27.50%" }, Rows(page, "Top Hunters")[1]);
        Assert.Equal(new[] { "4", "bob", "64.00%" }, Rows(page, "Happiness").Single());

        // Only the period changes, so the page stays, and this period has no events to show.
        page.Render(parameters => parameters.Add(p => p.Id, "3"));
        page.WaitForAssertion(() => Assert.Equal("Cycle 3", page.Find("h2").TextContent));
        Assert.DoesNotContain("Events", page.FindAll(".mud-toolbar h6").Select(title => title.TextContent));
    }

    [Fact]
    public void ViewAddsSignedStatsAndRanksTiesByName()
    {
        // Missing has no board and adds nothing, and C is subtracted. The total is 15 + 12 - 3 =
        // 24, u1 gets 10 - 3 = 7, and u2 gets 5 + 4 = 9, a share of 0.375. u3 and u4 tie at 4 and
        // are ordered by name.
        var config = new ScoreboardConfig { StatName = "A + B + Missing", SubtractStatName = "C" };

        var view = new ScoreboardService(new HttpClient()).GetScoreboardView(Boards(), config, null!);

        Assert.Equal(24, view.Total);
        Assert.Equal(
            new[] { (0, "u2", 9d, 0.375), (1, "u1", 7d, 7 / 24d), (2, "u3", 4d, 4 / 24d), (3, "u4", 4d, 4 / 24d) },
            view.Scores.Select(x => (x.Rank, x.UserScore.Username, x.UserScore.Score, x.UserScore.Fraction)));
    }

    [Fact]
    public void ViewKeepsTheFirstMaxPlacesThenFiltersWithRanksFromTheWholeBoard()
    {
        var service = new ScoreboardService(new HttpClient());

        // Without C the order is u1 10, u2 9, u3 4, u4 4, so Max 2 keeps u1 and u2. U3 matches u3
        // regardless of case at rank 2, and the total stays 15 + 12 = 27 under the filter.
        var top = service.GetScoreboardView(Boards(), new ScoreboardConfig { StatName = "A + B", Max = 2 }, "");
        var filtered = service.GetScoreboardView(Boards(), new ScoreboardConfig { StatName = "A + B" }, "U3");

        Assert.Equal(new[] { "u1", "u2" }, top.Scores.Select(x => x.UserScore.Username));
        Assert.Equal((2, "u3"), filtered.Scores.Select(x => (x.Rank, x.UserScore.Username)).Single());
        Assert.Equal(27, filtered.Total);
    }

    [Fact]
    public void StatNameSplitsIntoSignedTermsThenTheSubtractedStat()
    {
        // A minus in StatName gives factor -1, and SubtractStatName comes last with -1.
        var config = new ScoreboardConfig { StatName = "A + B - C", SubtractStatName = "D" };

        Assert.Equal(
            new[] { ("A", 1d), ("B", 1d), ("C", -1d), ("D", -1d) },
            config.ParsedStatInstructions.Select(x => (x.StatName, x.Factor)));
    }

    private static ScoreboardModel[] Boards() => new[]
    {
        Board("A", 15, ("u1", 10), ("u2", 5)),
        Board("B", 12, ("u4", 4), ("u2", 4), ("u3", 4)),
        Board("C", 3, ("u1", 3)),
    };

    private static ScoreboardModel Board(string name, double total, params (string Username, double Score)[] scores) =>
        new ScoreboardModel { Name = name, TotalValue = total, Scores = scores.Select(s => new UserScore { Username = s.Username, Score = s.Score }).ToArray() };

    /// <summary>
    /// The cells of each body row of the table whose toolbar shows the title.
    /// </summary>
    private static string[][] Rows(IRenderedComponent<Scoreboard> page, string title) =>
        page.FindAll("div.mud-table")
            .Single(table => table.QuerySelector(".mud-toolbar h6")?.TextContent == title)
            .QuerySelectorAll("tbody tr")
            .Select(row => row.QuerySelectorAll("td").Select(cell => cell.TextContent.Trim()).ToArray())
            .ToArray();
}
