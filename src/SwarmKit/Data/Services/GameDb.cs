/*
 * The game's loaded data: every enemy and every recipe that Unity holds.
 */
using Il2CppContent.Scripts.Data_Management.Recipes;
using Il2CppContent.Scripts.Data_Management.Tems;
using UnityEngine;

namespace SwarmKit.Data.Services;

internal static class GameDb
{
    public static IEnumerable<EnemySo> AllEnemies => Resources.FindObjectsOfTypeAll<EnemySo>();

    public static IEnumerable<RecipeSo> AllRecipes => Resources.FindObjectsOfTypeAll<RecipeSo>();
}
