/*
 * Drives the company income page through its rendered markup. It adds two employees, picks their
 * skills in MudBlazor selects and checks the figures column, then removes an employee and checks
 * again. The helpers read the second cell of each table body row and work the select lists, which
 * open inside the shared popover provider.
 */
using Bunit;
using EcoTormeVelScoreboard.Frontend.Pages;
using MudBlazor;
using Xunit;

namespace EcoTormeVelScoreboard.Frontend.Tests;

public class CompanyIncomeScalingSimulatorTests : SiteContext
{
    [Fact]
    public void FiguresFollowTheEmployeesAndTheirSkills()
    {
        var page = Render<CompanyIncomeScalingSimulator>();
        // With no employees the skill count is 0, the maximum falls back to the two free skills,
        // and the third figure starts at 100.00%.
        Assert.Equal(new[] { "0 ()", "2 (Companies always get 2 free skills)" }, Figures(page).Take(2));
        Assert.StartsWith("100.00%", Figures(page)[2]);

        AddEmployee(page);
        AddEmployee(page);
        ChooseSkills(page, 0, "Mining", "Smelting", "Logging");
        ChooseSkills(page, 1, "Pottery", "Farming");

        var figures = Figures(page);
        // Three plus two distinct skills give 5, and the larger set gives 3; the figures are
        // re-read inside the wait because rendering finishes in the background.
        page.WaitForAssertion(() =>
        {
            figures = Figures(page);
            Assert.StartsWith("5 (", figures[0]);
            Assert.Equal("3 (The employee with the most skills has this amount)", figures[1]);
            Assert.StartsWith("72.25%", figures[2]);
        });

        // The first error-coloured button removes the first employee, leaving only Pottery and
        // Farming.
        page.Find("button.mud-error-text").Click();

        // The select of the first card now shows the second employee, and MudBlazor updates it in
        // the background.
        page.WaitForAssertion(() =>
        {
            figures = Figures(page);
            Assert.StartsWith("2 (Pottery, Farming)", figures[0]);
            Assert.StartsWith("2 (", figures[1]);
            Assert.StartsWith("100.00%", figures[2]);
        });
    }

    private static string[] Figures(IRenderedComponent<CompanyIncomeScalingSimulator> page) =>
        page.FindAll("tbody tr td:nth-child(2)").Select(cell => cell.TextContent).ToArray();

    /// <summary>
    /// The last button on the page adds an employee.
    /// </summary>
    private static void AddEmployee(IRenderedComponent<CompanyIncomeScalingSimulator> page) =>
        page.FindAll("button").Last().Click();

    private void ChooseSkills(IRenderedComponent<CompanyIncomeScalingSimulator> page, int employee, params string[] skills)
    {
        // MudBlazor opens and closes the list in the background.
        page.FindAll("div.mud-select div.mud-input-control")[employee].Click();
        // List items exist only once the popover is open, so the click must be followed by this
        // wait.
        Popovers.WaitForElement("div.mud-popover-open div.mud-list-item");
        foreach (var skill in skills)
        {
            Popovers.FindAll("div.mud-popover-open div.mud-list-item").Single(item => item.TextContent.Trim() == skill).Click();
        }

        // A second click on the same select closes the list; the wait keeps the next select from
        // opening while this one is still open.
        page.FindAll("div.mud-select div.mud-input-control")[employee].Click();
        Popovers.WaitForAssertion(() => Assert.Empty(Popovers.FindAll("div.mud-popover-open")));
    }
}
