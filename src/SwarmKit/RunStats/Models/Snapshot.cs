namespace SwarmKit.RunStats.Models;

using System.Collections.Generic;

// The whole tally at one moment.
internal sealed record Snapshot(
    float Time,
    float Walked,
    List<PerkStat> Perks,
    Dictionary<int, int> Kills,
    float GameTotal);
