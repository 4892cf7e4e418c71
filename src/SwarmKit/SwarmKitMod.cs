/*
 * Base of the SwarmKit mods: maps MelonLoader's lifecycle onto OnModInitialize, OnModUpdate,
 * OnSceneLoaded and OnModShutdown, raises OnGameReady once, at the first scene load, and hands the
 * game's run start, caught by RunStartPatch, to every mod that is initialised.
 */
using Il2CppContent.Scripts.Data_Management.Stages;
using MelonLoader;
using UnityEngine.SceneManagement;

namespace SwarmKit;

public abstract class SwarmKitMod : MelonMod
{
    private static readonly List<SwarmKitMod> _mods = new();
    private bool _ready;

    public override void OnInitializeMelon()
    {
        _mods.Add(this);
        OnModInitialize();
    }

    public override void OnUpdate() => OnModUpdate();

    public override void OnSceneWasLoaded(int buildIndex, string sceneName)
    {
        // The game's data and texts are loaded once the first scene is.
        if (!_ready)
        {
            _ready = true;
            OnGameReady();
        }
        OnSceneLoaded(SceneManager.GetSceneByBuildIndex(buildIndex));
    }

    public override void OnDeinitializeMelon()
    {
        _mods.Remove(this);
        OnModShutdown();
    }

    internal static void RunStarted(StageSo stage)
    {
        foreach (var mod in _mods.ToList()) mod.OnRunStarted(stage);
    }

    protected virtual void OnModInitialize() { }
    protected virtual void OnModUpdate() { }
    protected virtual void OnGameReady() { }
    protected virtual void OnSceneLoaded(Scene scene) { }
    protected virtual void OnRunStarted(StageSo stage) { }
    protected virtual void OnModShutdown() { }
}
