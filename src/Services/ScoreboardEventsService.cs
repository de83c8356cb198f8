/*
 * Fetches one period's event log from data/scores-{id}/events.json, relative to the client's base
 * address; the id goes into the path as it stands.
 */
using EcoTormeVelScoreboard.Frontend.Models;
using System.Net.Http.Json;

namespace EcoTormeVelScoreboard.Frontend.Services;

public class ScoreboardEventsService : IScoreboardEventsService
{
    private readonly HttpClient httpClient;

    public ScoreboardEventsService(HttpClient httpClient)
    {
        this.httpClient = httpClient;
    }

    public Task<ScoreboardEventsModel> FetchEvents(string id)
    {
        return httpClient.GetFromJsonAsync<ScoreboardEventsModel>($"data/scores-{id}/events.json");
    }
}
