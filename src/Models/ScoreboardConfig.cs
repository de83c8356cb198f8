/*
 * Describes one scoreboard view and turns its stat expression into signed instructions. StatName
 * may combine several stats with plus and minus signs, and SubtractStatName names one more stat to
 * take away. ParsedStatInstructions splits the expression the first time it is read and keeps the
 * result.
 */
using System.Text.RegularExpressions;

namespace EcoTormeVelScoreboard.Frontend.Models;

public class ScoreboardConfig
{
    /// <summary>
    /// Matches each single plus or minus character, so a hyphen inside a stat name also splits it.
    /// </summary>
    private static readonly Regex rgOperator = new Regex(@"\+|-");

    private StatInstruction[] parsedStatInstructions;

    public string Description { get; set; }

    public string StatName { get; set; }

    /// <summary>
    /// Parsed once, on the first read; later changes to StatName or SubtractStatName do not change
    /// the cached array.
    /// </summary>
    public IEnumerable<StatInstruction> ParsedStatInstructions
    {
        get
        {
            if (this.parsedStatInstructions == null)
            {
                this.parsedStatInstructions = this.ParseStatInstructions().ToArray();
            }

            return this.parsedStatInstructions;
        }
    }

    public string SubtractStatName { get; set; }

    /// <summary>
    /// Label text only: it shows SubtractStatName after StatName, but any signs inside StatName are
    /// left as written.
    /// </summary>
    public string StatDescription
    {
        get
        {
            if (!string.IsNullOrEmpty(SubtractStatName))
            {
                return $"{StatName} - {SubtractStatName}";
            }
            else
            {
                return StatName;
            }
        }
    }

    public double Multiplier { get; set; }

    public string Unit { get; set; }

    public string Format { get; set; }

    public int Max { get; set; }

    public bool SuppressTotal { get; set; }

    /// <summary>
    /// Example: "A + B - C" gives A with +1, B with +1 and C with -1, then SubtractStatName, if
    /// set, with -1. A name with no operators gives one +1 entry.
    /// </summary>
    private IEnumerable<StatInstruction> ParseStatInstructions()
    {
        var matches = rgOperator.Matches(StatName);
        var startIndex = 0;
        var @operator = string.Empty;

        for (int i = 0; i < matches.Count; i++)
        {
            var match = matches[i];

            // Takes the text between the previous operator and this one; it is trimmed when the
            // instruction is built.
            var statName = StatName.Substring(startIndex, match.Index - startIndex);

            // The sign for each piece comes from the operator before it; the first piece has none,
            // so it counts as +1.
            if (@operator == "+" || string.IsNullOrEmpty(@operator))
            {
                yield return new StatInstruction(statName.Trim(), 1);
            }
            else if (@operator == "-")
            {
                yield return new StatInstruction(statName.Trim(), -1);
            }

            // Remembers this operator for the next piece and moves the start past it.
            @operator = match.Value;
            startIndex = match.Index + match.Length;
        }

        // Adds the text after the last operator; if StatName ends with an operator, no empty entry
        // is made.
        if (startIndex < StatName.Length)
        {
            var statName = StatName.Substring(startIndex, StatName.Length - startIndex);

            if (@operator == "+" || string.IsNullOrEmpty(@operator))
            {
                yield return new StatInstruction(statName.Trim(), 1);
            }
            else if (@operator == "-")
            {
                yield return new StatInstruction(statName.Trim(), -1);
            }
        }

        // The separate subtract stat always comes last and always has sign -1.
        if (!string.IsNullOrEmpty(SubtractStatName))
        {
            yield return new StatInstruction(SubtractStatName.Trim(), -1);
        }
    }
}
