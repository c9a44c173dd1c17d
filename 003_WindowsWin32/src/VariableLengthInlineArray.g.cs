namespace Windows.Win32
{
    /// <summary>
    /// Provides support to interact with data structures that contain variable length inline arrays.
    /// </summary>
    /// <typeparam name="T">The element type.</typeparam>
    /// <remarks>
    /// The <see cref="VariableLengthInlineArray{T}"/> type is typically used as a member field of a data structure which
    /// contains as its last, inline field an array of structures. As that array has a variable length, it is filled with
    /// a non-public type, like <c>NATIVE_SOME_FLAGS[1]</c>. When publicly exposing this data structure, the
    /// <see cref="VariableLengthInlineArray{T}"/> type enables the hosting structure to interact with the array as a normal
    /// C# array with 0-based indexing and bounds checking that are usually not provided by the array implementation.
    /// </remarks>
    internal struct VariableLengthInlineArray<T>
        where T : unmanaged
    {
        internal T e0;

        /// <summary>
        /// Gets a reference to the element at the specified index.
        /// </summary>
        /// <param name="index">The 0-based index of the element.</param>
        /// <returns>A reference to the element.</returns>
        internal ref T this[int index]
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
            [global::System.Diagnostics.CodeAnalysis.UnscopedRef]
            get => ref global::System.Runtime.CompilerServices.Unsafe.Add(ref this.e0, index);
        }

        /// <summary>
        /// Gets this array as a <see cref="global::System.Span{T}"/>.
        /// </summary>
        /// <param name="length">The number of elements in the array.</param>
        /// <returns>A span representing the array.</returns>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        [global::System.Diagnostics.CodeAnalysis.UnscopedRef]
        internal global::System.Span<T> AsSpan(int length) => global::System.Runtime.InteropServices.MemoryMarshal.CreateSpan(ref this.e0, length);
    }
}
