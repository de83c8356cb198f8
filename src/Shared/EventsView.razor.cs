using EcoTormeVelScoreboard.Frontend.Models;
using Microsoft.AspNetCore.Components;

namespace EcoTormeVelScoreboard.Frontend.Shared;

public partial class EventsView
{
    [Parameter]
    public IEnumerable<ScoreboardEventModel> Events { get; set; } = Enumerable.Empty<ScoreboardEventModel>();

    /// <summary>
    /// Timestamps are seconds since the cycle began, shown as the cycle's day and time: 98100
    /// gives "Day 2, 03:15".
    /// </summary>
    private static string FormatTimestamp(double timestamp)
    {
        var time = TimeSpan.FromSeconds(timestamp);
        return $"Day {time.Days + 1}, {time:hh\\:mm}";
    }
}
