/*
 * Stand-in for Zenject as the game carries it: the project context's container, which hands out
 * the instances bound to it. The host binds the game's services.
 */
namespace Il2CppZenject;

public sealed class ProjectContext
{
    public static ProjectContext Instance { get; } = new();

    public DiContainer Container { get; } = new();
}

public sealed class DiContainer
{
    private readonly Dictionary<Type, object> _instances = new();

    public void BindInstance<T>(T instance) => _instances[typeof(T)] = instance;

    // Null when nothing is bound to the type.
    public T TryResolve<T>() where T : class => _instances.GetValueOrDefault(typeof(T)) as T;
}
