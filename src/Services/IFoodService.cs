/*
 * Contract for loading food data, starting a combo search over a set of foods with per-food
 * tastiness bonuses, and computing a single combo's bonus.
 */
using EcoTormeVelScoreboard.Frontend.Models;

namespace EcoTormeVelScoreboard.Frontend.Services;

public interface IFoodService
{
    Task<FoodModel> FetchFoodData();

    IFoodComboGenerator FindBestCombo(ISet<FoodItem> foodItems, IReadOnlyDictionary<FoodItem, float> tastinessBonuses);

    FoodBonusCalculation GetComboBonus(FoodCombo foodCombo, IReadOnlyDictionary<FoodItem, float> tastinessBonuses);
}
