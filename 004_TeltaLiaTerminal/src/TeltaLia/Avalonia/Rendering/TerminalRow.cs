using TeltaLia.Terminal.Snapshots;

namespace TeltaLia.Avalonia.Rendering;

/// <summary>One terminal row of a given width, with its snapshot page placement and search tracking.</summary>
internal sealed class TerminalRow(int preservedColumns)
{
    public int PreservedColumns { get; } = preservedColumns;

    internal GhosttySnapshotPageAllocation? SnapshotAllocation { get; set; }

    internal int SnapshotAllocationRow { get; set; }

    internal bool SnapshotAllocationUnmodified { get; set; }

    internal TerminalSearchChangeToken? SearchChanges { get; private set; }

    internal bool ObservesSearchChanges { get; private set; }

    internal void TrackSearchChanges(TerminalSearchChangeToken token, bool observeChanges)
    {
        SearchChanges = token;
        ObservesSearchChanges = observeChanges;
    }
}
