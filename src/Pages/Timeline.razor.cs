/*
 * Loads the timeline once when the page initializes, through the injected timeline service. It
 * gives the markup two static helpers: one formats dates and one turns an entry's victories into
 * badges. The timeline field stays null until that fetch completes.
 */
using EcoTormeVelScoreboard.Frontend.Models;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace EcoTormeVelScoreboard.Frontend.Pages;

[Route("/")]
public partial class Timeline
{
    private TimelineModel? timeline;

    protected async override Task OnInitializedAsync()
    {
        timeline = await timelineService.FetchTimeline();
    }

    /// <summary>
    /// A null date gives an empty string; otherwise the format gives the day without a leading
    /// zero, the full month name in the current culture, and the four-digit year.
    /// </summary>
    private static string FormatDate(DateOnly? date) => date?.ToString("d MMMM yyyy") ?? "";

    /// <summary>
    /// One badge for each victory type the entry records, in a fixed order; a type that is null is
    /// left out.
    /// </summary>
    private static IEnumerable<(string Name, string Icon, Color Color, VictoryDetails Details)> GetVictoryBadges(Victories? victories)
    {
        // An entry without victories yields no badges rather than failing.
        if (victories == null)
        {
            return Enumerable.Empty<(string, string, Color, VictoryDetails)>();
        }

        return new[]
        {
            ("Domination", Icons.Material.Filled.Shield, Color.Error, victories.Domination),
            ("Science", Icons.Material.Filled.Science, Color.Info, victories.Science),
            ("Diplomatic", Icons.Material.Filled.Handshake, Color.Success, victories.Diplomatic),
            ("Religion", Icons.Material.Filled.Church, Color.Warning, victories.Religion),
            ("Culture", Icons.Material.Filled.TheaterComedy, Color.Secondary, victories.Culture),
        }.Where(badge => badge.Item4 != null);
    }
}
