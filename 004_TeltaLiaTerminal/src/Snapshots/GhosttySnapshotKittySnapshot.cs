/*
 * Models kitty image records from a terminal snapshot and checks that each recorded byte length
 * matches its pixel dimensions.
 */
namespace TeltaLia.Terminal.Snapshots;

internal sealed record GhosttySnapshotKittyImage(
    uint Id,
    uint Number,
    uint Width,
    uint Height,
    byte Format,
    byte Flags,
    ulong Length,
    GhosttySnapshotKittyAnimation Animation)
{
    /// <summary>
    /// A null expected length never equals Length, so unlisted formats and overflow fail; each
    /// animation frame must hold four bytes per pixel.
    /// </summary>
    internal bool Valid =>
        Id != 0
        && ExpectedLength(Width, Height, Format) == Length
        && Length > 0
        && (Animation is null
            || Array.TrueForAll(
                Animation.Frames,
                f => f.Length == ExpectedLength(Width, Height, 1)));

    /// <summary>
    /// Example: 2 by 3 in format 0 gives 6 pixels times 3, so 18; zero pixels or an overflowing
    /// product give null.
    /// </summary>
    internal static ulong? ExpectedLength(uint width, uint height, byte format)
    {
        var multiplier = format switch
        {
            0 => 3u,
            1 => 4u,
            3 => 2u,
            4 => 1u,
            _ => 0u,
        };
        var pixels = (ulong)width * height;
        return pixels > 0 && multiplier > 0 && pixels <= ulong.MaxValue / multiplier
            ? pixels * multiplier
            : null;
    }
}

internal sealed record GhosttySnapshotKittyAnimation(
    byte State,
    uint MaximumLoops,
    uint CurrentLoop,
    uint CurrentIndex,
    uint RootGap,
    GhosttySnapshotKittyFrame[] Frames);

internal readonly record struct GhosttySnapshotKittyFrame(uint Gap, ulong Length);

internal readonly record struct GhosttySnapshotKittyKey(uint ImageId, byte Tag, uint Id)
{
    /// <summary>
    /// Tag 1 also requires a nonzero Id.
    /// </summary>
    internal bool Valid =>
        ImageId != 0
        && Tag <= 1
        && (Tag != 1 || Id != 0);
}
