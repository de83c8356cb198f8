using EcoTormeVelScoreboard.Frontend.Models;
using System.Net.Http.Json;

namespace EcoTormeVelScoreboard.Frontend.Services;

public class FoodService : IFoodService
{
    private readonly HttpClient httpClient;

    public FoodService(HttpClient httpClient)
    {
        this.httpClient = httpClient;
    }

    public Task<FoodModel> FetchFoodData()
    {
        return httpClient.GetFromJsonAsync<FoodModel>("data/food.json");
    }

    public IFoodComboGenerator FindBestCombo(ISet<FoodItem> foodItems, IReadOnlyDictionary<FoodItem, float> tastinessBonuses)
    {
        var generator = new FoodComboGenerator(this, foodItems, tastinessBonuses);
        _ = generator.Run();
        return generator;
    }

    /// <summary>
    /// Each nutrient and the tastiness bonus are averaged over the combo weighted by the calories
    /// each food brings. The balance bonus runs from -50%, when a nutrient is missing, to +50%,
    /// when all four are equal. An empty combo gives zeros.
    /// </summary>
    public FoodBonusCalculation GetComboBonus(FoodCombo foodCombo, IReadOnlyDictionary<FoodItem, float> tastinessBonuses)
    {
        var calories = foodCombo.Quantities.Sum(pair => pair.Value * pair.Key.Calories);
        if (calories <= 0)
        {
            return new FoodBonusCalculation();
        }

        float Average(Func<FoodItem, float> value) => foodCombo.Quantities.Sum(pair => pair.Value * pair.Key.Calories * value(pair.Key)) / calories;

        var nutrients = new[] { Average(f => f.Carbs), Average(f => f.Protein), Average(f => f.Fat), Average(f => f.Vitamins) };

        return new FoodBonusCalculation(
            carbs: nutrients[0],
            protein: nutrients[1],
            fat: nutrients[2],
            vitamins: nutrients[3],
            balanceBonus: nutrients.Min() / nutrients.Max() - 0.5f,
            tastinessBonus: Average(f => tastinessBonuses.GetValueOrDefault(f)));
    }
}
