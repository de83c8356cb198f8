/*
 * Describes timeline entries and the list that holds them. Start and end dates are stored in JSON
 * as text in the form day/month/year. Typed DateOnly properties read and write that text and are
 * themselves left out of JSON. Each entry may also carry notable events, a victory flag, details
 * for each victory type and a flag for whether it has a scoreboard.
 */
using System.Text.Json.Serialization;

namespace EcoTormeVelScoreboard.Frontend.Models;

public class TimelineEntry
{
    public string Id { get; set; }

    public string Title { get; set; } = string.Empty;

    /// <summary>
    /// The raw text goes into JSON under the name "StartDate", while the typed property below is
    /// ignored.
    /// </summary>
    [JsonPropertyName("StartDate")]
    public string StartDateRaw { get; set; } = string.Empty;

    [JsonIgnore]
    public DateOnly? StartDate 
    { 
        // Null or empty text gives null. Otherwise the text is split on '/' and read as day,
        // month, then year; text without three numeric parts makes this getter throw.
        get
        {
            if(string.IsNullOrEmpty(StartDateRaw))
            {
                return null;
            }

            var split = StartDateRaw.Split('/');
            return new DateOnly(int.Parse(split[2]), int.Parse(split[1]), int.Parse(split[0]));
        }
        set
        {
            // Writes day/month/year without zero padding, and clearing the value sets the raw text
            // to null.
            StartDateRaw = value.HasValue ? $"{value.Value.Day}/{value.Value.Month}/{value.Value.Year}" : null;
        }
    }

    /// <summary>
    /// Same text form and parsing rules as the start date.
    /// </summary>
    [JsonPropertyName("EndDate")]
    public string EndDateRaw { get; set; } = string.Empty;

    [JsonIgnore]
    public DateOnly? EndDate
    {
        get
        {
            if (string.IsNullOrEmpty(EndDateRaw))
            {
                return null;
            }

            var split = EndDateRaw.Split('/');
            return new DateOnly(int.Parse(split[2]), int.Parse(split[1]), int.Parse(split[0]));
        }
        set
        {
            EndDateRaw = value.HasValue ? $"{value.Value.Day}/{value.Value.Month}/{value.Value.Year}" : null;
        }
    }

    public string Subtext { get; set; } = string.Empty;

    public IEnumerable<string> NotableEvents { get; set; } = Enumerable.Empty<string>();

    /// <summary>
    /// Nullable, so an entry can be a win, a loss or neither.
    /// </summary>
    public bool? Victory { get; set; }

    public Victories Victories { get; set; }

    public bool HasScoreboard { get; set; }
}

public class TimelineModel
{
    public IEnumerable<TimelineEntry> TimelineEntries { get; set; } = Enumerable.Empty<TimelineEntry>();
}
