/*
 * Contract for loading the timeline asynchronously, taking no arguments.
 */
using EcoTormeVelScoreboard.Frontend.Models;

namespace EcoTormeVelScoreboard.Frontend.Services;

public interface ITimelineService
{
    Task<TimelineModel> FetchTimeline();
}
