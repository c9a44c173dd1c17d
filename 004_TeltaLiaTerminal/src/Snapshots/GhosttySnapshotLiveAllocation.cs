/*
 * Assigns terminal rows to page allocations and estimates the bytes a snapshot of them needs. A
 * GhosttySnapshotPageAllocation pairs a capacity with optional style, grapheme and hyperlink
 * storage restored from a snapshot. Measure first finds how many rows each existing allocation
 * already holds, then packs unassigned rows into pages, then measures each page, replacing it
 * through the screen when its capacity changes. It sums allocated bytes with saturation. A total
 * of ulong.MaxValue means the rows cannot be represented, and the pages responsible are returned
 * in unrepresentable.
 */
using TeltaLia.Avalonia.Rendering;

namespace TeltaLia.Terminal.Snapshots
{
    /// <summary>
    /// Measure uses instances as dictionary keys, and with no equality override each instance forms
    /// its own group of rows.
    /// </summary>
    internal sealed class GhosttySnapshotPageAllocation(
        GhosttySnapshotPageCapacity capacity,
        GhosttySnapshotStyleStorage? restoredStyles = null,
        bool metadataOverflow = false,
        GhosttySnapshotGraphemeStorage? restoredGraphemes = null,
        GhosttySnapshotHyperlinkStorage? restoredHyperlinks = null)
    {
        private GhosttySnapshotStyleStorage? _styles = restoredStyles;
        private GhosttySnapshotGraphemeStorage? _graphemes = restoredGraphemes;
        private GhosttySnapshotHyperlinkStorage? _hyperlinks = restoredHyperlinks;

        internal GhosttySnapshotPageCapacity Capacity { get; } = capacity;

        internal bool MetadataOverflow { get; } = metadataOverflow;

        internal bool HasStyleSeed => _styles is not null;

        /// <summary>
        /// Returns the seed's Copy() if storage was restored, otherwise new storage sized from
        /// Capacity.Styles. The seed field is never reassigned, so repeated calls start from the
        /// same restored state.
        /// </summary>
        internal GhosttySnapshotStyleStorage CopyRestoredStyles()
            => _styles?.Copy() ?? new(Capacity.Styles);

        internal bool HasGraphemeSeed => _graphemes is not null;

        internal GhosttySnapshotGraphemeStorage CopyRestoredGraphemes()
            => _graphemes?.Copy() ?? new(Capacity.GraphemeBytes);

        internal bool HasHyperlinkSeed => _hyperlinks is not null;

        internal GhosttySnapshotHyperlinkStorage CopyRestoredHyperlinks()
            => _hyperlinks?.Copy() ??
               new(Capacity.HyperlinkBytes, Capacity.StringBytes);
    }

    internal static partial class GhosttySnapshotLiveAllocation
    {
        /// <summary>
        /// This overload discards the set of unrepresentable pages.
        /// </summary>
        internal static ulong Measure(TerminalScreen screen, TerminalRowBuffer rows,
            GhosttySnapshotAllocation allocation)
            => Measure(screen, rows, allocation, out _);

        internal static ulong Measure(TerminalScreen screen, TerminalRowBuffer rows,
            GhosttySnapshotAllocation allocation,
            out HashSet<GhosttySnapshotPageAllocation>? unrepresentable)
        {
            unrepresentable = null;
            var allocations = new Dictionary<GhosttySnapshotPageAllocation,
                List<TerminalRow>>();
            var allocationRows = new Dictionary<GhosttySnapshotPageAllocation, int>();
            // The first pass records, for each allocation, one past the highest row index any row
            // uses, which is its next free row. Rows at indexes 0, 1 and 2 give 3.
            for (var i = 0; i < rows.Count; i++)
            {
                var row = rows[i];
                if (row.SnapshotAllocation is { } rowAllocation)
                {
                    allocationRows.TryGetValue(rowAllocation, out var observed);
                    allocationRows[rowAllocation] = Math.Max(observed,
                        row.SnapshotAllocationRow + 1);
                }
            }
            var total = 0ul;
            GhosttySnapshotPageAllocation? emptyPage = null;
            // The second pass assigns rows that have no allocation. emptyPage is the page seen
            // most recently, so a new row joins the preceding row's page when the widths match and
            // a row is free. Otherwise a fresh page is started at row 0. For example, on a 4-row
            // page whose next free row is 3, one new row takes row 3 and the next starts a new
            // page.
            for (var i = 0; i < rows.Count; i++)
            {
                var row = rows[i];
                var page = row.SnapshotAllocation;
                if (page is null)
                {
                    var columns = row.PreservedColumns;
                    // A width that a two-byte column count cannot hold makes the result
                    // ulong.MaxValue, returned before any page is measured.
                    if (columns is < 1 or > ushort.MaxValue)
                        return ulong.MaxValue;
                    var nextRow = emptyPage is null ? 0 :
                        allocationRows[emptyPage];
                    if (emptyPage is null ||
                        emptyPage.Capacity.Columns != row.PreservedColumns ||
                        nextRow >= emptyPage.Capacity.Rows)
                    {
                        emptyPage = new(allocation.InitialCapacity(
                            row.PreservedColumns));
                        nextRow = 0;
                    }
                    page = emptyPage;
                    row.SnapshotAllocation = page;
                    row.SnapshotAllocationRow = nextRow;
                    // The row is marked modified so the third pass recomputes its page's capacity
                    // instead of reusing it.
                    row.SnapshotAllocationUnmodified = false;
                    allocationRows[page] = nextRow + 1;
                }
                else
                {
                    emptyPage = page;
                }
                if (!allocations.TryGetValue(page, out var values))
                    allocations.Add(page, values = []);
                values.Add(row);
            }
            // The third pass tells the screen which rows each page holds. A page whose rows are
            // all unmodified keeps its capacity; otherwise its capacity is measured from the rows.
            foreach (var (page, values) in allocations)
            {
                screen.SnapshotRowsObserved(page, values);
                var unchanged = true;
                foreach (var value in values)
                    unchanged &= value.SnapshotAllocationUnmodified;
                if (unchanged)
                {
                    // A page with metadata overflow cannot be counted. It forces the total to
                    // ulong.MaxValue, and Add keeps the total saturated from then on.
                    if (page.MetadataOverflow)
                    {
                        (unrepresentable ??= []).Add(page);
                        total = ulong.MaxValue;
                    }
                    else
                        total = Add(total, allocation.AllocatedBytes(page.Capacity));
                    continue;
                }
                if (!TryMeasureCapacity(screen, values, allocation,
                        page.Capacity, out var capacity))
                {
                    (unrepresentable ??= []).Add(page);
                    total = ulong.MaxValue;
                    continue;
                }
                // A page is reused only when the measured capacity matches and it has no overflow.
                // Otherwise a new allocation is built and the screen returns the one to install,
                // which may carry overflow and is checked below.
                var measured = capacity == page.Capacity &&
                    !page.MetadataOverflow
                    ? page
                    : new(capacity);
                if (!ReferenceEquals(page, measured))
                    measured = screen.SnapshotAllocationReplaced(page,
                        measured, values);
                foreach (var value in values)
                {
                    value.SnapshotAllocation = measured;
                    value.SnapshotAllocationUnmodified = true;
                }
                if (measured.MetadataOverflow)
                {
                    (unrepresentable ??= []).Add(measured);
                    total = ulong.MaxValue;
                }
                else
                    total = Add(total, allocation.AllocatedBytes(capacity));
            }
            return total;
        }

        /// <summary>
        /// This add saturates instead of wrapping: left = ulong.MaxValue - 5 and right = 10 gives
        /// ulong.MaxValue.
        /// </summary>
        internal static ulong Add(ulong left, ulong right)
            => ulong.MaxValue - left < right ? ulong.MaxValue : left + right;

        /// <summary>
        /// Rounds up to a multiple of alignment, which must be a power of two for the mask to work.
        /// Bytes 13 with alignment 8 gives (13 + 7) &amp; ~7 = 16.
        /// </summary>
        internal static ulong Align(ulong bytes, ulong alignment)
            => (bytes + alignment - 1) & ~(alignment - 1);
    }
}
