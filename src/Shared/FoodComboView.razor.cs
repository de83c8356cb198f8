using EcoTormeVelScoreboard.Frontend.Models;
using Microsoft.AspNetCore.Components;

namespace EcoTormeVelScoreboard.Frontend.Shared;

/// <summary>
/// Shows a combo's foods in the order of the food data, then its bonus breakdown.
/// </summary>
public partial class FoodComboView
{
    [Parameter]
    public FoodModel FoodModel { get; set; } = null!;

    [Parameter]
    public FoodCombo FoodCombo { get; set; }

    [Parameter]
    public FoodBonusCalculation FoodBonusCalculation { get; set; }
}
