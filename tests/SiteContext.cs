using Blazored.LocalStorage;
using Bunit;
using EcoTormeVelScoreboard.Frontend.Services;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using MudBlazor.Services;
using System.Globalization;
using System.Net;
using Xunit;

namespace EcoTormeVelScoreboard.Frontend.Tests;

/// <summary>
/// A bUnit context joined as Program.cs joins the site: MudBlazor, local storage over bUnit's JS
/// interop, and the real services, whose HttpClient reads the files under the site's wwwroot.
/// </summary>
public abstract class SiteContext : BunitContext, IAsyncLifetime
{
    protected SiteContext()
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        JSInterop.Mode = JSRuntimeMode.Loose;
        // MudBlazor and the services update the pages in the background, slowly on a busy machine.
        DefaultWaitTimeout = TimeSpan.FromSeconds(10);
        Services.AddMudServices();
        Services.AddBlazoredLocalStorage();
        Services.AddScoped(_ => new HttpClient(new WwwrootHandler()) { BaseAddress = new Uri("http://localhost/") });
        Services.AddScoped<IConfigService, ConfigService>();
        Services.AddScoped<ITimelineService, TimelineService>();
        Services.AddScoped<IScoreboardService, ScoreboardService>();
        Services.AddScoped<IScoreboardEventsService, ScoreboardEventsService>();
        Services.AddScoped<IFoodService, FoodService>();
        Popovers = Render<MudPopoverProvider>();
    }

    /// <summary>
    /// Where MudBlazor renders the open parts of selects and menus.
    /// </summary>
    protected IRenderedComponent<MudPopoverProvider> Popovers { get; }

    Task IAsyncLifetime.InitializeAsync() => Task.CompletedTask;

    // MudBlazor's services can only be disposed asynchronously.
    Task IAsyncLifetime.DisposeAsync() => DisposeAsync().AsTask();

    private class WwwrootHandler : HttpMessageHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var path = Path.Combine(AppContext.BaseDirectory, "wwwroot", request.RequestUri!.AbsolutePath.TrimStart('/'));
            if (!File.Exists(path))
            {
                return new HttpResponseMessage(HttpStatusCode.NotFound);
            }

            return new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(await File.ReadAllTextAsync(path, cancellationToken)) };
        }
    }
}
