/*
 * A Blazor page that simulates how a company's income shrinks as its employees' combined skills
 * grow. BuildRenderTree builds the whole page by hand: a header, one card per employee with a name
 * input and a skill multi-select, a card that adds an employee, and a table of three computed
 * figures. The click and change handlers only change the employees list or the Employee objects in
 * it. Recalculate then derives the figures from that list, and it runs from OnInitialized and from
 * every ShouldRender call. So the table always reads fields that were filled just before it is
 * drawn.
 */
using MudBlazor;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace EcoTormeVelScoreboard.Frontend.Pages;

[Route("/company-income-scaling-sim")]
public class CompanyIncomeScalingSimulator : ComponentBase
{
    /// <summary>
    /// The deduction taken for each distinct skill over the allowance, compounded in Recalculate;
    /// two skills over gives 0.85 × 0.85 = 0.7225, shown as 72.25%.
    /// </summary>
    const double taxRate = 0.15;

    /// <summary>
    /// The select offers only the keys of skillNames, so a member added here without an entry there
    /// can never be chosen.
    /// </summary>
    public enum Skill
    {
        Mining,
        Smelting,
        AdvancedSmelting,
        Masonry,
        AdvancedMasonry,
        Pottery,
        Glassworking,
        Logging,
        BasicEngineering,
        Carpentry,
        AdvancedCarpentry,
        Mechanics,
        Industry,
        Electronics,
        Tailoring,
        Gathering,
        Farming,
        Fertilizers,
        Milling,
        CampfireCooking,
        Cooking,
        AdvancedCooking,
        Baking,
        AdvancedBaking,
        PaperMilling,
        CuttingEdgeCooking
    }


    /// <summary>
    /// Skills starts as an empty HashSet, but SelectedValuesChanged replaces it with whatever
    /// enumerable the select hands back.
    /// </summary>
    class Employee
    {
        public string? Name { get; set; }
        public IEnumerable<Skill> Skills { get; set; } = new HashSet<Skill>();
        public string? SkillsString { get; set; }
    }

    /// <summary>
    /// Display names, used both as option labels and in the unique skill list that Recalculate
    /// builds.
    /// </summary>
    static readonly IReadOnlyDictionary<Skill, string> skillNames = new Dictionary<Skill, string>
    {
        { Skill.Mining, "Mining" },
        { Skill.Smelting, "Smelting" },
        { Skill.AdvancedSmelting, "Advanced Smelting" },
        { Skill.Masonry, "Masonry" },
        { Skill.AdvancedMasonry, "Advanced Masonry" },
        { Skill.Pottery, "Pottery" },
        { Skill.Glassworking, "Glassworking" },
        { Skill.Logging, "Logging" },
        { Skill.BasicEngineering, "Basic Engineering" },
        { Skill.Carpentry, "Carpentry" },
        { Skill.AdvancedCarpentry, "Advanced Carpentry" },
        { Skill.Mechanics, "Mechanics" },
        { Skill.Industry, "Industry" },
        { Skill.Electronics, "Electronics" },
        { Skill.Tailoring, "Tailoring" },
        { Skill.Gathering, "Gathering" },
        { Skill.Farming, "Farming" },
        { Skill.Fertilizers, "Fertilizers" },
        { Skill.Milling, "Milling" },
        { Skill.CampfireCooking, "Campfire Cooking" },
        { Skill.Cooking, "Cooking" },
        { Skill.AdvancedCooking, "Advanced Cooking" },
        { Skill.Baking, "Baking" },
        { Skill.AdvancedBaking, "Advanced Baking" },
        { Skill.PaperMilling, "Paper Milling" },
        { Skill.CuttingEdgeCooking, "Cutting Edge Cooking" },
    };

    /// <summary>
    /// OrderBy is deferred, so each enumeration in the option loop sorts the skills by display name
    /// again, not by enum order.
    /// </summary>
    static readonly IEnumerable<Skill> allSkills = skillNames.Keys.OrderBy(x => skillNames[x]);

    /// <summary>
    /// Order matters because each remove button holds its employee's position in this list.
    /// </summary>
    private IList<Employee> employees = new List<Employee>();

    /// <summary>
    /// The six fields below are written only by Recalculate and read by the summary table in
    /// BuildRenderTree.
    /// </summary>
    int uniqueSkillCount;
    string? uniqueSkillCountReason;
    int uniqueSkillAllowance;
    string? uniqueSkillAllowanceReason;
    double scaledIncome;
    string? scaledIncomeReason;

    /// <summary>
    /// Sequence numbers are fixed literals tied to their place in the code, and they repeat inside
    /// the loops; Blazor diffs the tree by them, so they must not be computed at runtime.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudGrid>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<MudItem>(2);
            grid.AddAttribute(3, "xs", 12);
            grid.AddAttribute(4, "ChildContent", (RenderFragment)(header =>
            {
                header.OpenComponent<MudText>(5);
                header.AddAttribute(6, "Typo", Typo.h2);
                header.AddAttribute(7, "ChildContent", (RenderFragment)(title => title.AddContent(8, "TormeVel Company Income Scaling Simulator")));
                header.CloseComponent();
                header.OpenComponent<MudText>(10);
                header.AddAttribute(11, "Typo", Typo.button);
                header.AddAttribute(12, "ChildContent", (RenderFragment)(text => text.AddContent(13, "Add employees and choose their skills")));
                header.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(15);
            grid.AddAttribute(16, "xs", 12);
            grid.AddAttribute(17, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudStack>(18);
                item.AddAttribute(19, "Row", true);
                item.AddAttribute(20, "ChildContent", (RenderFragment)(cards =>
                {
                    // Pairs each employee with its index so the remove button can delete by
                    // position; with three employees, the second card's button calls RemoveAt(1).
                    foreach (var (employee, i) in employees.Select((employee, index) => (employee, index)))
                    {
                        cards.OpenComponent<MudCard>(21);
                        cards.AddAttribute(22, "ChildContent", (RenderFragment)(card =>
                        {
                            card.OpenComponent<MudCardContent>(23);
                            card.AddAttribute(24, "ChildContent", (RenderFragment)(content =>
                            {
                                content.OpenComponent<MudInput<string>>(25);
                                content.AddAttribute(26, "Value", employee.Name);
                                // Writes straight into the Employee object; the callback targets
                                // this component, so it triggers a re-render, and with it
                                // ShouldRender and Recalculate.
                                content.AddAttribute(27, "ValueChanged", EventCallback.Factory.Create<string>(this, value => employee.Name = value));
                                content.CloseComponent();

                                content.OpenComponent<MudSelect<Skill>>(29);
                                content.AddAttribute(30, "Label", "Skills");
                                content.AddAttribute(31, "MultiSelection", true);
                                // Replaces the select's summary text with a count, such as "3
                                // skills selected".
                                content.AddAttribute(32, "MultiSelectionTextFunc", new Func<List<string>, string>(GetMultiSelectionText));
                                content.AddAttribute(33, "SelectedValues", employee.Skills);
                                // The set handed back by the select becomes the employee's skill
                                // list, which Recalculate reads on the next render.
                                content.AddAttribute(34, "SelectedValuesChanged", EventCallback.Factory.Create<IEnumerable<Skill>>(this, values => employee.Skills = values));
                                content.AddAttribute(35, "ChildContent", (RenderFragment)(options =>
                                {
                                    foreach (var skill in allSkills)
                                    {
                                        options.OpenComponent<MudSelectItem<Skill>>(36);
                                        options.AddAttribute(37, "Value", skill);
                                        options.AddAttribute(38, "ChildContent", (RenderFragment)(label => label.AddContent(39, skillNames[skill])));
                                        options.CloseComponent();
                                    }
                                }));
                                content.CloseComponent();
                            }));
                            card.CloseComponent();

                            card.OpenComponent<MudCardActions>(41);
                            card.AddAttribute(42, "ChildContent", (RenderFragment)(actions =>
                            {
                                actions.OpenComponent<MudIconButton>(43);
                                actions.AddAttribute(44, "Icon", Icons.Material.Filled.Remove);
                                actions.AddAttribute(45, "Color", Color.Error);
                                // The foreach variable is fresh on each pass, so every lambda
                                // keeps its own index, not the last one.
                                actions.AddAttribute(46, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleRemoveEmployeeClicked(i)));
                                actions.CloseComponent();
                            }));
                            card.CloseComponent();
                        }));
                        cards.CloseComponent();
                    }

                    cards.OpenComponent<MudCard>(47);
                    cards.AddAttribute(48, "ChildContent", (RenderFragment)(card =>
                    {
                        card.OpenComponent<MudCardContent>(49);
                        card.AddAttribute(50, "ChildContent", (RenderFragment)(content =>
                        {
                            content.OpenComponent<MudIconButton>(51);
                            content.AddAttribute(52, "Icon", Icons.Material.Filled.Add);
                            content.AddAttribute(53, "Size", Size.Large);
                            // A new employee starts with no skills, so adding one leaves the
                            // unique count unchanged until skills are picked.
                            content.AddAttribute(54, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleAddEmployeeClicked));
                            content.CloseComponent();
                        }));
                        card.CloseComponent();
                    }));
                    cards.CloseComponent();
                }));
                item.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(56);
            grid.AddAttribute(57, "xs", 12);
            grid.AddAttribute(58, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudSimpleTable>(59);
                item.AddAttribute(60, "ChildContent", (RenderFragment)(table =>
                {
                    table.OpenElement(61, "tbody");

                    table.OpenElement(62, "tr");
                    table.AddMarkupContent(63, "<td><b>Unique Skill Count: </b></td>");
                    table.OpenElement(64, "td");
                    table.AddContent(65, uniqueSkillCount);
                    table.AddContent(66, " (");
                    table.AddContent(67, uniqueSkillCountReason);
                    table.AddContent(68, ")");
                    table.CloseElement();
                    table.CloseElement();

                    table.OpenElement(70, "tr");
                    table.AddMarkupContent(71, "<td><b>Unique Skill Allowance: </b></td>");
                    table.OpenElement(72, "td");
                    table.AddContent(73, uniqueSkillAllowance);
                    table.AddContent(74, " (");
                    table.AddContent(75, uniqueSkillAllowanceReason);
                    table.AddContent(76, ")");
                    table.CloseElement();
                    table.CloseElement();

                    table.OpenElement(78, "tr");
                    table.AddMarkupContent(79, "<td><b>Scaled Income: </b></td>");
                    table.OpenElement(80, "td");
                    // scaledIncome is a fraction of full income, so 0.7225 is printed as 72.25%.
                    table.AddContent(81, $"{scaledIncome * 100:0.00}%");
                    table.AddContent(82, " (");
                    table.AddContent(83, scaledIncomeReason);
                    table.AddContent(84, ")");
                    table.CloseElement();
                    table.CloseElement();

                    table.CloseElement();
                }));
                item.CloseComponent();
            }));
            grid.CloseComponent();
        }));
        builder.CloseComponent();
    }

    string GetMultiSelectionText(List<string> selectedValues)
    {
        return $"{selectedValues.Count} skills selected";
    }

    private void HandleAddEmployeeClicked()
    {
        // The default name comes from the current count, so names can repeat: remove Employee 1 of
        // three, then add, and a second "Employee 3" appears.
        employees.Add(new Employee { Name = $"Employee {employees.Count + 1}" });
    }

    private void HandleRemoveEmployeeClicked(int i)
    {
        // The index comes from the last render, which listed the employees in this same order.
        employees.RemoveAt(i);
    }

    void Recalculate()
    {
        // The query is deferred and runs twice, once for the count and once for the name list, and
        // Distinct merges a skill held by several employees into one.
        var uniqueSkills = employees.SelectMany(employee => employee.Skills).Distinct();
        uniqueSkillCount = uniqueSkills.Count();
        uniqueSkillCountReason = string.Join(", ", uniqueSkills.Select(skill => skillNames[skill]));

        // DefaultIfEmpty makes the maximum 0 when there are no employees, where Max on an empty
        // sequence would throw.
        var maxSkillCount = employees.Select(employee => employee.Skills.Count()).DefaultIfEmpty().Max();
        // The allowance never drops below 2. Example: with 3 skills and 1 skill that share
        // nothing, the unique count is 4, the allowance is 3, one skill is over, and income is
        // 0.85.
        if (maxSkillCount <= 2)
        {
            uniqueSkillAllowance = 2;
            uniqueSkillAllowanceReason = "Companies always get 2 free skills";
        }
        else
        {
            uniqueSkillAllowance = maxSkillCount;
            uniqueSkillAllowanceReason = "The employee with the most skills has this amount";
        }

        // Clamping at zero keeps the exponent non-negative, so a company under its allowance keeps
        // 100% rather than getting a figure above 1.
        var amountOverAllowance = Math.Max(0, uniqueSkillCount - uniqueSkillAllowance);
        scaledIncome = Math.Pow((1 - taxRate), amountOverAllowance);
        scaledIncomeReason = $"Deduction of {taxRate * 100:0.00}% compounded over {amountOverAllowance} unique skills over the allowance";
    }

    /// <summary>
    /// Blazor does not call ShouldRender before the first render, so the figures of the empty
    /// company are worked out here.
    /// </summary>
    protected override void OnInitialized()
    {
        Recalculate();
    }

    /// <summary>
    /// Recalculate runs here so every render after the first, including the ones after add,
    /// remove, rename and skill changes, shows figures derived from the current employee list. If
    /// the work moved into the handlers instead, each handler would need to call it, or the table
    /// would show stale numbers.
    /// </summary>
    protected override bool ShouldRender()
    {
        Recalculate();
        // The base implementation returns true, so rendering always goes ahead and the
        // recalculation acts purely as a step that runs before it.
        return base.ShouldRender();
    }
}
