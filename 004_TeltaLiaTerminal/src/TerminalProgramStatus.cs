/*
 * Keeps an ordered list of progress reports, at most one per Id and bounded by Capacity, alongside
 * a map from Id to the last non-empty App name. Apply moves a replaced report to the end and
 * evicts the oldest at capacity, while a Clear report removes an Id together with its
 * '/'-separated descendants. GetApplication walks an Id up through its '/' ancestors to find the
 * nearest recorded App. Every single-record removal goes through RemoveAt, so the map never keeps
 * an entry for an Id whose record was removed.
 */
using System.Collections.ObjectModel;

namespace TeltaLia.Terminal;

/// <summary>A complete semantic progress report decoded from OSC 9;4, OSC 134, or OSC 3008.</summary>
public sealed record TerminalProgramStatus(
    TerminalProgramStatusState State,
    string Id = "",
    TerminalProgramStatusKind Kind = TerminalProgramStatusKind.None,
    byte? Progress = null,
    string App = "",
    string Title = "",
    string Message = "");

/// <summary>Keyed bounded retained state for every live semantic status context.</summary>
/// <remarks>The store deliberately accepts the full adapter vocabulary. Callers decide which states
/// may enter a user-clearable presentation model.</remarks>
public sealed class TerminalProgramStatusStore
{
    public const int Capacity = 256;
    readonly List<TerminalProgramStatus> _records = [];
    readonly Dictionary<string, string> _applications = new(StringComparer.Ordinal);
    readonly ReadOnlyCollection<TerminalProgramStatus> _view;
    public TerminalProgramStatusStore() => _view = _records.AsReadOnly();
    public IReadOnlyList<TerminalProgramStatus> Records => _view;

    public bool Apply(TerminalProgramStatus report)
    {
        ArgumentNullException.ThrowIfNull(report);
        if (report.State == TerminalProgramStatusState.Clear) {
            // An empty identifier is the adapter's clear-all request. A hierarchical identifier
            // clears only itself and descendants, preserving unrelated retained status contexts.
            var changed = false;
            for (var i = _records.Count - 1; i >= 0; i--) {
                var id = _records[i].Id;
                // Clearing "a" removes "a" and "a/b" but keeps "ab", because a prefix match counts
                // only when a '/' follows it.
                var scoped = report.Id.Length == 0 || string.Equals(id, report.Id, StringComparison.Ordinal) ||
                    id.StartsWith(report.Id, StringComparison.Ordinal) && id.Length > report.Id.Length &&
                    id[report.Id.Length] == '/';
                if (scoped) { RemoveAt(i); changed = true; }
            }
            return changed;
        }

        for (var i = 0; i < _records.Count; i++) {
            if (!string.Equals(_records[i].Id, report.Id, StringComparison.Ordinal)) continue;
            // An identical report that is already the newest record changes nothing, so the method
            // returns false instead of reordering.
            if (i == _records.Count - 1 && _records[i] == report) return false;
            RemoveAt(i);
            break;
        }
        // Position 0 holds the least recently applied report, so that report is evicted to make
        // room.
        if (_records.Count == Capacity) RemoveAt(0);
        _records.Add(report);
        // An empty App leaves no map entry, so lookups for this Id fall back to an ancestor's App.
        if (report.App.Length != 0) _applications[report.Id] = report.App;
        return true;
    }

    public bool ClearTransient()
    {
        var changed = false;
        for (var i = _records.Count - 1; i >= 0; i--) {
            var state = _records[i].State;
            if (state is TerminalProgramStatusState.Working or TerminalProgramStatusState.Blocked) {
                RemoveAt(i);
                changed = true;
            }
        }
        return changed;
    }

    public bool Reset()
    {
        if (_records.Count == 0) return false;
        _records.Clear();
        _applications.Clear();
        return true;
    }

    public string GetApplication(string id)
    {
        ArgumentNullException.ThrowIfNull(id);
        if (_applications.Count == 0) return string.Empty;
        // The span-keyed lookup probes each ancestor prefix without allocating a substring.
        var applications = _applications.GetAlternateLookup<ReadOnlySpan<char>>();
        var current = id.AsSpan();
        while (true) {
            if (applications.TryGetValue(current, out var application)) return application;
            if (current.IsEmpty) return string.Empty;
            var separator = current.LastIndexOf('/');
            // For "a/b/c" the probes are "a/b/c", "a/b", "a" and finally the empty Id, after which
            // the lookup gives up.
            current = separator < 0 ? [] : current[..separator];
        }
    }


    void RemoveAt(int index) { _applications.Remove(_records[index].Id); _records.RemoveAt(index); }
}
