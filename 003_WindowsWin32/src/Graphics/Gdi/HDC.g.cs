namespace Windows.Win32.Graphics.Gdi
{
    /// <summary>The native HDC type is as a lightweight struct over either 32-bit or 64-bit integer, depending on architecture.</summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    [global::System.Diagnostics.DebuggerDisplay("{Value}")]
    internal readonly unsafe struct HDC : global::System.IEquatable<HDC>
    {
        /// <summary>The raw value of the underlying handle.</summary>
        internal readonly void* Value;
        /// <summary>Initializes a new instance of the <see cref="HDC" /> struct.</summary>
        /// <param name="value">The raw value of the underlying handle.</param>
        internal HDC(void* value) => this.Value = value;

        /// <summary>Initializes a new instance of the <see cref="HDC" /> struct.</summary>
        /// <param name="value">The raw value of the underlying handle.</param>
        internal HDC(nint value)
            : this((void*)value)
        {
        }
        /// <summary>Gets a null <see cref="HDC" />.</summary>
        internal static HDC Null => default;
        /// <summary>Gets a value indicating whether the <see cref="Value" /> is null.</summary>
        internal bool IsNull => Value == null;
        /// <summary>Returns the value of this instance.</summary>
        public static implicit operator void*(HDC value) => value.Value;

        public static explicit operator HDC(void* value) => new HDC(value);
        public static bool operator ==(HDC left, HDC right) => left.Value == right.Value;
        public static bool operator !=(HDC left, HDC right) => !(left == right);
        /// <inheritdoc/>
        public bool Equals(HDC other) => Value == other.Value;
        /// <inheritdoc/>
        public override bool Equals(object? obj) => obj is HDC other && Equals(other);
        /// <inheritdoc/>
        public override int GetHashCode() => unchecked((int)Value);
        /// <inheritdoc/>
        public override string ToString() => $"0x{((nuint)Value):x}";
        /// <summary>Returns the value of this instance as a <see cref="global::System.IntPtr"/>.</summary>
        public static implicit operator nint(HDC value) => new nint(value.Value);
        /// <summary>Returns the value of this instance as a <see cref="global::System.UIntPtr"/>.</summary>
        public static explicit operator HDC(nint value) => new HDC(value.ToPointer());
        /// <summary>Returns the value of this instance as a <see cref="global::System.UIntPtr"/>.</summary>
        public static explicit operator HDC(nuint value) => new HDC(value.ToPointer());
    }
}
