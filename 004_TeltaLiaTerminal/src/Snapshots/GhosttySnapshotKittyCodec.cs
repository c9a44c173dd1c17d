/*
 * Serializes Kitty graphics snapshot records to and from a little-endian binary layout. There are
 * three record kinds: a storage record with image metadata, optional animation frames, placements
 * and an opaque loading section; a per-page placement record; and a payload record carrying one
 * image's or frame's bytes. Each Read method parses with GhosttySnapshotBinaryReader, which
 * consumes a span from the front and throws EndOfStreamException on short input. Each Write method
 * emits the same fields in the same order through Write16/Write32/Write64 onto a
 * GhosttySnapshotRecordBuffer. Readers and writers must stay mirrored field for field, because
 * nothing in the layout marks field boundaries.
 */
using System.Buffers.Binary;

namespace TeltaLia.Terminal.Snapshots
{
    internal static class GhosttySnapshotKittyCodec
    {
        /// <summary>
        /// Parses a whole storage record. Finish rejects leftover bytes with InvalidDataException.
        /// The counts come first, so arrays can be sized before their records are read.
        /// </summary>
        internal static GhosttySnapshotKittyStorage ReadStorage(
            ReadOnlySpan<byte> payload)
        {
            var r = new GhosttySnapshotBinaryReader(payload);
            var key = r.ScreenKey();
            var next = r.UInt32();
            var nextPlacement = r.UInt32();
            // The header is the screen key (2 bytes), next image id, next placement id, image
            // count, placement count and the loading flag.
            uint imageCount = r.UInt32(), placementCount = r.UInt32();
            var hasLoading = r.Byte() != 0;
            // These are minimum sizes, not exact ones. An image is four four-byte fields, format,
            // flags, an 8-byte length and the animation flag (16+1+1+8+1 = 27). A placement is a
            // 9-byte key, a location byte and nine four-byte fields (9+1+36 = 46). Animation and
            // location data only make records longer.
            const int ImageRecord = 27;
            const int PlacementRecord = 46;
            // Rejects counts that cannot fit before any array is allocated. The ulong arithmetic
            // keeps a count near uint.MaxValue from overflowing; for example, 1,000 images need at
            // least 27,000 remaining bytes.
            var records = (ulong)imageCount * ImageRecord +
                (ulong)placementCount * PlacementRecord;
            if (records > (ulong)r.Remaining.Length)
                throw new EndOfStreamException();
            var images = new GhosttySnapshotKittyImage[checked((int)imageCount)];
            for (var i = 0; i < images.Length; i++)
            {
                var id = r.UInt32();
                var number = r.UInt32();
                var width = r.UInt32();
                var height = r.UInt32();
                var format = r.Byte();
                var flags = r.Byte();
                var length = r.UInt64();
                GhosttySnapshotKittyAnimation? animation = null;
                if (r.Byte() != 0)
                {
                    var state = r.Byte();
                    var maximumLoops = r.UInt32();
                    var currentLoop = r.UInt32();
                    var currentIndex = r.UInt32();
                    var rootGap = r.UInt32();
                    var frameCount = r.UInt32();
                    // Each frame is a four-byte gap and an eight-byte length, so the same up-front
                    // check uses 12 bytes per frame.
                    if ((ulong)frameCount * 12 > (ulong)r.Remaining.Length)
                        throw new EndOfStreamException();
                    var frames = new GhosttySnapshotKittyFrame[checked((int)frameCount)];
                    for (var frame = 0; frame < frames.Length; frame++)
                        frames[frame] = new GhosttySnapshotKittyFrame(
                            r.UInt32(), r.UInt64());
                    // Out-of-range values are coerced rather than rejected: a state above 2
                    // becomes 0, and a current index above the frame count becomes 0. An index
                    // equal to frameCount is kept, so with 3 frames the index may be 0 to 3.
                    animation = new GhosttySnapshotKittyAnimation(
                        state <= 2 ? state : (byte)0,
                        maximumLoops,
                        currentLoop,
                        currentIndex <= frameCount ? currentIndex : 0,
                        rootGap,
                        frames);
                }
                images[i] = new GhosttySnapshotKittyImage(
                    id, number, width, height, format, flags, length, animation);
            }
            // Placements follow all the images. In storage records, location 0 carries a page
            // number.
            var placements = ReadPlacements(ref r, placementCount, false);
            var loading = Array.Empty<byte>();
            // The loading section is not decoded into fields. SkipLoading walks its structure only
            // to find where it ends, and the exact bytes it passed over are kept so WriteStorage
            // can write them back verbatim.
            if (hasLoading)
            {
                var loadingStart = r.Remaining;
                SkipLoading(ref r);
                // The section's length is the remaining length before skipping minus the remaining
                // length after.
                loading = loadingStart[..(loadingStart.Length - r.Remaining.Length)]
                    .ToArray();
            }
            r.Finish();
            return new GhosttySnapshotKittyStorage(
                key, next, nextPlacement, images, placements, loading);
        }

        /// <summary>
        /// Parses a per-page record: screen key, count, then placements without page numbers.
        /// Trailing bytes are rejected.
        /// </summary>
        internal static GhosttySnapshotKittyPagePlacements ReadPagePlacements(
            ReadOnlySpan<byte> payload)
        {
            var reader = new GhosttySnapshotBinaryReader(payload);
            var key = reader.ScreenKey();
            var count = reader.UInt32();
            var placements = ReadPlacements(ref reader, count, true);
            reader.Finish();
            return new(key, placements);
        }

        /// <summary>
        /// Reads the 18-byte header (2-byte key, image id, frame, 8-byte length) and returns
        /// everything from offset 18 as a slice of the same memory. The length field is returned as
        /// read, alongside that slice.
        /// </summary>
        internal static GhosttySnapshotKittyPayload ReadPayload(
            ReadOnlyMemory<byte> payload)
        {
            var reader = new GhosttySnapshotBinaryReader(payload.Span);
            var key = reader.ScreenKey();
            var imageId = reader.UInt32();
            var frame = reader.UInt32();
            var length = reader.UInt64();
            return new(key, imageId, frame, length, payload[18..]);
        }

        /// <summary>
        /// Reads count placements. Each is a key, a location tag with tag-specific data, eight
        /// four-byte unsigned fields and a signed Z. When page is true, location 0 omits the page
        /// number.
        /// </summary>
        private static GhosttySnapshotKittyPlacement[] ReadPlacements(
            ref GhosttySnapshotBinaryReader r, uint count, bool page)
        {
            const int Record = 46;
            if ((ulong)count * Record > (ulong)r.Remaining.Length)
                throw new EndOfStreamException();
            var placements = new GhosttySnapshotKittyPlacement[checked((int)count)];
            for (var i = 0; i < placements.Length; i++)
            {
                var key = ReadKey(ref r);
                GhosttySnapshotKittyKey parent = default;
                var location = r.Byte();
                ushort pageNumber = 0, row = 0, column = 0;
                int horizontal = 0, vertical = 0;
                // Location 0 holds page, row and column; 1 holds nothing extra; 2 holds a parent
                // key and two signed offsets. Location 1 inside a page record, and any unknown
                // tag, are stored as byte.MaxValue, and no extra bytes are read for them.
                switch (location)
                {
                    case 0:
                        pageNumber = page ? default : r.UInt16();
                        row = r.UInt16();
                        column = r.UInt16();
                        break;
                    case 1:
                        if (page)
                            location = byte.MaxValue;
                        break;
                    case 2:
                        parent = ReadKey(ref r);
                        horizontal = r.Int32();
                        vertical = r.Int32();
                        break;
                    default:
                        location = byte.MaxValue;
                        break;
                }
                // C# evaluates arguments left to right, so these reads take the fields in the
                // order WritePlacement writes them, OffsetX through Z.
                placements[i] = new GhosttySnapshotKittyPlacement(
                    key, location, pageNumber, row, column, parent,
                    horizontal, vertical, r.UInt32(), r.UInt32(), r.UInt32(),
                    r.UInt32(), r.UInt32(), r.UInt32(), r.UInt32(), r.UInt32(),
                    r.Int32());
            }
            return placements;
        }

        /// <summary>
        /// A key is nine bytes: a four-byte image id, a one-byte tag and a four-byte id, matching
        /// WriteKey.
        /// </summary>
        internal static GhosttySnapshotKittyKey ReadKey(
            ref GhosttySnapshotBinaryReader reader)
            => new(reader.UInt32(), reader.Byte(), reader.UInt32());

        /// <summary>
        /// Advances over the loading section: 36 fixed bytes, then an optional 66-byte block and an
        /// optional 61-byte block, each behind a flag byte, then a four-byte length and that many
        /// bytes. Any short read throws EndOfStreamException.
        /// </summary>
        private static void SkipLoading(ref GhosttySnapshotBinaryReader reader)
        {
            reader.Bytes(36);
            if (reader.Byte() != 0)
                reader.Bytes(66);
            if (reader.Byte() != 0)
                reader.Bytes(61);
            var count = reader.UInt32();
            // count is compared as a long against the remaining length, so once it passes, the int
            // cast below cannot overflow.
            if (count > reader.Remaining.Length)
                throw new EndOfStreamException();
            reader.Bytes(checked((int)count));
        }

        /// <summary>
        /// Mirrors ReadStorage. The checked cast throws OverflowException for a key outside ushort
        /// range, although the reader accepts only 0 or 1.
        /// </summary>
        internal static void WriteStorage(
            ref GhosttySnapshotRecordBuffer writer,
            GhosttySnapshotKittyStorage value)
        {
            Write16(ref writer, checked((ushort)value.Key));
            Write32(ref writer, value.NextImageId);
            Write32(ref writer, value.NextPlacementId);
            Write32(ref writer, (uint)value.Images.Length);
            Write32(ref writer, (uint)value.Placements.Length);
            // The flag comes from the section's length, so an empty Loading array writes nothing
            // after the placements and reads back as empty.
            writer.WriteByte((byte)(value.Loading.Length == 0 ? 0 : 1));
            foreach (var image in value.Images)
            {
                Write32(ref writer, image.Id);
                Write32(ref writer, image.Number);
                Write32(ref writer, image.Width);
                Write32(ref writer, image.Height);
                writer.WriteByte(image.Format);
                writer.WriteByte(image.Flags);
                Write64(ref writer, image.Length);
                // This presence byte is what ReadStorage tests before reading the animation block.
                writer.WriteByte((byte)(image.Animation == null ? 0 : 1));
                var animation = image.Animation;
                if (animation == null)
                    continue;
                writer.WriteByte(animation.State);
                Write32(ref writer, animation.MaximumLoops);
                Write32(ref writer, animation.CurrentLoop);
                Write32(ref writer, animation.CurrentIndex);
                Write32(ref writer, animation.RootGap);
                Write32(ref writer, (uint)animation.Frames.Length);
                foreach (var frame in animation.Frames)
                {
                    Write32(ref writer, frame.Gap);
                    Write64(ref writer, frame.Length);
                }
            }
            foreach (var placement in value.Placements)
                WritePlacement(ref writer, placement, false);
            // The captured loading bytes already include their own flags and length prefix, so
            // they are written unchanged.
            writer.Write(value.Loading);
        }

        internal static void WritePagePlacements(
            ref GhosttySnapshotRecordBuffer writer,
            GhosttySnapshotKittyPagePlacements value)
        {
            Write16(ref writer, checked((ushort)value.Key));
            Write32(ref writer, (uint)value.Placements.Length);
            foreach (var placement in value.Placements)
                WritePlacement(ref writer, placement, true);
        }

        internal static void WritePayload(
            ref GhosttySnapshotRecordBuffer writer, int key, uint imageId,
            uint frame, ReadOnlySpan<byte> bytes)
        {
            // This is the fixed 18-byte header that ReadPayload skips with payload[18..].
            Write16(ref writer, checked((ushort)key));
            Write32(ref writer, imageId);
            Write32(ref writer, frame);
            Write64(ref writer, (ulong)bytes.Length);
            writer.Write(bytes);
        }

        /// <summary>
        /// Writes the layout ReadPlacements reads. Any location other than 0 and 2 adds no bytes
        /// after the tag.
        /// </summary>
        private static void WritePlacement(
            ref GhosttySnapshotRecordBuffer w,
            GhosttySnapshotKittyPlacement p, bool page)
        {
            WriteKey(ref w, p.Key);
            w.WriteByte(p.Location);
            switch (p.Location)
            {
                case 0:
                    if (!page) Write16(ref w, p.Page);
                    Write16(ref w, p.Row);
                    Write16(ref w, p.Column);
                    break;
                case 2:
                    WriteKey(ref w, p.Parent);
                    // Signed offsets are written as their unsigned bit patterns and the reader's
                    // Int32 reinterprets them back, so -1 round-trips through 0xFFFFFFFF.
                    Write32(ref w, (uint)p.Horizontal);
                    Write32(ref w, (uint)p.Vertical);
                    break;
            }
            Write32(ref w, p.OffsetX); Write32(ref w, p.OffsetY);
            Write32(ref w, p.SourceX); Write32(ref w, p.SourceY);
            Write32(ref w, p.SourceWidth); Write32(ref w, p.SourceHeight);
            Write32(ref w, p.Columns); Write32(ref w, p.Rows);
            Write32(ref w, (uint)p.Z);
        }

        private static void WriteKey(ref GhosttySnapshotRecordBuffer w,
            GhosttySnapshotKittyKey key)
        {
            Write32(ref w, key.ImageId);
            w.WriteByte(key.Tag);
            Write32(ref w, key.Id);
        }

        /// <summary>
        /// Each Write helper encodes little-endian into a stack buffer and appends it, matching the
        /// reader's BinaryPrimitives calls.
        /// </summary>
        internal static void Write16(ref GhosttySnapshotRecordBuffer w,
            ushort value)
        {
            Span<byte> b = stackalloc byte[2];
            BinaryPrimitives.WriteUInt16LittleEndian(b, value);
            w.Write(b);
        }

        internal static void Write32(ref GhosttySnapshotRecordBuffer w,
            uint value)
        {
            Span<byte> b = stackalloc byte[4];
            BinaryPrimitives.WriteUInt32LittleEndian(b, value);
            w.Write(b);
        }

        internal static void Write64(ref GhosttySnapshotRecordBuffer w,
            ulong value)
        {
            Span<byte> b = stackalloc byte[8];
            BinaryPrimitives.WriteUInt64LittleEndian(b, value);
            w.Write(b);
        }
    }

    /// <summary>
    /// A forward-only reader: each read slices the consumed bytes off the front. It is passed by
    /// ref to helpers so that their reads advance the caller's position.
    /// </summary>
    internal ref struct GhosttySnapshotBinaryReader
    {
        private ReadOnlySpan<byte> _remaining;

        public GhosttySnapshotBinaryReader(ReadOnlySpan<byte> bytes)
            => _remaining = bytes;

        internal ReadOnlySpan<byte> Remaining
        {
            readonly get => _remaining;
            private set => _remaining = value;
        }

        /// <summary>
        /// Returns the next count bytes as a slice of the input and advances past them. A negative
        /// or oversized count throws EndOfStreamException without advancing.
        /// </summary>
        internal ReadOnlySpan<byte> Bytes(int count)
        {
            if (count < 0 || count > Remaining.Length)
                throw new EndOfStreamException();
            var value = Remaining[..count];
            Remaining = Remaining[count..];
            return value;
        }

        internal byte Byte()
            => Bytes(1)[0];

        internal ushort UInt16()
            => BinaryPrimitives.ReadUInt16LittleEndian(Bytes(2));

        internal uint UInt32()
            => BinaryPrimitives.ReadUInt32LittleEndian(Bytes(4));

        /// <summary>
        /// Reinterprets the bits as two's complement, so 0xFFFFFFFF yields -1.
        /// </summary>
        internal int Int32()
            => unchecked((int)UInt32());

        internal ulong UInt64()
            => BinaryPrimitives.ReadUInt64LittleEndian(Bytes(8));

        /// <summary>
        /// Only keys 0 and 1 are accepted; any other value throws InvalidDataException.
        /// </summary>
        internal int ScreenKey()
        {
            var key = UInt16();
            if (key > 1)
                throw new InvalidDataException(
                    "Invalid Kitty snapshot screen key.");
            return key;
        }

        /// <summary>
        /// Called after the last field so that records with extra bytes are rejected.
        /// </summary>
        internal void Finish()
        {
            if (!Remaining.IsEmpty)
                throw new InvalidDataException(
                    "Trailing Kitty snapshot record bytes.");
        }
    }
}
