/*
 * Records, for five victory types, whether each was achieved, with its conditions and rewards as
 * text lists.
 */
namespace EcoTormeVelScoreboard.Frontend.Models;

public class VictoryDetails
{
    public bool Achieved { get; set; }

    public IEnumerable<string> Conditions { get; set; } = Enumerable.Empty<string>();

    public IEnumerable<string> Rewards { get; set; } = Enumerable.Empty<string>();
}

/// <summary>
/// Each type has its own VictoryDetails, and any of them may be null.
/// </summary>
public class Victories
{
    public VictoryDetails Domination { get; set; }
    public VictoryDetails Science { get; set; }
    public VictoryDetails Diplomatic { get; set; }
    public VictoryDetails Religion { get; set; }
    public VictoryDetails Culture { get; set; }
}
