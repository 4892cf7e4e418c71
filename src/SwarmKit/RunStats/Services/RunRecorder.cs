/*
 * Samples the local player's run into a capped list of snapshots, summarises the latest one as a
 * damage check and writes every snapshot to a timestamped export folder. Reset starts a run and
 * clears all sampled state. Tick is meant to be called often: it throttles itself to one sample
 * per Interval and merges each new sample with the previous one. Take reads the game's perk
 * counters, taking status damage out of the techniques and gears that applied it. Export adds that
 * status damage back onto those perks.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using SwarmKit.Data.Services;
using SwarmKit.RunStats.Models;
using SwarmKit.Services;
using Il2CppContent.Scripts.Data_Management.Perks.Techniques;
using Il2CppContent.Scripts.Data_Management.StatusConditions;
using Il2CppContent.Scripts.Instances.Entities.Allies.Players;
using Il2CppContent.Scripts.StatusConditions;
using Il2CppContent.Scripts.Zenject.Services.RunStats;
using Il2CppContent.Scripts.Zenject.Systems.Perks.Systems;

namespace SwarmKit.RunStats.Services;

/// One run, sampled: allied-side damage per perk over time.
internal sealed class RunRecorder
{
    private const float Interval = 2f;
    /// <summary>
    /// At one sample per 2 seconds, 10800 snapshots span 21600 seconds, or six hours of unscaled
    /// time.
    /// </summary>
    private const int MaxSnapshots = 10800;
    /// <summary>
    /// Caps each perk list read in Take, so one list adds at most 256 rows to a snapshot.
    /// </summary>
    private const int MaxPerks = 256;
    public string Tem { get; private set; } = "?";
    public string Stage { get; private set; } = "?";
    private readonly List<Snapshot> _snapshots = new();
    private float _next;
    // A status's damage is booked on whoever applied it: keyed by status type, source kind and source id.
    private readonly Dictionary<(int Source, string Kind, int Id), float> _status = new();
    /// <summary>
    /// Cache for SourceKind, keyed by the native pointer of the perk model; cleared on every Reset.
    /// </summary>
    private readonly Dictionary<nint, string> _sourceKinds = new();
    public IReadOnlyList<Snapshot> Snapshots => _snapshots;
    public Snapshot? Last => _snapshots.Count == 0 ? null : _snapshots[^1];
    public bool Coop { get; private set; }

    public void Reset(string stage)
    {
        _snapshots.Clear();
        _status.Clear();
        _sourceKinds.Clear();
        (Stage, Tem, Coop) = (stage, "?", Game.IsCoop);
        // Zero lets the next Tick sample at once, whatever the clock reads.
        _next = 0;
    }

    /// Whether a source is a tech or a gear, read from its perk descriptor and cached
    /// per source.
    private string SourceKind(PerkModel source)
    {
        // An empty string is cached too, so a perk that is neither tech nor gear is not cast
        // again.
        if (_sourceKinds.TryGetValue(source.Pointer, out var cached)) return cached;
        var descriptor = source.PerkSo;
        var kind = descriptor?.TryCast<PlayerTechSo>() != null ? "Tech"
            : descriptor?.TryCast<Il2CppContent.Scripts.Data_Management.Perks.Gears.GearSo>() != null ? "Gear" : "";
        _sourceKinds[source.Pointer] = kind;
        return kind;
    }

    /// Books the damage a status condition has just dealt on the perk that applied it.
    public void OnStatusDamage(StatusCondition condition)
    {
        if (condition.sourcePerk is not { } source) return;
        var key = ((int)condition.statusType, SourceKind(source), source.ID);
        _status[key] = _status.GetValueOrDefault(key) + condition.lastDamage;
    }

    /// <summary>
    /// Adds up the damage of every status type booked on one perk, so several statuses from one
    /// technique are subtracted together.
    /// </summary>
    private float StatusOf(string kind, int id) =>
        _status.Where(s => s.Key.Kind == kind && s.Key.Id == id).Sum(s => s.Value);

    public string DamageCheck()
    {
        if (Last is not { } last) return "Contrôle des dégâts : aucun relevé.";
        // Glitch rows match none of these kinds, so their damage counts only in the displayed sum.
        float dealt(string kind) => last.Perks.Where(p => p.Kind == kind).Sum(p => p.Dealt);
        return $"Contrôle des dégâts : techniques {dealt("Tech"):N0}, " +
            $"équipements et compétences {dealt("Gear") + dealt("Skill"):N0}, " +
            $"ruée {dealt("Dash"):N0}, états {dealt("Status"):N0} ; " +
            $"somme affichée {last.Perks.Sum(p => p.Dealt):N0}, total du jeu {last.GameTotal:N0}.";
    }

    public void Tick(bool force = false)
    {
        var now = UnityEngine.Time.unscaledTime;
        // A forced call skips the throttle but still moves the next sample time forward.
        if (!force && now < _next) return;
        if (Game.LocalPlayer is not { } player) return; // not on a board
        _next = now + Interval;
        try
        {
            var snap = Take(player);
            if (snap == null) return;
            // A perk missing since the last snapshot is carried over, marked gone.
            if (Last is { } prev)
            {
                // Perks are matched by kind and id, so a perk gone for many samples keeps being
                // carried over with Gone set.
                var current = snap.Perks.Select(p => (p.Kind, p.Id)).ToHashSet();
                snap.Perks.AddRange(prev.Perks
                    .Where(p => !current.Contains((p.Kind, p.Id)))
                    .Select(p => p with { Gone = true }));
            }
            // Same time, or at the cap: overwrite the last snapshot.
            if (Last is { } overlap && (Math.Abs(overlap.Time - snap.Time) < 0.01f || _snapshots.Count >= MaxSnapshots))
                _snapshots[^1] = snap;
            else
                _snapshots.Add(snap);
        }
        catch (Exception ex)
        {
            SwarmKitLog.Debug($"Relevé des stats : {ex.Message}");
        }
    }

    private Snapshot? Take(Player player)
    {
        // Null means the player is not ready to be read; Tick then records nothing.
        if (player.StatsController?.ModifiedStats is not { } stats) return null;
        if (player.DefeatedEnemies == null) return null;
        // A missing Tem name keeps the last known one.
        Tem = player.Tem?.Name ?? Tem;
        var perks = new List<PerkStat>();
        foreach (var t in stats.AllTechs.ToManaged().Take(MaxPerks))
            if (t.Level > 0)
                perks.Add(Stat("Tech", t, Localization.Get($"PlayerTech/PTECH_{t.ID:000}", t.Name)) with
                {
                    // Status damage booked on this technique is listed on its own.
                    Dealt = Math.Max(0, t.DealtDamage - StatusOf("Tech", t.ID)),
                });
        // Gears, skills and glitches are listed whatever their level; techniques only from level 1
        // up.
        foreach (var g in stats.EquippedGears.ToManaged().Take(MaxPerks))
            perks.Add(Stat("Gear", g, g.Name) with
            {
                Dealt = Math.Max(0, g.DealtDamage - StatusOf("Gear", g.ID)),
            });
        foreach (var s in stats.EquippedSkills.ToManaged().Take(MaxPerks))
            perks.Add(Stat("Skill", s, s.Name));
        foreach (var gl in stats.EquippedGlitches.ToManaged().Take(MaxPerks))
            perks.Add(Stat("Glitch", gl, gl.Name));
        // Dash: the game's own dash counters.
        if (Game.Resolve<RunStatsService>() is { } rs)
            perks.Add(new PerkStat("Dash", 0, "Dash", 0, rs._dashedAmount, rs._dashedDamageDealt, 0, 0, 0, player.timeAlive));
        // Status damage: one row per status and the perk that applied it.
        foreach (var ((source, kind, id), dealt) in _status)
        {
            var sourceName = kind switch
            {
                "Tech" => Localization.Get($"PlayerTech/PTECH_{id:000}", ""),
                "Gear" => Localization.Get(GameTerms.GearName(id), ""),
                _ => "",
            };
            // Builds an id unique per status, source kind and perk: status 3 from gear 12 gives
            // 300000 + 50000 + 12 + 1 = 350013, and from tech 12 gives 300013. The perk's own id
            // goes in Source so that Export can find it again.
            perks.Add(new PerkStat("Status", source * 100000 + (kind == "Gear" ? 50000 : 0) + id + 1,
                StatusName(source) + (sourceName == "" ? "" : " · " + sourceName),
                0, 0, dealt, 0, 0, 0, player.timeAlive, false, id, kind));
        }
        return new Snapshot(player.timeAlive, player.walkedDistance, perks, player.DefeatedEnemies.ToManaged(), player.dealtDamage);
    }

    private static string StatusName(int type)
    {
        var code = ((StatusConditionSo.StatusConditionType)type).ToString();
        return GameTerms.StatusGlossaryIds.TryGetValue(code, out var id)
            ? Regex.Replace(Localization.Get(GameTerms.GlossaryName(id), code), @"\[[^\]]*\]", "")
            : code;
    }

    private static PerkStat Stat(string kind, PerkModel m, string name) =>
        new(kind, m.ID, name, m.Level, m.Uses, m.DealtDamage, m.BlockedDamage,
            m.AvoidedDamage, m.HealedAmount, m.GlobalTime);

    /// Export the run: every snapshot of the session, in the modding folder.
    public string? Export()
    {
        if (_snapshots.Count == 0) return null;
        // The folder name is the local time to the second, so two exports within one second share
        // a folder.
        var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
            "TemtemSwarm Modding", "RunStats", DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss", CultureInfo.InvariantCulture));
        Exporter.Write(dir, "RunData", new { Tem, Stage, Coop });
        // One file per snapshot. Status damage is added back onto the perk that applied it.
        for (int n = 0; n < _snapshots.Count; n++)
        {
            var s = _snapshots[n];
            // Perks marked Gone are left out of the files, though the status totals below still
            // read every row.
            var kept = s.Perks.Where(p => !p.Gone).ToList();
            // Keys are (kind, perk id) of the perk that applied the status, the same shape as
            // (p.Kind, p.Id) in Row.
            var status = s.Perks.Where(p => p.Kind == "Status")
                .GroupBy(p => (p.SourceKind, p.Source))
                .ToDictionary(g => g.Key, g => g.Sum(p => p.Dealt));
            object Row(PerkStat p) => new
            {
                p.Uses,
                DealtDamage = p.Dealt + status.GetValueOrDefault((p.Kind, p.Id)),
                BlockedDamage = (int)p.Blocked,
                AvoidedDamage = (int)p.Avoided,
                p.Level,
                p.Name,
            };
            // Snapshot files are numbered from 0000 in recording order; dash and status rows have
            // no list of their own.
            Exporter.Write(dir, $"data_{n:0000}", new
            {
                WalkedDistance = s.Walked,
                ElapsedTime = s.Time,
                EquippedTech = kept.Where(p => p.Kind == "Tech").Select(Row),
                EquippedGears = kept.Where(p => p.Kind == "Gear").Select(Row),
                EquippedSkills = kept.Where(p => p.Kind == "Skill").Select(Row),
                EquippedGlitches = kept.Where(p => p.Kind == "Glitch").Select(p => p.Name),
                DefeatedEnemies = s.Kills,
            });
        }
        return dir;
    }
}
