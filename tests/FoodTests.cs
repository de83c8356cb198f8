/*
 * Tests the food calculator page against the site's food data, and the food service's bonus math
 * and combo search on three made-up foods. The page test selects foods by name, runs a search and
 * checks that the saved result returns on a second render. The search test checks event order, and
 * checks that the result beats every small combo and every one-step neighbour.
 */
using Bunit;
using EcoTormeVelScoreboard.Frontend.Models;
using EcoTormeVelScoreboard.Frontend.Pages;
using EcoTormeVelScoreboard.Frontend.Services;
using System.Text.Json;
using Xunit;

namespace EcoTormeVelScoreboard.Frontend.Tests;

public class FoodTests : SiteContext
{
    /// <summary>
    /// Stew has no vitamins and Salad has only vitamins, so together they cover all four nutrients;
    /// any one alone pins the balance bonus at -50%.
    /// </summary>
    private static readonly FoodItem Stew = new FoodItem { InternalName = "Stew", Calories = 600, Carbs = 15, Protein = 3, Fat = 8 };
    private static readonly FoodItem Salad = new FoodItem { InternalName = "Salad", Calories = 400, Vitamins = 20 };
    private static readonly FoodItem Roast = new FoodItem { InternalName = "Roast", Calories = 700, Protein = 15, Fat = 7, Vitamins = 2 };

    private readonly FoodService foodService = new FoodService(new HttpClient());

    [Fact]
    public void PageFindsACombinationOfTheSelectedFoodsAndRestoresItAfterAReload()
    {
        var page = Render<FoodCalculator>();
        // The table comes from the data files, and the search button is disabled before any food
        // is selected.
        page.WaitForAssertion(() => Assert.Equal(10, page.FindAll("tbody tr").Count));
        Assert.True(FindButton(page).HasAttribute("disabled"));

        foreach (var name in new[] { "Bread", "Roast Fish", "Berry Salad" })
        {
            // The second column holds the display name; changing its row's checkbox selects the
            // food.
            page.FindAll("tbody tr").Single(row => row.QuerySelectorAll("td")[1].TextContent == name).QuerySelector("input[type=checkbox]")!.Change(true);
        }
        page.WaitForAssertion(() => Assert.Contains("Selected: Bread, Roast Fish, Berry Salad", page.Markup));
        FindButton(page).Click();

        // The search can run long, so this wait allows 60 seconds; the button text returns to Find
        // New Combo when it ends.
        page.WaitForAssertion(() => Assert.Equal("Find New Combo", FindButton(page).TextContent), TimeSpan.FromSeconds(60));
        var combo = ComboLines(page);
        Assert.NotEmpty(combo);
        Assert.All(combo, line => Assert.Matches(@"^\d+ (Bread|Roast Fish|Berry Salad)", line));

        // The page renders the finished search before it saves the combo; the save runs on the
        // renderer's dispatcher, so the invocations are read there.
        IReadOnlyList<object?> Saved() => page.InvokeAsync(() => JSInterop.Invocations["localStorage.setItem"].Last().Arguments).Result;
        JsonDocument Json() => JsonDocument.Parse((string)Saved()[1]!);
        // Polls for up to ten seconds until the latest saved JSON holds BestComboQuantities as an
        // object.
        Assert.True(SpinWait.SpinUntil(() => Json().RootElement.GetProperty("BestComboQuantities").ValueKind == JsonValueKind.Object, TimeSpan.FromSeconds(10)));
        var saved = Saved();
        Assert.Equal("food", saved[0]);
        using var json = Json();
        Assert.Equal(3, json.RootElement.GetProperty("SelectedFoods").GetArrayLength());
        Assert.Equal(combo.Length, json.RootElement.GetProperty("BestComboQuantities").EnumerateObject().Count());

        // Returning the saved string from getItem for the key food lets a fresh render load the
        // same state, and its combo lines must match exactly.
        JSInterop.Setup<string>("localStorage.getItem", "food").SetResult((string)saved[1]!);
        var reloaded = Render<FoodCalculator>();
        reloaded.WaitForAssertion(() => Assert.Equal(combo, ComboLines(reloaded)));
        Assert.Contains("Selected: Bread, Roast Fish, Berry Salad", reloaded.Markup);
    }

    [Fact]
    public void PageLoadsWithoutASavedCombinationThatNamesARemovedFood()
    {
        // The saved combo names an item absent from the food data; the page must still load, keep
        // the Bread selection and show no combo.
        JSInterop.Setup<string>("localStorage.getItem", "food").SetResult("""{"BestComboQuantities":{"BreadItem":2,"RemovedPieItem":3},"SelectedFoods":["BreadItem"]}""");

        var page = Render<FoodCalculator>();

        page.WaitForAssertion(() => Assert.Contains("Selected: Bread", page.Markup));
        Assert.Empty(ComboLines(page));
    }

    [Fact]
    public void BonusAveragesNutrientsAndTasteByCalories()
    {
        // Calories are 2·600 + 400 = 1600, so carbs are 1200·15/1600 = 11.25 and vitamins
        // 400·20/1600 = 5. Protein 2.25 over carbs 11.25 is 0.2, giving a balance of -0.3 and a
        // total of 24.5·0.7 = 17.15. Salad's 0.3 taste, weighted by 400/1600, gives 0.075.
        var combo = new FoodCombo(new Dictionary<FoodItem, int> { [Stew] = 2, [Salad] = 1 });

        var plain = foodService.GetComboBonus(combo, new Dictionary<FoodItem, float>());
        var tasty = foodService.GetComboBonus(combo, new Dictionary<FoodItem, float> { [Salad] = 0.3f });
        var empty = foodService.GetComboBonus(new FoodCombo(new Dictionary<FoodItem, int>()), new Dictionary<FoodItem, float>());

        Assert.Equal((11.25f, 2.25f, 6f, 5f, 24.5f), (plain.Carbs, plain.Protein, plain.Fat, plain.Vitamins, plain.NutrientTotal));
        Assert.Equal(-0.3f, plain.BalanceBonus, 5);
        Assert.Equal(17.15f, plain.Total, 4);
        Assert.Equal(0.075f, tasty.TastinessBonus, 5);
        Assert.Equal(17.15f * 1.075f, tasty.Total, 4);
        Assert.Equal(0f, empty.Total);
    }

    [Fact]
    public async Task SearchBeatsEverySmallComboAndReportsInOrder()
    {
        var foods = new[] { Stew, Salad, Roast };
        var taste = new Dictionary<FoodItem, float> { [Roast] = 0.2f };
        var events = new List<string>();
        var done = new TaskCompletionSource();

        // Handlers are attached after FindBestCombo returns; the generator yields before raising
        // anything, so no event is missed.
        var generator = foodService.FindBestCombo(foods.ToHashSet(), taste);
        generator.OnNewCombo += (_, _) => events.Add("combo");
        generator.OnComplete += () =>
        {
            events.Add("complete");
            done.SetResult();
        };
        await done.Task.WaitAsync(TimeSpan.FromSeconds(10));

        Assert.True(generator.IsComplete);
        Assert.Equal("complete", events.Single(e => e != "combo"));
        Assert.Equal("complete", events.Last());
        Assert.Contains("combo", events);

        var best = generator.BestBonus.Total;
        Assert.Equal(foodService.GetComboBonus(generator.BestCombo, taste).Total, best);
        // These are the 27 combos of zero to two portions of each food, read as base-3 digits: n =
        // 14 gives 2, 1, 1.
        foreach (var quantities in Enumerable.Range(0, 27).Select(n => new[] { n % 3, n / 3 % 3, n / 9 }))
        {
            var combo = new FoodCombo(foods.Zip(quantities, (food, quantity) => new KeyValuePair<FoodItem, int>(food, quantity)));
            Assert.True(foodService.GetComboBonus(combo, taste).Total <= best + 1e-3f);
        }
        foreach (var food in foods)
        {
            foreach (var step in new[] { 1, -1 })
            {
                // Each neighbour has one portion more or fewer of one food; a quantity that drops
                // below one is left out by FoodCombo.
                var neighbour = new FoodCombo(foods.Select(f => new KeyValuePair<FoodItem, int>(f, generator.BestCombo.Quantities.GetValueOrDefault(f) + (f == food ? step : 0))));
                Assert.True(foodService.GetComboBonus(neighbour, taste).Total <= best + 1e-3f);
            }
        }
    }

    /// <summary>
    /// The button is matched by either text, since it reads Searching... while a search runs.
    /// </summary>
    private static AngleSharp.Dom.IElement FindButton(IRenderedComponent<FoodCalculator> page) =>
        page.FindAll("button").First(button => button.TextContent is "Find New Combo" or "Searching...");

    private static string[] ComboLines(IRenderedComponent<FoodCalculator> page) =>
        page.FindAll(".mud-paper .mud-list-item").Select(item => item.TextContent.Trim()).ToArray();
}
