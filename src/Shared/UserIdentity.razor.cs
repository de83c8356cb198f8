/*
 * Takes an optional username as a component parameter.
 */
using Microsoft.AspNetCore.Components;

namespace EcoTormeVelScoreboard.Frontend.Shared;

public partial class UserIdentity
{
    [Parameter]
    public string? Username { get; set; }
}
