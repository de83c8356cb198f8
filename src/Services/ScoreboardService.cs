/*
 * Fetches a period's stat boards and merges them into one view per configured board. Each signed
 * stat term scales a board's total and its scores. Per-user scores are then summed, ranked,
 * optionally cut to the first Max places and filtered by name.
 */
using EcoTormeVelScoreboard.Frontend.Models;
using System.Net.Http.Json;

namespace EcoTormeVelScoreboard.Frontend.Services;

public class ScoreboardService : IScoreboardService
{
    private readonly HttpClient httpClient;

    public ScoreboardService(HttpClient httpClient)
    {
        this.httpClient = httpClient;
    }

    public async Task<IEnumerable<ScoreboardModel>> FetchScoreboards(string id)
    {
        return await httpClient.GetFromJsonAsync<ScoreboardModel[]>($"data/scores-{id}/scoreboards.json");
    }

    public ScoreboardView GetScoreboardView(IEnumerable<ScoreboardModel> scoreboards, ScoreboardConfig config, string userFilter)
    {
        // Each instruction scales the board of its stat by its factor; a stat no board has adds
        // nothing.
        var scaledBoards = config.ParsedStatInstructions
            .SelectMany(instruction => scoreboards
                .Where(board => board.Name == instruction.StatName)
                .Select(board => (Board: board, instruction.Factor)))
            .ToList();
        // The total is the signed sum of the board totals, not of the user scores: the terms A + B
        // - C with totals 15, 12 and 3 give 24.
        var total = scaledBoards.Sum(x => x.Board.TotalValue * x.Factor);

        // Ranks are taken over the whole board before Max and the filter, so a filtered user keeps
        // their place.
        var scores = scaledBoards
            .SelectMany(x => x.Board.Scores.Select(score => score * x.Factor))
            .GroupBy(score => score.Username)
            .Select(group =>
            {
                // A user found on several boards gets one summed score, and equal scores are then
                // ordered by ordinal username. The fraction is the score's share of the total,
                // with a zero total giving 0 instead of a division by zero.
                var score = group.Sum(x => x.Score);
                return new UserScore { Username = group.Key, Score = score, Fraction = total == 0 ? 0 : score / total };
            })
            .OrderByDescending(score => score.Score)
            .ThenBy(score => score.Username, StringComparer.Ordinal)
            .Select((score, rank) => new RankedUserScore { Rank = rank, UserScore = score });

        // A Max of zero or less keeps every user; the cut comes after ranking, so the kept places
        // keep their ranks.
        if (config.Max > 0)
        {
            scores = scores.Take(config.Max);
        }

        if (!string.IsNullOrEmpty(userFilter))
        {
            scores = scores.Where(x => x.UserScore.Username.Contains(userFilter, StringComparison.OrdinalIgnoreCase));
        }

        return new ScoreboardView { Scores = scores.ToList(), Total = total };
    }
}
