/*
 * Fetches the timeline from data/timeline.json, relative to the client's base address, and
 * deserializes it into a TimelineModel.
 */
using EcoTormeVelScoreboard.Frontend.Models;
using System.Net.Http.Json;

namespace EcoTormeVelScoreboard.Frontend.Services;

public class TimelineService : ITimelineService
{
    private readonly HttpClient httpClient;

    public TimelineService(HttpClient httpClient)
    {
        this.httpClient = httpClient;
    }

    public Task<TimelineModel> FetchTimeline()
    {
        return httpClient.GetFromJsonAsync<TimelineModel>("data/timeline.json");
    }
}
