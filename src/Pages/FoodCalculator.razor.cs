/*
 * Renders a Blazor page where the user picks foods from a table, rates each food's tastiness and
 * asks a food service for the best combination of the picked foods. On init it fetches the food
 * data and builds one view model per food with calories above zero. It also restores the
 * selection, the ratings and the last best combo from the local storage entry under the key
 * "food". Selection changes, rating changes and finished searches write that same entry back. A
 * search runs through a generator from the food service, whose events replace the shown combo and
 * trigger re-rendering.
 */
using Blazored.LocalStorage;
using EcoTormeVelScoreboard.Frontend.Models;
using EcoTormeVelScoreboard.Frontend.Services;
using EcoTormeVelScoreboard.Frontend.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace EcoTormeVelScoreboard.Frontend.Pages;

[Route("/food")]
public class FoodCalculator : ComponentBase
{
	[Inject] ILocalStorageService localStorage { get; set; } = null!;
	[Inject] IFoodService foodService { get; set; } = null!;

	private FoodModel foodModel = null!;
	private LocalStorageData localStorageData = null!;
	/// <summary>
	/// Built once with ToArray in OnInitializedAsync. The view models compare by reference, so
	/// selectedItems, the table rows and the tastiness subscriptions all depend on these being the
	/// same instances on every enumeration.
	/// </summary>
	private IEnumerable<FoodItemViewModel> foodItemViewModels = null!;
	/// <summary>
	/// Assigned directly on load so that restoring does not write back. Later changes go through
	/// SelectedItems so they are persisted.
	/// </summary>
	private HashSet<FoodItemViewModel> selectedItems = null!;
	/// <summary>
	/// Null until the first search; IsSearching treats null as not searching.
	/// </summary>
	private IFoodComboGenerator? comboGenerator;
	private FoodCombo? currentBestCombo = null;
	private FoodBonusCalculation? currentBestComboCalc = null;
	private string? searchString;

	/// <summary>
	/// CSS classes for the nutrient chips and for selected rows, emitted as raw markup ahead of the
	/// grid.
	/// </summary>
	private const string PageStyle =
		"<style>\n" +
		"    .eco-vitamins {\n        background-color: rgb(147, 183, 11) !important\n    }\n\n" +
		"    .eco-carbs {\n        background-color: rgb(222, 71, 18) !important\n    }\n\n" +
		"    .eco-fat {\n        background-color: rgb(231, 190, 24) !important\n    }\n\n" +
		"    .eco-protein {\n        background-color: rgb(231, 157, 0) !important\n    }\n\n" +
		"    .selected {\n        background-color: rgb(210, 255, 210) !important;\n    }\n" +
		"</style>\n\n";

	private const string SearchIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>";

	/// <summary>
	/// Stores the set as a list of InternalName values and saves it; OnInitializedAsync matches
	/// those names back to view models.
	/// </summary>
	private HashSet<FoodItemViewModel> SelectedItems
	{
		get => selectedItems;
		set
		{
			selectedItems = value;
			localStorageData.SelectedFoods = value.Select(f => f.FoodItem.InternalName).ToList();
			SaveLocalData();
		}
	}

	/// <summary>
	/// A null generator yields true through ?? and so false here. A generator counts as searching
	/// until it reports IsComplete.
	/// </summary>
	private bool IsSearching => !(comboGenerator?.IsComplete ?? true);

	private bool HasSelection => selectedItems?.Any() ?? false;

	private class FoodItemViewModel
	{
		public FoodItem FoodItem { get; private set; }
		public event Action<FoodItemViewModel, int>? OnTastinessLevelChanged;

		/// <summary>
		/// Level 4 is neutral: it maps to a bonus of 0 and is never kept in FoodTastiness.
		/// </summary>
		private int tastinessLevel = 4;
		public int TastinessLevel
		{
			get => tastinessLevel;
			set
			{
				// The event fires only on a real change, so setting the same level again triggers
				// no save.
				if (tastinessLevel == value) return;
				tastinessLevel = value;
				OnTastinessLevelChanged?.Invoke(this, value);
			}
		}

		/// <summary>
		/// Used to sort the Nutrients column; for example, 10 carbs, 5 vitamins, 3 protein and 2
		/// fat give 20.
		/// </summary>
		public float NutrientsSum => FoodItem.Carbs + FoodItem.Vitamins + FoodItem.Protein + FoodItem.Fat;

		public FoodItemViewModel(FoodItem foodItem)
		{
			FoodItem = foodItem;
		}
	}

	/// <summary>
	/// Serialised whole under "food". FoodTastiness holds only levels other than 4.
	/// BestComboQuantities maps InternalName to quantity, or is null when no combo is saved.
	/// </summary>
	private class LocalStorageData
{
	public IDictionary<string, int>? BestComboQuantities { get; set; }
	public IList<string> SelectedFoods { get; set; } = new List<string>();
	public IDictionary<string, int> FoodTastiness { get; set; } = new Dictionary<string, int>();
}

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.AddMarkupContent(0, PageStyle);
		builder.OpenComponent<MudGrid>(1);
		builder.AddAttribute(2, "ChildContent", (RenderFragment)(grid =>
		{
			grid.OpenComponent<MudItem>(3);
			grid.AddAttribute(4, "xs", 12);
			grid.AddAttribute(5, "ChildContent", (RenderFragment)RenderTitle);
			grid.CloseComponent();

			grid.OpenComponent<MudItem>(6);
			grid.AddAttribute(7, "xs", 12);
			grid.AddAttribute(8, "ChildContent", (RenderFragment)RenderComboSection);
			grid.CloseComponent();

			grid.OpenComponent<MudItem>(9);
			grid.AddAttribute(10, "xs", 12);
			grid.AddAttribute(11, "ChildContent", (RenderFragment)RenderFoodTable);
			grid.CloseComponent();
		}));
		builder.CloseComponent();
	}

	/// <summary>
	/// Takes the sequence numbers sequence to sequence + 2, so callers place their next frame at
	/// least three further on, as RenderSelectionHeader does with 0, 3 and 6.
	/// </summary>
	private static void RenderText(RenderTreeBuilder builder, int sequence, Typo typo, string text)
	{
		builder.OpenComponent<MudText>(sequence);
		builder.AddAttribute(sequence + 1, "Typo", typo);
		builder.AddAttribute(sequence + 2, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
		builder.CloseComponent();
	}

	private void RenderTitle(RenderTreeBuilder builder)
	{
		RenderText(builder, 0, Typo.h2, "Eco Optimal Diet Calculator");
	}

	private void RenderComboSection(RenderTreeBuilder builder)
	{
		builder.OpenComponent<MudStack>(0);
		builder.AddAttribute(1, "ChildContent", (RenderFragment)(stack =>
		{
			stack.OpenComponent<MudButton>(0);
			stack.AddAttribute(1, "Variant", Variant.Filled);
			stack.AddAttribute(2, "Color", Color.Primary);
			stack.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CalculateBestCombo));
			// Disabled with nothing selected or while a search runs, so a second generator cannot
			// be started over a running one from this button.
			stack.AddAttribute(4, "Disabled", !HasSelection || IsSearching);
			stack.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(0, IsSearching ? "Searching..." : "Find New Combo")));
			stack.CloseComponent();

			// Both values are set together, by the generator events and by the restore on load;
			// the combo view appears only when both exist.
			if (currentBestCombo.HasValue && currentBestComboCalc.HasValue)
			{
				stack.OpenComponent<FoodComboView>(6);
				stack.AddAttribute(7, "FoodModel", foodModel);
				stack.AddAttribute(8, "FoodCombo", currentBestCombo.Value);
				stack.AddAttribute(9, "FoodBonusCalculation", currentBestComboCalc.Value);
				stack.CloseComponent();
			}
		}));
		builder.CloseComponent();
	}

	private void RenderFoodTable(RenderTreeBuilder builder)
	{
		builder.OpenComponent<MudTable<FoodItemViewModel>>(0);
		builder.AddAttribute(1, "Items", foodItemViewModels);
		builder.AddAttribute(2, "Hover", true);
		builder.AddAttribute(3, "Dense", true);
		builder.AddAttribute(4, "MultiSelection", true);
		// Clicking inside a row, for instance on its tastiness picker, does not toggle selection;
		// only the selection checkboxes change it.
		builder.AddAttribute(5, "SelectOnRowClick", false);
		builder.AddAttribute(6, "RowsPerPage", 10);
		builder.AddAttribute(7, "FixedHeader", true);
		builder.AddAttribute(8, "Filter", (Func<FoodItemViewModel, bool>)FilterFunc);
		builder.AddAttribute(9, "RowClassFunc", (Func<FoodItemViewModel, int, string>)SelectedRowClassFunc);
		builder.AddAttribute(10, "SelectedItems", SelectedItems);
		// Routed through the SelectedItems property, so every selection change made in the table
		// is saved.
		builder.AddAttribute(11, "SelectedItemsChanged", EventCallback.Factory.Create<HashSet<FoodItemViewModel>>(this, value => SelectedItems = value));
		builder.AddAttribute(12, "ToolBarContent", (RenderFragment)RenderToolBar);
		builder.AddAttribute(13, "HeaderContent", (RenderFragment)RenderHeader);
		builder.AddAttribute(14, "RowTemplate", (RenderFragment<FoodItemViewModel>)(item => row => RenderRow(row, item)));
		builder.AddAttribute(15, "PagerContent", (RenderFragment)(pager =>
		{
			pager.OpenComponent<MudTablePager>(0);
			pager.CloseComponent();
		}));
		// The header brings its own two rows, so the table must not wrap it in a row of its own.
		builder.AddAttribute(16, "CustomHeader", true);
		builder.CloseComponent();
	}

	private void RenderToolBar(RenderTreeBuilder builder)
	{
		RenderText(builder, 0, Typo.h6, "Foods");

		builder.OpenComponent<MudSpacer>(3);
		builder.CloseComponent();

		builder.OpenComponent<MudTextField<string>>(4);
		builder.AddAttribute(5, "Placeholder", "Search");
		builder.AddAttribute(6, "Adornment", Adornment.Start);
		builder.AddAttribute(7, "AdornmentIcon", SearchIcon);
		builder.AddAttribute(8, "IconSize", Size.Medium);
		builder.AddAttribute(9, "Class", "mt-0");
		builder.AddAttribute(10, "Value", searchString);
		// FilterFunc reads searchString on each render, so storing the new value is enough to
		// refilter the rows.
		builder.AddAttribute(11, "ValueChanged", EventCallback.Factory.Create<string>(this, value => searchString = value));
		builder.CloseComponent();
	}

	private void RenderHeader(RenderTreeBuilder builder)
	{
		builder.OpenComponent<MudTHeadRow>(0);
		// The first header row spans the four data columns with the selection summary and gets no
		// checkbox. The second row carries the select-all checkbox and the column titles.
		builder.AddAttribute(1, "IgnoreCheckbox", true);
		builder.AddAttribute(2, "ChildContent", (RenderFragment)(row =>
		{
			row.OpenComponent<MudTh>(0);
			row.AddAttribute(1, "colspan", "4");
			row.AddAttribute(2, "ChildContent", (RenderFragment)RenderSelectionHeader);
			row.CloseComponent();
		}));
		builder.CloseComponent();

		builder.OpenComponent<MudTHeadRow>(3);
		builder.AddAttribute(4, "Checkable", true);
		builder.AddAttribute(5, "ChildContent", (RenderFragment)(row =>
		{
			RenderSortableHeader(row, 0, "Name", x => x.FoodItem.Name, null);
			RenderSortableHeader(row, 10, "Calories", x => x.FoodItem.Calories, null);
			// Nutrients starts sorted descending by NutrientsSum, so foods with the largest total
			// come first.
			RenderSortableHeader(row, 20, "Nutrients", x => x.NutrientsSum, SortDirection.Descending);

			row.OpenComponent<MudTh>(30);
			row.AddAttribute(31, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Tastiness")));
			row.CloseComponent();
		}));
		builder.CloseComponent();
	}

	/// <summary>
	/// Takes sequence and sequence + 1, which is why callers space headers ten apart.
	/// </summary>
	private static void RenderSortableHeader(RenderTreeBuilder builder, int sequence, string title, Func<FoodItemViewModel, object> sortBy, SortDirection? initialDirection)
	{
		builder.OpenComponent<MudTh>(sequence);
		builder.AddAttribute(sequence + 1, "ChildContent", (RenderFragment)(cell =>
		{
			cell.OpenComponent<MudTableSortLabel<FoodItemViewModel>>(0);
			if (initialDirection.HasValue)
			{
				cell.AddAttribute(1, "InitialDirection", initialDirection.Value);
			}
			cell.AddAttribute(2, "SortBy", sortBy);
			cell.AddAttribute(3, "ChildContent", (RenderFragment)(content => content.AddContent(0, title)));
			cell.CloseComponent();
		}));
		builder.CloseComponent();
	}

	private void RenderSelectionHeader(RenderTreeBuilder builder)
	{
		if (HasSelection)
		{
			RenderText(builder, 0, Typo.caption, "Selected: " + string.Join(", ", selectedItems.Select(x => x.FoodItem.Name)));
		}
		else
		{
			// Sequence 3 keeps this branch's frames distinct from the other branch's frames at 0.
			RenderText(builder, 3, Typo.caption, "No foods selected");
		}

		builder.OpenComponent<MudSpacer>(6);
		builder.CloseComponent();

		builder.OpenComponent<MudButton>(7);
		builder.AddAttribute(8, "Variant", Variant.Outlined);
		builder.AddAttribute(9, "Color", Color.Secondary);
		builder.AddAttribute(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearSelection));
		builder.AddAttribute(11, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Clear Selection")));
		builder.CloseComponent();
	}

	private void RenderRow(RenderTreeBuilder builder, FoodItemViewModel item)
	{
		builder.OpenComponent<MudTd>(0);
		builder.AddAttribute(1, "DataLabel", "Name");
		builder.AddAttribute(2, "ChildContent", (RenderFragment)(cell => cell.AddContent(0, item.FoodItem.Name)));
		builder.CloseComponent();

		builder.OpenComponent<MudTd>(3);
		builder.AddAttribute(4, "DataLabel", "Calories");
		builder.AddAttribute(5, "ChildContent", (RenderFragment)(cell => cell.AddContent(0, item.FoodItem.Calories)));
		builder.CloseComponent();

		builder.OpenComponent<MudTd>(6);
		builder.AddAttribute(7, "DataLabel", "Nutrients");
		builder.AddAttribute(8, "ChildContent", (RenderFragment)(cell =>
		{
			RenderNutrientChip(cell, 0, "eco-vitamins", item.FoodItem.Vitamins);
			RenderNutrientChip(cell, 10, "eco-carbs", item.FoodItem.Carbs);
			RenderNutrientChip(cell, 20, "eco-fat", item.FoodItem.Fat);
			RenderNutrientChip(cell, 30, "eco-protein", item.FoodItem.Protein);
		}));
		builder.CloseComponent();

		builder.OpenComponent<MudTd>(9);
		builder.AddAttribute(10, "DataLabel", "Tastiness");
		builder.AddAttribute(11, "ChildContent", (RenderFragment)(cell =>
		{
			cell.OpenComponent<TastinessPicker>(0);
			cell.AddAttribute(1, "TastinessLevel", item.TastinessLevel);
			// Setting the view model's level raises OnTastinessLevelChanged, which is how a rating
			// reaches storage.
			cell.AddAttribute(2, "TastinessLevelChanged", EventCallback.Factory.Create<int>(this, value => item.TastinessLevel = value));
			cell.CloseComponent();
		}));
		builder.CloseComponent();
	}

	/// <summary>
	/// Takes four sequence numbers from sequence onward, so callers step by 10.
	/// </summary>
	private static void RenderNutrientChip(RenderTreeBuilder builder, int sequence, string cssClass, float value)
	{
		builder.OpenComponent<MudChip<string>>(sequence);
		builder.AddAttribute(sequence + 1, "Color", Color.Primary);
		builder.AddAttribute(sequence + 2, "Class", cssClass);
		builder.AddAttribute(sequence + 3, "ChildContent", (RenderFragment)(content => content.AddContent(0, value)));
		builder.CloseComponent();
	}

	protected override async Task OnInitializedAsync()
	{
		foodModel = await foodService.FetchFoodData();

		// Foods with zero or negative calories are left out of the table and so can never be
		// selected.
		foodItemViewModels = foodModel.FoodItems.Where(f => f.Calories > 0).Select(f => new FoodItemViewModel(f)).ToArray();

		localStorageData = await localStorage.GetItemAsync<LocalStorageData>("food") ?? new LocalStorageData();
		// Stored names that match no listed food are dropped without notice.
		selectedItems = foodItemViewModels.Where(f => localStorageData.SelectedFoods.Contains(f.FoodItem.InternalName)).ToHashSet();

		// Each stored level is restored before the handler is subscribed, so loading does not
		// write the ratings straight back.
		foreach (var element in foodItemViewModels)
		{
			if (localStorageData.FoodTastiness.TryGetValue(element.FoodItem.InternalName, out var tastiness))
			{
				element.TastinessLevel = tastiness;
			}
			element.OnTastinessLevelChanged += HandleFoodItemTastinessLevelChanged;
		}

		// A saved combo that names a food the fetched food data no longer has is not shown.
		if (localStorageData.BestComboQuantities is not null && localStorageData.BestComboQuantities.Keys.All(name => foodModel.FoodItems.Any(x => x.InternalName == name)))
		{
			// Maps each rating to a bonus of (level - 4) * 0.1: level 4 gives 0, level 6 gives
			// 0.2, and level 1 gives -0.3. Only foods listed in the table get an entry.
			var tastinessLevels = new Dictionary<FoodItem, float>(foodItemViewModels.Select(x => new KeyValuePair<FoodItem, float>(x.FoodItem, (x.TastinessLevel - 4) * 0.1f)));

			// Single throws if a stored InternalName appears more than once in the fetched food
			// data. It looks in all food items, not only the ones listed in the table, so foods
			// with zero calories still resolve.
			currentBestCombo = new FoodCombo(localStorageData.BestComboQuantities.Select(pair => new KeyValuePair<FoodItem, int>(foodModel.FoodItems.Single(x => x.InternalName == pair.Key), pair.Value)));
			// The restored combo's bonus is recomputed with the current ratings, not with the
			// ratings in force when the combo was found.
			currentBestComboCalc = foodService.GetComboBonus(currentBestCombo.Value, tastinessLevels);
		}
	}

	/// <summary>
	/// Level 4 is the default, so the entry is removed rather than stored, and a save happens only
	/// if an entry was actually removed. Any other level overwrites the entry and saves.
	/// </summary>
	private void HandleFoodItemTastinessLevelChanged(FoodItemViewModel element, int tastinessLevel)
	{
		if (tastinessLevel == 4)
		{
			if (localStorageData.FoodTastiness.Remove(element.FoodItem.InternalName))
			{
				SaveLocalData();
			}
			return;
		}
		localStorageData.FoodTastiness[element.FoodItem.InternalName] = tastinessLevel;
		SaveLocalData();
	}

	/// <summary>
	/// The returned name matches the .selected rule in PageStyle.
	/// </summary>
	private string SelectedRowClassFunc(FoodItemViewModel element, int rowNumber)
	{
		if (selectedItems.Contains(element))
		{
			return "selected";
		}
		return string.Empty;
	}

	/// <summary>
	/// A null or empty search shows every row. Otherwise rows match on a case-insensitive substring
	/// of Name, so "rea" matches "Bread".
	/// </summary>
	private bool FilterFunc(FoodItemViewModel element) => string.IsNullOrEmpty(searchString) || element.FoodItem.Name.Contains(searchString, StringComparison.InvariantCultureIgnoreCase);

	/// <summary>
	/// Writes the whole LocalStorageData under "food", the same key OnInitializedAsync reads.
	/// </summary>
	private async Task SaveLocalData() => await localStorage.SetItemAsync("food", localStorageData);

	private void CalculateBestCombo()
	{
		// The same mapping as on restore. It covers every listed food, not only the selected ones.
		var tastinessLevels = new Dictionary<FoodItem, float>(foodItemViewModels.Select(x => new KeyValuePair<FoodItem, float>(x.FoodItem, (x.TastinessLevel - 4) * 0.1f)));
		// The combo of the previous search belongs to another selection or rating, so it goes.
		currentBestCombo = null;
		currentBestComboCalc = null;
		// The generator receives only the selected foods, copied into a new set.
		comboGenerator = foodService.FindBestCombo(selectedItems.Select(x => x.FoodItem).ToHashSet(), tastinessLevels);
		// Each better combo the generator reports replaces the shown one and re-renders the page.
		comboGenerator.OnNewCombo += (bestCombo, bestBonus) =>
		{
			currentBestCombo = bestCombo;
			currentBestComboCalc = bestBonus;

			StateHasChanged();
		};
		// Re-renders so the button's label and disabled state are recomputed from IsSearching.
		comboGenerator.OnComplete += () =>
		{
			StateHasChanged();

			// Only the final best is stored, keyed by InternalName, so a reload can rebuild it. With
			// no combo found, null is stored, so a reload shows none.
			localStorageData.BestComboQuantities = currentBestCombo is null ? null : new Dictionary<string, int>(currentBestCombo.Value.Quantities.Select(pair => new KeyValuePair<string, int>(pair.Key.InternalName, pair.Value)));
			SaveLocalData();
		};
	}

	/// <summary>
	/// Goes through the property, so an empty list is saved and the next load starts with nothing
	/// selected.
	/// </summary>
	private void ClearSelection() => SelectedItems = new();
}
