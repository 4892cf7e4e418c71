namespace SwarmKit.RunStats.Models;

// One perk's tally row.
internal sealed record PerkStat(
    string Kind,
    int Id,
    string Name,
    int Level,
    int Uses,
    float Dealt,
    float Blocked,
    float Avoided,
    float Healed,
    float ActiveTime,
    bool Gone = false,
    int Source = -1,
    string SourceKind = "");
