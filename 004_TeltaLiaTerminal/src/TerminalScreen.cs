using TeltaLia.Avalonia.Rendering;
using TeltaLia.Terminal.Snapshots;

namespace TeltaLia.Terminal;

/// <summary>A terminal screen's record of which rows each snapshot page holds.</summary>
internal sealed class TerminalScreen
{
    readonly Dictionary<GhosttySnapshotPageAllocation, List<TerminalRow>> _snapshotPages = [];

    internal IReadOnlyDictionary<GhosttySnapshotPageAllocation, List<TerminalRow>> SnapshotPages => _snapshotPages;

    internal void SnapshotRowsObserved(GhosttySnapshotPageAllocation page, List<TerminalRow> rows) => _snapshotPages[page] = rows;

    /// <summary>Moves the rows from <paramref name="page"/> to <paramref name="measured"/> and returns the page they now use.</summary>
    internal GhosttySnapshotPageAllocation SnapshotAllocationReplaced(GhosttySnapshotPageAllocation page,
        GhosttySnapshotPageAllocation measured, List<TerminalRow> rows)
    {
        _snapshotPages.Remove(page);
        _snapshotPages[measured] = rows;
        return measured;
    }
}
