/*
 * Immutable records holding Kitty graphics snapshot data: each placement's position, offsets and
 * source rectangle, placements grouped under an integer key, and image pixel payloads.
 */
namespace TeltaLia.Terminal.Snapshots;

internal sealed record GhosttySnapshotKittyPlacement(
    GhosttySnapshotKittyKey Key,
    byte Location,
    ushort Page,
    ushort Row,
    ushort Column,
    GhosttySnapshotKittyKey Parent,
    int Horizontal,
    int Vertical,
    uint OffsetX,
    uint OffsetY,
    uint SourceX,
    uint SourceY,
    uint SourceWidth,
    uint SourceHeight,
    uint Columns,
    uint Rows,
    int Z);

/// <summary>
/// Record equality compares Placements by array reference, not element by element.
/// </summary>
internal sealed record GhosttySnapshotKittyPagePlacements(
    int Key,
    GhosttySnapshotKittyPlacement[] Placements);

/// <summary>
/// DeclaredLength is kept separately from Pixels, and nothing here checks it against Pixels.Length.
/// </summary>
internal sealed record GhosttySnapshotKittyPayload(
    int Key,
    uint ImageId,
    uint Frame,
    ulong DeclaredLength,
    System.ReadOnlyMemory<byte> Pixels);
