namespace TeltaLia.Terminal.Snapshots
{
    /// <summary>
    /// The Kitty image state of one screen: its key, the next ids, the images, their placements
    /// and the raw bytes of an image still loading.
    /// </summary>
    internal sealed record GhosttySnapshotKittyStorage(
        int Key,
        uint NextImageId,
        uint NextPlacementId,
        GhosttySnapshotKittyImage[] Images,
        GhosttySnapshotKittyPlacement[] Placements,
        byte[] Loading);

    /// <summary>A growable byte writer, passed by ref.</summary>
    internal struct GhosttySnapshotRecordBuffer
    {
        private byte[]? _bytes;
        private int _length;

        internal readonly ReadOnlySpan<byte> Written => _bytes.AsSpan(0, _length);

        internal void WriteByte(byte value)
        {
            Reserve(1);
            _bytes![_length++] = value;
        }

        internal void Write(ReadOnlySpan<byte> bytes)
        {
            Reserve(bytes.Length);
            bytes.CopyTo(_bytes.AsSpan(_length));
            _length += bytes.Length;
        }

        private void Reserve(int count)
        {
            var needed = checked(_length + count);
            if (_bytes is not null && needed <= _bytes.Length)
                return;
            Array.Resize(ref _bytes, Math.Max(needed, Math.Max(64, (_bytes?.Length ?? 0) * 2)));
        }
    }
}
