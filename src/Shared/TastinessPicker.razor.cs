using Microsoft.AspNetCore.Components;

namespace EcoTormeVelScoreboard.Frontend.Shared;

/// <summary>
/// Picks one of the seven taste levels; 4, Ok, is neutral.
/// </summary>
public partial class TastinessPicker
{
    private static readonly (int Level, string Name)[] Levels =
    {
        (1, "Worst"),
        (2, "Horrible"),
        (3, "Bad"),
        (4, "Ok"),
        (5, "Good"),
        (6, "Delicious"),
        (7, "Favorite"),
    };

    [Parameter]
    public int TastinessLevel { get; set; }

    [Parameter]
    public EventCallback<int> TastinessLevelChanged { get; set; }
}
