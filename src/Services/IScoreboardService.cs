/*
 * Contract for loading the scoreboards for an id and building a view from them using a config and
 * a user filter.
 */
using EcoTormeVelScoreboard.Frontend.Models;

namespace EcoTormeVelScoreboard.Frontend.Services;

public interface IScoreboardService
{
    Task<IEnumerable<ScoreboardModel>> FetchScoreboards(string id);

    ScoreboardView GetScoreboardView(IEnumerable<ScoreboardModel> scoreboards, ScoreboardConfig config, string userFilter);
}
