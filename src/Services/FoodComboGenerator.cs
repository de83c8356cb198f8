using EcoTormeVelScoreboard.Frontend.Models;

namespace EcoTormeVelScoreboard.Frontend.Services;

/// <summary>
/// Searches whole-portion combos of the given foods for the highest total. It grows combos one
/// portion at a time, keeping the best few of each size, then climbs from the best one by one
/// portion more or less of a food until no such step raises the total.
/// </summary>
public class FoodComboGenerator : IFoodComboGenerator
{
    /// <summary>
    /// How many combos of each size are grown further.
    /// </summary>
    private const int BeamWidth = 10;

    /// <summary>
    /// The largest combo grown, in portions; the total depends only on the ratio of portions, so
    /// larger combos only refine it.
    /// </summary>
    private const int MaxPortions = 24;

    private const int MaxIterations = 200;

    /// <summary>
    /// A step must gain more than rounding to count, or equal ratios of different sizes would
    /// replace each other.
    /// </summary>
    private const float MinGain = 1e-4f;

    private readonly IFoodService foodService;
    private readonly IReadOnlyList<FoodItem> foodItems;
    private readonly IReadOnlyDictionary<FoodItem, float> tastinessBonuses;

    /// <summary>
    /// One portion more of each food.
    /// </summary>
    private readonly IReadOnlyList<Gradients> additions;

    public FoodComboGenerator(IFoodService foodService, IEnumerable<FoodItem> foodItems, IReadOnlyDictionary<FoodItem, float> tastinessBonuses)
    {
        this.foodService = foodService;
        this.foodItems = foodItems.ToList();
        this.tastinessBonuses = tastinessBonuses;
        additions = this.foodItems.Select(food => new Gradients { [food] = 1f }).ToList();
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

        var beam = new[] { new Gradients() };
        while (Iterations < MaxPortions)
        {
            NextIteration();
            var level = beam
                .SelectMany(position => additions.Select(addition => Evaluate(position + addition)))
                .DistinctBy(x => string.Join(",", foodItems.Select(food => x.Position[food])))
                .OrderByDescending(x => x.Bonus.Total)
                .Take(BeamWidth)
                .ToArray();
            Offer(level[0].Combo, level[0].Bonus);
            beam = level.Select(x => x.Position).ToArray();
            await Task.Yield();
        }

        var steps = additions.Concat(additions.Select(addition => addition * -1f)).ToArray();
        while (Iterations < MaxIterations)
        {
            NextIteration();
            var position = new Gradients(BestCombo);
            var neighbour = steps
                .Select(step => position + step)
                .Where(next => next.All(pair => pair.Value >= 0))
                .Select(Evaluate)
                .MaxBy(x => x.Bonus.Total);
            if (!Offer(neighbour.Combo, neighbour.Bonus))
            {
                break;
            }

            await Task.Yield();
        }

        IsComplete = true;
        OnComplete?.Invoke();
    }

    private void NextIteration()
    {
        Iterations++;
        OnNewIteration?.Invoke(Iterations);
    }

    private (Gradients Position, FoodCombo Combo, FoodBonusCalculation Bonus) Evaluate(Gradients position)
    {
        var combo = new FoodCombo(position.Select(pair => new KeyValuePair<FoodItem, int>(pair.Key, (int)MathF.Round(pair.Value))));
        return (position, combo, foodService.GetComboBonus(combo, tastinessBonuses));
    }

    /// <summary>
    /// Takes the combo as the best when it is the first or beats the best so far.
    /// </summary>
    private bool Offer(FoodCombo combo, FoodBonusCalculation bonus)
    {
        if (Iterations > 1 && bonus.Total <= BestBonus.Total + MinGain)
        {
            return false;
        }

        BestCombo = combo;
        BestBonus = bonus;
        OnNewCombo?.Invoke(combo, bonus);
        return true;
    }
}
