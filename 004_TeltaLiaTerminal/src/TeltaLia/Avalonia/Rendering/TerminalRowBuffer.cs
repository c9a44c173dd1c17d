/*
 * Stores terminal rows in a circular array where logical row 0 sits at physical slot _head, so
 * dropping the oldest rows or prepending rows moves the head instead of shifting every element.
 * Replacing, prepending, clearing and removing from the middle or the tail invalidate the history
 * layout epoch. RemoveFirst keeps the epoch and advances HistoryOrigin instead, and Add leaves
 * both unchanged. Once a search change token exists, each added row is bound to it and each
 * structural change invalidates its structure. Growth and compaction copy rows into a new array in
 * logical order and reset the head to zero.
 */
using System.Collections.Generic;

namespace TeltaLia.Avalonia.Rendering;

/// <summary>
/// Compact ring-backed row collection with the small amount of list-shaped API the
/// renderer and interaction code rely on.
/// </summary>
internal sealed class TerminalRowBuffer
{
    private Guid _historyLayoutEpoch;
    private bool _historyLayoutInvalidated = true;
    private TerminalRow[] _items;
    /// <summary>
    /// Physical slot of logical row 0; it is reset to 0 whenever the buffer becomes empty or the
    /// array is reallocated.
    /// </summary>
    private int _head;
    /// <summary>
    /// Stays null until a token is requested, so TrackAddedRow and the InvalidateStructure calls do
    /// nothing before then.
    /// </summary>
    private TerminalSearchChangeToken? _searchChanges;

    /// <summary>
    /// A capacity of zero starts with an empty array, so the first Add grows it to 4 slots.
    /// </summary>
    public TerminalRowBuffer(int capacity = 0) =>
        _items = capacity > 0 ? new TerminalRow[capacity] : Array.Empty<TerminalRow>();

    public int Count { get; private set; }

    /// <summary>
    /// Returns a layout identity for the stable-history prefix. After RemoveFirst removes the
    /// oldest retained lines, <see cref="HistoryOrigin"/> keeps the identities aligned.
    /// </summary>
    internal Guid HistoryLayoutEpoch
    {
        get
        {
            // Several invalidations between reads still produce only one new Guid, on the next
            // read.
            if (_historyLayoutInvalidated)
            {
                _historyLayoutEpoch = Guid.NewGuid();
                _historyLayoutInvalidated = false;
            }
            return _historyLayoutEpoch;
        }
    }

    internal long HistoryOrigin { get; private set; }

    internal void InvalidateHistoryLayout()
    {
        _historyLayoutInvalidated = true;
        // The origin restarts at 0 because a fresh epoch counts from the current first row.
        HistoryOrigin = 0;
    }

    /// <summary>
    /// Copies only the identity state and no rows, so both buffers report the same epoch and
    /// origin.
    /// </summary>
    internal void CopyHistoryLayoutFrom(TerminalRowBuffer source)
    {
        _historyLayoutEpoch = source._historyLayoutEpoch;
        _historyLayoutInvalidated = source._historyLayoutInvalidated;
        HistoryOrigin = source.HistoryOrigin;
    }

    /// <summary>
    /// Returns any existing token as is, even one that needs rebinding; only when none exists is a
    /// new one built with activeStart 0.
    /// </summary>
    internal TerminalSearchChangeToken GetSearchChangeToken() =>
        _searchChanges ?? GetSearchChangeToken(0);

    internal TerminalSearchChangeToken GetSearchChangeToken(int activeStart)
    {
        TerminalSearchChangeToken? existing = _searchChanges;
        if (existing is { RequiresRebinding: false } && existing.ActiveStart == activeStart)
            return existing;

        TerminalSearchChangeToken token = new(structureVersion: 0, activeStart);
        // Only rows before activeStart observe changes. For example, with activeStart 3 and Count
        // 5, rows 0 to 2 observe and rows 3 and 4 are tracked without observing.
        for (int index = 0; index < Count; index++)
            this[index].TrackSearchChanges(token, observeChanges: index < activeStart);
        return _searchChanges = token;
    }

    public TerminalRow this[int index]
    {
        get
        {
            // Casting to uint makes a negative index a huge value, so one check rejects both
            // negative and too-large indexes.
            ArgumentOutOfRangeException.ThrowIfGreaterThanOrEqual((uint)index, (uint)Count);
            return _items[PhysicalIndex(index)];
        }
        set
        {
            ArgumentOutOfRangeException.ThrowIfGreaterThanOrEqual((uint)index, (uint)Count);
            ArgumentNullException.ThrowIfNull(value);
            TrackAddedRow(value);
            InvalidateHistoryLayout();
            _items[PhysicalIndex(index)] = value;
        }
    }

    public void Add(TerminalRow row)
    {
        ArgumentNullException.ThrowIfNull(row);
        EnsureCapacity(Count + 1);
        TrackAddedRow(row);
        _items[PhysicalIndex(Count)] = row;
        Count++;
    }

    public void AddRange(IEnumerable<TerminalRow> rows)
    {
        ArgumentNullException.ThrowIfNull(rows);
        // Pre-sizes only when the count is known up front, avoiding repeated doublings during the
        // loop.
        if (rows is ICollection<TerminalRow> collection)
            EnsureCapacity(Count + collection.Count);

        foreach (TerminalRow row in rows)
            Add(row);
    }

    internal void PrependRange(ReadOnlySpan<TerminalRow> rows)
    {
        if (rows.IsEmpty) return;
        InvalidateHistoryLayout();
        // All rows are checked before any slot or the head changes, so a null leaves the contents
        // untouched.
        foreach (TerminalRow row in rows)
            ArgumentNullException.ThrowIfNull(row);

        int newCount = checked(Count + rows.Length);
        EnsureCapacity(newCount);
        // Steps the head back around the ring. For example, with 8 slots, head 1 and 3 rows,
        // newHead is (1 + 8 - 3) % 8 = 6, and the rows land in slots 6, 7 and 0.
        int newHead = (int)(((long)_head + _items.Length - rows.Length % _items.Length) % _items.Length);
        for (int index = 0; index < rows.Length; index++)
        {
            TrackAddedRow(rows[index]);
            _items[(int)(((long)newHead + index) % _items.Length)] = rows[index];
        }

        _head = newHead;
        Count = newCount;
    }

    public void Clear()
    {
        InvalidateHistoryLayout();
        if (Count == 0) return;
        _searchChanges?.InvalidateStructure();
        // The live rows are either one span or wrap past the array end into two spans cleared
        // separately.
        if (_head + Count <= _items.Length)
            Array.Clear(_items, _head, Count);
        else
        {
            int firstLength = _items.Length - _head;
            Array.Clear(_items, _head, firstLength);
            Array.Clear(_items, 0, Count - firstLength);
        }
        _head = 0;
        Count = 0;
    }

    public void RemoveFirst(int count = 1)
    {
        ArgumentOutOfRangeException.ThrowIfNegative(count);
        ArgumentOutOfRangeException.ThrowIfGreaterThan(count, Count);
        if (count == 0) return;

        _searchChanges?.InvalidateStructure();
        // Clearing the vacated slots drops the ring's references to the removed rows.
        ClearPhysicalRange(_head, count);
        // Raising the origin keeps the epoch valid. After removing 10 rows from origin 0, the
        // origin is 10, and the new row 0 was row 10 before.
        HistoryOrigin = checked(HistoryOrigin + count);
        _head = Count == count ? 0 : (_head + count) % _items.Length;
        Count -= count;
    }

    public void RemoveRange(int index, int count)
    {
        ArgumentOutOfRangeException.ThrowIfNegative(index);
        ArgumentOutOfRangeException.ThrowIfNegative(count);
        if (index > Count || count > Count - index)
            throw new ArgumentOutOfRangeException(nameof(count));
        if (count == 0) return;
        if (index == 0)
        {
            RemoveFirst(count);
            return;
        }
        if (index + count == Count)
        {
            RemoveTail(count);
            return;
        }

        // Compacting puts the head at 0, so the logical indexes below can be used directly as
        // array positions.
        Compact();
        InvalidateHistoryLayout();
        _searchChanges?.InvalidateStructure();
        Array.Copy(_items, index + count, _items, index, Count - index - count);
        // For example, with Count 6, index 2 and count 2, rows 4 and 5 move to 2 and 3, then slots
        // 4 and 5 are cleared.
        Array.Clear(_items, Count - count, count);
        Count -= count;
    }

    public IEnumerator<TerminalRow> GetEnumerator()
    {
        for (int index = 0; index < Count; index++)
            yield return this[index];
    }

    private void RemoveTail(int count)
    {
        InvalidateHistoryLayout();
        _searchChanges?.InvalidateStructure();
        ClearPhysicalRange(PhysicalIndex(Count - count), count);
        Count -= count;
        if (Count == 0) _head = 0;
    }

    private void EnsureCapacity(int desiredCapacity)
    {
        if (desiredCapacity <= _items.Length) return;
        // Doubles, with at least 4 and at most Array.MaxLength, unless the request is larger. For
        // example, 4 slots needing 5 become 8.
        int newCapacity = (int)Math.Max(desiredCapacity, Math.Min(Array.MaxLength, Math.Max(4L, (long)_items.Length * 2)));
        var newItems = new TerminalRow[newCapacity];
        CopyLogicalTo(newItems);
        _items = newItems;
        _head = 0;
    }

    private void Compact()
    {
        if (_head == 0 || Count == 0) return;
        // Capacity is kept, so compaction only reorders and never shrinks.
        var newItems = new TerminalRow[Math.Max(Count, _items.Length)];
        CopyLogicalTo(newItems);
        _items = newItems;
        _head = 0;
    }

    private void CopyLogicalTo(TerminalRow[] destination)
    {
        if (Count == 0) return;
        if (_head + Count <= _items.Length)
            Array.Copy(_items, _head, destination, 0, Count);
        else
        {
            int firstLength = _items.Length - _head;
            Array.Copy(_items, _head, destination, 0, firstLength);
            Array.Copy(_items, 0, destination, firstLength, Count - firstLength);
        }
    }

    private void ClearPhysicalRange(int physicalIndex, int count)
    {
        if (physicalIndex + count <= _items.Length)
            Array.Clear(_items, physicalIndex, count);
        else
        {
            int firstLength = _items.Length - physicalIndex;
            Array.Clear(_items, physicalIndex, firstLength);
            Array.Clear(_items, 0, count - firstLength);
        }
    }

    /// <summary>
    /// Called only after the indexer's Count check or after growth, so the array is non-empty and
    /// the modulo cannot divide by zero.
    /// </summary>
    private int PhysicalIndex(int logicalIndex) => (_head + logicalIndex) % _items.Length;

    private void TrackAddedRow(TerminalRow row)
    {
        TerminalSearchChangeToken? token = _searchChanges;
        if (token == null) return;
        token.InvalidateStructure();
        row.TrackSearchChanges(token, observeChanges: true);
    }
}
