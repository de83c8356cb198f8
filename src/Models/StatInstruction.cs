namespace EcoTormeVelScoreboard.Frontend.Models;

/// <summary>
/// One signed term of a scoreboard's StatName: the stat to read and the factor, 1 or -1, that its
/// scores are multiplied by.
/// </summary>
public readonly struct StatInstruction
{
    public StatInstruction(string statName, double factor)
    {
        StatName = statName;
        Factor = factor;
    }

    public string StatName { get; }

    public double Factor { get; }
}
