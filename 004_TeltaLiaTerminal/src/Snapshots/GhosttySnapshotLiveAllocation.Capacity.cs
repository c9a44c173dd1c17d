using TeltaLia.Avalonia.Rendering;

namespace TeltaLia.Terminal.Snapshots
{
    internal static partial class GhosttySnapshotLiveAllocation
    {
        /// <summary>
        /// The capacity a page needs for <paramref name="rows"/>: at least its current capacity,
        /// widened to the widest row and lengthened to the highest row index, with the metadata
        /// areas aligned. False where a count does not fit its field.
        /// </summary>
        private static bool TryMeasureCapacity(TerminalScreen screen, List<TerminalRow> rows,
            GhosttySnapshotAllocation allocation, GhosttySnapshotPageCapacity capacity,
            out GhosttySnapshotPageCapacity measured)
        {
            measured = capacity;
            ulong columns = capacity.Columns, rowCount = capacity.Rows;
            foreach (var row in rows)
            {
                if (row.PreservedColumns < 1)
                    return false;
                columns = Math.Max(columns, (ulong)row.PreservedColumns);
                rowCount = Math.Max(rowCount, (ulong)row.SnapshotAllocationRow + 1);
            }
            var graphemeBytes = Align(capacity.GraphemeBytes, GhosttySnapshotAllocation.AreaAlignment);
            var hyperlinkBytes = Align(capacity.HyperlinkBytes, GhosttySnapshotAllocation.AreaAlignment);
            var stringBytes = Align(capacity.StringBytes, GhosttySnapshotAllocation.AreaAlignment);
            if (columns > ushort.MaxValue || rowCount > ushort.MaxValue ||
                Math.Max(graphemeBytes, Math.Max(hyperlinkBytes, stringBytes)) > uint.MaxValue)
                return false;
            measured = new((ushort)columns, (ushort)rowCount, capacity.Styles,
                (uint)graphemeBytes, (uint)hyperlinkBytes, (uint)stringBytes);
            return true;
        }
    }
}
