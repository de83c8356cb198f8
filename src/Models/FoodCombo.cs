namespace EcoTormeVelScoreboard.Frontend.Models;

/// <summary>
/// Whole portions of each food in a diet. Foods with no portions are left out.
/// </summary>
public readonly struct FoodCombo
{
    public FoodCombo(IEnumerable<KeyValuePair<FoodItem, int>> quantities)
    {
        Quantities = quantities.Where(pair => pair.Value > 0).ToDictionary(pair => pair.Key, pair => pair.Value);
    }

    public IReadOnlyDictionary<FoodItem, int> Quantities { get; }
}

/// <summary>
/// The diet bonus of a combo: the calorie-weighted average of each nutrient, their sum, the
/// balance and tastiness bonuses as fractions, and the total they give.
/// </summary>
public readonly struct FoodBonusCalculation
{
    public FoodBonusCalculation(float carbs, float protein, float fat, float vitamins, float balanceBonus, float tastinessBonus)
    {
        Carbs = carbs;
        Protein = protein;
        Fat = fat;
        Vitamins = vitamins;
        BalanceBonus = balanceBonus;
        TastinessBonus = tastinessBonus;
    }

    public float Carbs { get; }

    public float Protein { get; }

    public float Fat { get; }

    public float Vitamins { get; }

    public float NutrientTotal => Carbs + Protein + Fat + Vitamins;

    public float BalanceBonus { get; }

    public float TastinessBonus { get; }

    public float Total => NutrientTotal * (1 + BalanceBonus) * (1 + TastinessBonus);
}
