/*
 * Starts the WebAssembly app by mounting App on the #app element and HeadOutlet after the head. It
 * registers MudBlazor, local storage and the data services as scoped, then runs the host.
 */
using Blazored.LocalStorage;
using EcoTormeVelScoreboard.Frontend;
using EcoTormeVelScoreboard.Frontend.Services;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using MudBlazor.Services;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");
builder.RootComponents.Add<HeadOutlet>("head::after");

// The services read static JSON files under data/, relative to the site's base address.
builder.Services.AddScoped(sp => new HttpClient { BaseAddress = new Uri(builder.HostEnvironment.BaseAddress) });
builder.Services.AddMudServices();
builder.Services.AddBlazoredLocalStorage();
// The timeline, scoreboard, events and food services receive the HttpClient registered above
// through their constructors.
builder.Services.AddScoped<IConfigService, ConfigService>();
builder.Services.AddScoped<ITimelineService, TimelineService>();
builder.Services.AddScoped<IScoreboardService, ScoreboardService>();
builder.Services.AddScoped<IScoreboardEventsService, ScoreboardEventsService>();
builder.Services.AddScoped<IFoodService, FoodService>();

await builder.Build().RunAsync();
