/*
 * Plain data classes that carry each food's display names and its calorie, carb, vitamin, protein
 * and fat values, with FoodModel wrapping the whole collection.
 */
namespace EcoTormeVelScoreboard.Frontend.Models;

public class FoodItem
{
    public string InternalName { get; set; }

    public string Name { get; set; }

    public string NamePlural { get; set; }

    public float Calories { get; set; }

    public float Carbs { get; set; }

    public float Vitamins { get; set; }

    public float Protein { get; set; }

    public float Fat { get; set; }
}

public class FoodModel
{
    public IEnumerable<FoodItem> FoodItems { get; set; }
}
