namespace EcoTormeVelScoreboard.Frontend.Models;

/// <summary>
/// One board combined from its stats: the ranked scores it shows and the combined total.
/// </summary>
public class ScoreboardView
{
    public IEnumerable<RankedUserScore> Scores { get; set; } = Enumerable.Empty<RankedUserScore>();

    public double Total { get; set; }
}

/// <summary>
/// A user's combined score with its 0-based place on the whole board.
/// </summary>
public class RankedUserScore
{
    public int Rank { get; set; }

    public UserScore UserScore { get; set; }
}
