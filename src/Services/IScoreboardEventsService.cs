/*
 * Contract for loading scoreboard events asynchronously by an id string.
 */
using EcoTormeVelScoreboard.Frontend.Models;

namespace EcoTormeVelScoreboard.Frontend.Services;

public interface IScoreboardEventsService
{
    Task<ScoreboardEventsModel> FetchEvents(string id);
}
