/*
 * Contract for a running search for the best food combo. It reports each new combo with its bonus,
 * each iteration count and completion through events, and it exposes the best result found so far.
 */
using EcoTormeVelScoreboard.Frontend.Models;

namespace EcoTormeVelScoreboard.Frontend.Services;

public interface IFoodComboGenerator
{
    event Action<FoodCombo, FoodBonusCalculation>? OnNewCombo;

    event Action<int>? OnNewIteration;

    event Action? OnComplete;

    bool IsComplete { get; }

    int Iterations { get; }

    FoodCombo BestCombo { get; }

    FoodBonusCalculation BestBonus { get; }
}
