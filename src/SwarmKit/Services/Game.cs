/*
 * SwarmKit's way into the running game: the services bound in its container, the local player
 * while a run is on, and whether other players share the run.
 */
using Il2CppContent.Scripts.Instances.Entities.Allies.Players;
using Il2CppContent.Scripts.Zenject.Services.Players;
using Il2CppZenject;

namespace SwarmKit.Services;

internal static class Game
{
    public static bool IsCoop => Resolve<PlayersService>()?.Players.Count > 1;

    // Null when no run is on.
    public static Player? LocalPlayer => Resolve<PlayersService>()?.LocalPlayer;

    // Null until the game has bound such a service.
    public static T? Resolve<T>() where T : class => ProjectContext.Instance.Container.TryResolve<T>();
}
