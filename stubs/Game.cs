/*
 * Stand-in for the game's own types, as the mod sees them through Il2CppInterop: plain objects
 * that hold what the host sets on them. Methods that Harmony patches are kept from inlining, so
 * the patches hold in a Release build too. Beyond the members the mod's files name, SwarmKit's
 * way into the game is RunStatsService.StartRun (the run start) and PlayersService (the local
 * player), bound in Zenject's project container.
 */
using System.Runtime.CompilerServices;
using Il2CppInterop.Runtime.InteropTypes;
using UnityEngine;

namespace Il2CppContent.Scripts.Data_Management.Stages
{
    public sealed class StageSo : ScriptableObject
    {
        public StageEnum stageName;

        public enum StageEnum { None, Meadow, Caverns }
    }
}

namespace Il2CppContent.Scripts.Data_Management.Perks
{
    public class PerkSo : ScriptableObject { }
}

namespace Il2CppContent.Scripts.Data_Management.Perks.Techniques
{
    using Il2CppContent.Scripts.Data_Management.Perks;

    public sealed class PlayerTechSo : PerkSo
    {
        public int ID;
    }
}

namespace Il2CppContent.Scripts.Data_Management.Perks.Gears
{
    using Il2CppContent.Scripts.Data_Management.Perks;

    public sealed class GearSo : PerkSo { }
}

namespace Il2CppContent.Scripts.Data_Management.StatusConditions
{
    public sealed class StatusConditionSo : ScriptableObject
    {
        public enum StatusConditionType { None, Burned, Poisoned, Frozen }
    }
}

namespace Il2CppContent.Scripts.Data_Management.Elements
{
    public sealed class ElementSo : ScriptableObject
    {
        public enum ElementType { Neutral, Fire, Nature, Water }
    }
}

namespace Il2CppContent.Scripts.Utils
{
    public static class TemEnumHandler
    {
        // A variant is its base tem's value times 1000 plus its element's number, named after both.
        public enum TemEnum { None = 0, Sparkit = 12, SparkitWater = 12003, Pebblor = 30 }
    }
}

namespace Il2CppContent.Scripts.Data_Management.Tems
{
    using Il2CppContent.Scripts.Utils;

    public sealed class TemSo : ScriptableObject
    {
        public string Name;
    }

    public sealed class EnemySo : ScriptableObject
    {
        public int ID;
        public TemEnumHandler.TemEnum temEnum;
        public string Name;
    }
}

namespace Il2CppContent.Scripts.Data_Management.Recipes
{
    using Il2CppContent.Scripts.Data_Management.Perks;

    public sealed class RecipeSo : ScriptableObject
    {
        public PerkSo synergyTech, baseTech;
    }
}

namespace Il2CppContent.Scripts.Zenject.Systems.Perks.Systems
{
    using Il2CppContent.Scripts.Data_Management.Perks;

    public sealed class PerkModel : Il2CppObjectBase
    {
        public PerkSo PerkSo;
        public int ID, Level, Uses;
        public string Name;
        public float DealtDamage, BlockedDamage, AvoidedDamage, HealedAmount, GlobalTime;
    }
}

namespace Il2CppContent.Scripts.StatusConditions
{
    using Il2CppContent.Scripts.Data_Management.StatusConditions;
    using Il2CppContent.Scripts.Zenject.Systems.Perks.Systems;

    public sealed class StatusCondition : Il2CppObjectBase
    {
        public StatusConditionSo.StatusConditionType statusType;
        public PerkModel sourcePerk;
        public float lastDamage;

        // Deals one hit of the condition's damage, counted on the perk that applied it.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddDamageToTech(float damage)
        {
            lastDamage = damage;
            if (sourcePerk != null) sourcePerk.DealtDamage += damage;
        }
    }
}

namespace Il2CppContent.UI.Menus.EndOfTheRun.Scripts
{
    public sealed class EndOfTheRunMenu : Il2CppObjectBase
    {
        // The menu's own showing and hiding are the game's drawing, which is not rebuilt here.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PreShow() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostHide() { }
    }
}

namespace Il2CppContent.Scripts.Instances.Entities.Allies.Players
{
    using Il2CppContent.Scripts.Data_Management.Tems;
    using Il2CppContent.Scripts.Zenject.Systems.Perks.Systems;

    public sealed class Player : Il2CppObjectBase
    {
        public StatsController StatsController = new();
        public Il2CppSystem.Collections.Generic.Dictionary<int, int> DefeatedEnemies = new();
        public TemSo Tem;
        public float timeAlive, walkedDistance, dealtDamage;
    }

    public sealed class StatsController : Il2CppObjectBase
    {
        public PlayerStats ModifiedStats = new();
    }

    public sealed class PlayerStats : Il2CppObjectBase
    {
        public Il2CppSystem.Collections.Generic.List<PerkModel> AllTechs = new(), EquippedGears = new(),
            EquippedSkills = new(), EquippedGlitches = new();
    }
}

namespace Il2CppContent.Scripts.Zenject.Services.RunStats
{
    using Il2CppContent.Scripts.Data_Management.Stages;

    public sealed class RunStatsService : Il2CppObjectBase
    {
        public int _dashedAmount;
        public float _dashedDamageDealt;

        // Starts a run on a stage, from fresh counters.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StartRun(StageSo stage) => (_dashedAmount, _dashedDamageDealt) = (0, 0f);
    }
}

namespace Il2CppContent.Scripts.Zenject.Services.Players
{
    using Il2CppContent.Scripts.Instances.Entities.Allies.Players;

    public sealed class PlayersService : Il2CppObjectBase
    {
        public Il2CppSystem.Collections.Generic.List<Player> Players = new();
        // Null while no run is on.
        public Player LocalPlayer;
    }
}
