/*
 * Contract for loading a ConfigModel asynchronously by its id string.
 */
using EcoTormeVelScoreboard.Frontend.Models;

namespace EcoTormeVelScoreboard.Frontend.Services;

public interface IConfigService
{
    Task<ConfigModel> FetchConfig(string id);
}
