using EcoTormeVelScoreboard.Frontend.Models;

namespace EcoTormeVelScoreboard.Frontend.Services;

/// <summary>
/// Climbs from one portion of each food to the combo with the highest total: each iteration takes
/// the step that raises the total most, one portion more or less of a food or one portion moved
/// from one food to another, until no step raises it.
/// </summary>
public class FoodComboGenerator : IFoodComboGenerator
{
    private const int MaxIterations = 500;

    /// <summary>
    /// The total depends only on the ratio of portions, so a step must gain more than rounding to
    /// count, or the search would keep scaling the same ratio up.
    /// </summary>
    private const float MinGain = 1e-4f;

    private readonly IFoodService foodService;
    private readonly IReadOnlyDictionary<FoodItem, float> tastinessBonuses;
    private readonly IReadOnlyList<FoodItem> foodItems;
    private readonly IReadOnlyList<Gradients> steps;

    public FoodComboGenerator(IFoodService foodService, IEnumerable<FoodItem> foodItems, IReadOnlyDictionary<FoodItem, float> tastinessBonuses)
    {
        this.foodService = foodService;
        this.foodItems = foodItems.ToList();
        this.tastinessBonuses = tastinessBonuses;

        steps = this.foodItems.Select(food => new Gradients { [food] = 1f })
            .Concat(this.foodItems.Select(food => new Gradients { [food] = -1f }))
            .Concat(this.foodItems.SelectMany(to => this.foodItems
                .Where(from => from != to)
                .Select(from => new Gradients { [to] = 1f, [from] = -1f })))
            .ToList();
    }

    public event Action<FoodCombo, FoodBonusCalculation>? OnNewCombo;

    public event Action<int>? OnNewIteration;

    public event Action? OnComplete;

    public bool IsComplete { get; private set; }

    public int Iterations { get; private set; }

    public FoodCombo BestCombo { get; private set; }

    public FoodBonusCalculation BestBonus { get; private set; }

    /// <summary>
    /// Yields first, so the caller subscribes before anything is raised, and again after every
    /// iteration, on the caller's synchronization context, so its handlers can render in between.
    /// </summary>
    internal async Task Run()
    {
        await Task.Yield();

        var current = new FoodCombo(foodItems.Select(food => new KeyValuePair<FoodItem, int>(food, 1)));
        var currentBonus = foodService.GetComboBonus(current, tastinessBonuses);
        SetBest(current, currentBonus);

        while (Iterations < MaxIterations)
        {
            Iterations++;
            OnNewIteration?.Invoke(Iterations);

            var position = new Gradients(current);
            var improved = false;
            foreach (var step in steps)
            {
                var next = position + step;
                if (next.Any(pair => pair.Value < 0))
                {
                    continue;
                }

                var combo = new FoodCombo(next.Select(pair => new KeyValuePair<FoodItem, int>(pair.Key, (int)MathF.Round(pair.Value))));
                var bonus = foodService.GetComboBonus(combo, tastinessBonuses);
                if (bonus.Total > currentBonus.Total + MinGain)
                {
                    (current, currentBonus, improved) = (combo, bonus, true);
                }
            }

            if (!improved)
            {
                break;
            }

            SetBest(current, currentBonus);
            await Task.Yield();
        }

        IsComplete = true;
        OnComplete?.Invoke();
    }

    private void SetBest(FoodCombo combo, FoodBonusCalculation bonus)
    {
        BestCombo = combo;
        BestBonus = bonus;
        OnNewCombo?.Invoke(combo, bonus);
    }
}
