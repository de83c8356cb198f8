/*
 * Backs the scoreboard page for the period whose id comes from the route. Each time parameters are
 * set, it loads that id's timeline entry, config and scoreboards, loads events when the config
 * asks for them, and builds the title. GetScores then turns the stored scoreboards and the current
 * user filter into display rows for one scoreboard config, formatting each value through
 * FormatValue. GetScores reads the fields filled here, so those loads must finish first.
 */
using EcoTormeVelScoreboard.Frontend.Models;
using Microsoft.AspNetCore.Components;
using System.Collections.Generic;

namespace EcoTormeVelScoreboard.Frontend.Pages;

[Route("/scoreboards/{id}")]
public partial class Scoreboard
{
    private string title;
    private TimelineEntry timelineEntry;
    private ConfigModel config;
    private IEnumerable<ScoreboardModel> scoreboards;
    private IEnumerable<ScoreboardEventModel> scoreboardEvents;
    private string userFilter;

    [Parameter]
    public string Id { get; set; }

    protected async override Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        // Single throws if the id matches no timeline entry or more than one, so an unknown route
        // id fails before any other fetch.
        timelineEntry = (await timelineService.FetchTimeline())
            .TimelineEntries
            .Where(x => x.Id == Id)
            .Single();

        config = await configService.FetchConfig(Id);
        scoreboards = await scoreboardService.FetchScoreboards(Id);

        // Without events scoreboardEvents is null, also after a period that had them, and the
        // events view is left out.
        if (config.HasEvents)
        {
            scoreboardEvents = (await eventsService.FetchEvents(Id)).Events;
        }
        else
        {
            scoreboardEvents = null;
        }

        // A title of "Week 1" with subtext "Trees" gives "Week 1 - Trees"; a null or empty subtext
        // leaves the bare title.
        title = timelineEntry.Title + (string.IsNullOrEmpty(timelineEntry.Subtext) ? "" : " - " + timelineEntry.Subtext);
    }

    private string FormatValue(ScoreboardConfig config, double value)
    {
        // Unknown formats fall back to default formatting; with the en-US culture, 1234.6 shows as
        // "1,235" under RoundedNumber.
        return config.Format switch
        {
            "Number" => $"{value:N}",
            "RoundedNumber" => $"{value:N0}",
            "Euros" => $"€{value:N2}",
            "Percent" => $"{value:N}%",
            _ => $"{value}",
        };
    }

    private IEnumerable<ScoreViewModel> GetScores(ScoreboardConfig scoreboardConfig)
    {
        var scoreboard = scoreboardService.GetScoreboardView(scoreboards, scoreboardConfig, userFilter);

        // Ranks are shown one-based, and scores are scaled by Multiplier before formatting; a
        // Fraction of 0.25 shows as "25.00%".
        var scoreViewModels = scoreboard.Scores
            .Select(x => new ScoreViewModel(
                isTotal: false,
                rank: $"{x.Rank + 1}",
                name: x.UserScore.Username,
                score: FormatValue(scoreboardConfig, x.UserScore.Score * scoreboardConfig.Multiplier),
                percentageOfTotal: $"{x.UserScore.Fraction * 100d:N}%"));

        if (!scoreboardConfig.SuppressTotal)
        {
            // The total row goes first and always reads 100%.
            scoreViewModels = scoreViewModels
                .Prepend(new ScoreViewModel(
                    isTotal: true,
                    rank: "",
                    name: "Total",
                    score: FormatValue(scoreboardConfig, scoreboard.Total * scoreboardConfig.Multiplier),
                    percentageOfTotal: $"{100d:N}%"));
        }

        return scoreViewModels;
    }

    private readonly struct ScoreViewModel
    {
        public readonly bool IsTotal;
        public readonly string Rank;
        public readonly string Name;
        public readonly string Score;
        public readonly string PercentageOfTotal;

        public ScoreViewModel(
            bool isTotal,
            string rank,
            string name,
            string score,
            string percentageOfTotal)
        {
            IsTotal = isTotal;
            Rank = rank;
            Name = name;
            Score = score;
            PercentageOfTotal = percentageOfTotal;
        }
    }
}
