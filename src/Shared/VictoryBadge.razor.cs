/*
 * Renders a victory badge as a MudBlazor tooltip built directly with RenderTreeBuilder. The
 * visible trigger is an icon that takes IconColor only when the victory is achieved. The tooltip
 * shows the name, an achieved or not achieved status line, a numbered list of conditions and a
 * list of rewards. BuildTooltip calls two static helpers, each given a base sequence number to
 * offset from, so every call site reserves its own block of numbers. VictoryDetails must be set
 * before rendering, because it is dereferenced without a null check.
 */
using System.Linq;
using EcoTormeVelScoreboard.Frontend.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace EcoTormeVelScoreboard.Frontend.Shared;
public class VictoryBadge : ComponentBase
{
    /// <summary>
    /// SVG path markup, passed as the MudIcon Icon string for the status line in the tooltip.
    /// </summary>
    private const string DoneIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M9 16.2L4.8 12l-1.4 1.4L9 19 21 7l-1.4-1.4L9 16.2z\"/>";
    private const string ErrorIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm1 15h-2v-2h2v2zm0-4h-2V7h2v6z\"/>";

    [Parameter] public string? Name { get; set; }
    [Parameter] public string? Icon { get; set; }
    [Parameter] public Color IconColor { get; set; }
    [Parameter] public VictoryDetails? VictoryDetails { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTooltip>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudIcon>(2);
            content.AddAttribute(3, "Icon", Icon);
            // A victory that is not achieved shows the icon in Color.Default, so IconColor marks
            // only achieved badges.
            content.AddAttribute(4, "Color", VictoryDetails!.Achieved ? IconColor : Color.Default);
            content.CloseComponent();
        }));
        builder.AddAttribute(5, "TooltipContent", (RenderFragment)BuildTooltip);
        builder.CloseComponent();
    }

    private void BuildTooltip(RenderTreeBuilder tooltip)
    {
        // Each BuildIconLine call uses sequence through sequence+9, so the bases 6, 16 and 26
        // occupy 6–15, 16–25 and 26–35 without overlapping.
        BuildIconLine(tooltip, 6, Icon, Typo.h6, Name);

        // The two branches get different base numbers, so the achieved and not-achieved lines are
        // treated as different content when they are compared.
        if (VictoryDetails!.Achieved)
        {
            BuildIconLine(tooltip, 16, DoneIcon, Typo.button, "achieved");
        }
        else
        {
            BuildIconLine(tooltip, 26, ErrorIcon, Typo.button, "not achieved");
        }

        BuildHeading(tooltip, 36, "Conditions:");
        tooltip.OpenComponent<MudList<string>>(41);
        tooltip.AddAttribute(42, "Dense", true);
        tooltip.AddAttribute(43, "ChildContent", (RenderFragment)(list =>
        {
            // The numbers start at one: conditions ["A", "B"] render as "1. A" and "2. B".
            var numbered = VictoryDetails.Conditions.Select((text, i) => (Text: text, Number: i + 1));
            foreach (var (condition, number) in numbered)
            {
                // Every item in the loop reuses sequence 44, as repeated output does, so items are
                // matched by their position.
                list.OpenComponent<MudListItem<string>>(44);
                list.AddAttribute(45, "Text", $"{number}. {condition}");
                list.CloseComponent();
            }
        }));
        tooltip.CloseComponent();

        // The heading takes 47–50 and the list starts at 52, above the conditions block, which
        // ends at 45.
        BuildHeading(tooltip, 47, "Rewards (for next cycle):");
        tooltip.OpenComponent<MudList<string>>(52);
        tooltip.AddAttribute(53, "Dense", true);
        tooltip.AddAttribute(54, "ChildContent", (RenderFragment)(list =>
        {
            foreach (string reward in VictoryDetails.Rewards)
            {
                list.OpenComponent<MudListItem<string>>(55);
                list.AddAttribute(56, "Text", reward);
                list.CloseComponent();
            }
        }));
        tooltip.CloseComponent();
    }

    /// <summary>
    /// Lays out a row of an icon followed by text in the given Typo, with sequence numbers drawn
    /// from sequence to sequence+9.
    /// </summary>
    private static void BuildIconLine(RenderTreeBuilder builder, int sequence, string? icon, Typo typo, string? text)
    {
        builder.OpenComponent<MudStack>(sequence);
        builder.AddAttribute(sequence + 1, "Row", true);
        builder.AddAttribute(sequence + 2, "ChildContent", (RenderFragment)(row =>
        {
            row.OpenComponent<MudIcon>(sequence + 3);
            row.AddAttribute(sequence + 4, "Icon", icon);
            row.CloseComponent();
            row.OpenComponent<MudText>(sequence + 6);
            row.AddAttribute(sequence + 7, "Typo", typo);
            row.AddAttribute(sequence + 8, "ChildContent", (RenderFragment)(label => label.AddContent(sequence + 9, text)));
            row.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Uses sequence to sequence+3, which the callers leave free before their following list.
    /// </summary>
    private static void BuildHeading(RenderTreeBuilder builder, int sequence, string text)
    {
        builder.OpenComponent<MudText>(sequence);
        builder.AddAttribute(sequence + 1, "Typo", Typo.body2);
        builder.AddAttribute(sequence + 2, "ChildContent", (RenderFragment)(label => label.AddContent(sequence + 3, text)));
        builder.CloseComponent();
    }
}
