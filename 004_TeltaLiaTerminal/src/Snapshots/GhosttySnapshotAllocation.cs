namespace TeltaLia.Terminal.Snapshots
{
    /// <summary>
    /// The sizes a snapshot page is made for: its grid and the bytes of its metadata areas.
    /// </summary>
    internal readonly record struct GhosttySnapshotPageCapacity(
        ushort Columns,
        ushort Rows,
        ushort Styles,
        uint GraphemeBytes,
        uint HyperlinkBytes,
        uint StringBytes);

    /// <summary>
    /// Page layout: a row table, the cell grid, then the style, grapheme, hyperlink and string
    /// areas, each aligned, the whole rounded up to whole pages.
    /// </summary>
    internal sealed class GhosttySnapshotAllocation
    {
        internal const ulong PageSize = 4096;
        internal const ulong RowBytes = 8;
        internal const ulong CellBytes = 8;
        internal const ulong StyleBytes = 16;
        internal const ulong AreaAlignment = 16;

        /// <summary>The standard page, whose size every initial capacity keeps to.</summary>
        internal static readonly GhosttySnapshotPageCapacity Standard =
            new(215, 215, 128, 8192, 4096, 2048);

        /// <summary>
        /// The standard page with <paramref name="columns"/> columns and as many rows as fit the
        /// standard page's size, at least one.
        /// </summary>
        internal GhosttySnapshotPageCapacity InitialCapacity(int columns)
        {
            var limit = AllocatedBytes(Standard);
            var capacity = Standard with { Columns = checked((ushort)columns), Rows = 1 };
            var metadata = AllocatedBytes(capacity with { Rows = 0 });
            var perRow = RowBytes + (ulong)columns * CellBytes;
            var rows = Math.Clamp(limit > metadata ? (limit - metadata) / perRow : 1, 1, ushort.MaxValue);
            // Alignment and rounding are not linear, so step back until the page fits.
            while (rows > 1 && AllocatedBytes(capacity with { Rows = (ushort)rows }) > limit)
                rows--;
            return capacity with { Rows = (ushort)rows };
        }

        internal ulong AllocatedBytes(GhosttySnapshotPageCapacity capacity)
        {
            var bytes = Area(capacity.Rows * RowBytes)
                + Area((ulong)capacity.Rows * capacity.Columns * CellBytes)
                + Area(capacity.Styles * StyleBytes)
                + Area(capacity.GraphemeBytes)
                + Area(capacity.HyperlinkBytes)
                + Area(capacity.StringBytes);
            return GhosttySnapshotLiveAllocation.Align(bytes, PageSize);
        }

        private static ulong Area(ulong bytes)
            => GhosttySnapshotLiveAllocation.Align(bytes, AreaAlignment);
    }

    /// <summary>The style table of a snapshot page.</summary>
    internal sealed class GhosttySnapshotStyleStorage(ushort capacity)
    {
        internal ulong[] Styles { get; private init; } = new ulong[capacity];

        internal GhosttySnapshotStyleStorage Copy() => new(capacity) { Styles = (ulong[])Styles.Clone() };
    }

    /// <summary>The grapheme bytes of a snapshot page.</summary>
    internal sealed class GhosttySnapshotGraphemeStorage(uint bytes)
    {
        internal byte[] Bytes { get; private init; } = new byte[bytes];

        internal GhosttySnapshotGraphemeStorage Copy() => new(bytes) { Bytes = (byte[])Bytes.Clone() };
    }

    /// <summary>The hyperlink table and its string bytes of a snapshot page.</summary>
    internal sealed class GhosttySnapshotHyperlinkStorage(uint hyperlinkBytes, uint stringBytes)
    {
        internal byte[] Hyperlinks { get; private init; } = new byte[hyperlinkBytes];

        internal byte[] Strings { get; private init; } = new byte[stringBytes];

        internal GhosttySnapshotHyperlinkStorage Copy() => new(hyperlinkBytes, stringBytes)
        {
            Hyperlinks = (byte[])Hyperlinks.Clone(),
            Strings = (byte[])Strings.Clone(),
        };
    }
}
