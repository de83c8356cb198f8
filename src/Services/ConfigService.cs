/*
 * Loads a period's config as JSON through the given HttpClient; for example, id 3 reads
 * data/scores-3/config.json.
 */
using EcoTormeVelScoreboard.Frontend.Models;
using System.Net.Http.Json;

namespace EcoTormeVelScoreboard.Frontend.Services;

public class ConfigService : IConfigService
{
    private readonly HttpClient httpClient;

    public ConfigService(HttpClient httpClient)
    {
        this.httpClient = httpClient;
    }

    public Task<ConfigModel> FetchConfig(string id)
    {
        return httpClient.GetFromJsonAsync<ConfigModel>($"data/scores-{id}/config.json");
    }
}
