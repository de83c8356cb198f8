/*
 * Holds named scoreboards with a total value and the score and fraction for each user.
 */
namespace EcoTormeVelScoreboard.Frontend.Models;

public class ScoreboardModel
{
    public string Name { get; set; }

    public double TotalValue { get; set; }

    public IEnumerable<UserScore> Scores { get; set; }
}

public class UserScore
{
    public string Username { get; set; }

    public double Score { get; set; }

    public double Fraction { get; set; }

    /// <summary>
    /// Scales only Score and keeps Fraction, returning a new object instead of changing the left
    /// side.
    /// </summary>
    public static UserScore operator *(UserScore lhs, double rhs) => new UserScore { Username = lhs.Username, Score = lhs.Score * rhs, Fraction = lhs.Fraction };
}
