namespace EcoTormeVelScoreboard.Frontend.Models;

/// <summary>
/// The configuration of one period's scoreboard page: its boards in display order and whether an
/// event log exists.
/// </summary>
public class ConfigModel
{
    public IEnumerable<ScoreboardConfig> Scoreboards { get; set; } = Enumerable.Empty<ScoreboardConfig>();

    public bool HasEvents { get; set; }
}
