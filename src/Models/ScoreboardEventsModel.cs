/*
 * Holds a list of scoreboard events, each with a numeric timestamp, a type string and a
 * description.
 */
namespace EcoTormeVelScoreboard.Frontend.Models;

public class ScoreboardEventsModel
{
    public IEnumerable<ScoreboardEventModel> Events { get; set; }
}

public class ScoreboardEventModel
{
    public double Timestamp { get; set; }

    public string Type { get; set; }

    public string Description { get; set; }
}
