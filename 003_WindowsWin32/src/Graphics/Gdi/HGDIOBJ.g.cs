namespace Windows.Win32.Graphics.Gdi
{
    /// <summary>The native HGDIOBJ type is as a lightweight struct over either 32-bit or 64-bit integer, depending on architecture.</summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    [global::System.Diagnostics.DebuggerDisplay("{Value}")]
    internal readonly unsafe struct HGDIOBJ : global::System.IEquatable<HGDIOBJ>
    {
        /// <summary>The raw value of the underlying handle.</summary>
        internal readonly void* Value;
        /// <summary>Initializes a new instance of the <see cref="HGDIOBJ" /> struct.</summary>
        /// <param name="value">The raw value of the underlying handle.</param>
        internal HGDIOBJ(void* value) => this.Value = value;

        /// <summary>Initializes a new instance of the <see cref="HGDIOBJ" /> struct.</summary>
        /// <param name="value">The raw value of the underlying handle.</param>
        internal HGDIOBJ(nint value)
            : this((void*)value)
        {
        }
        /// <summary>Gets a null <see cref="HGDIOBJ" />.</summary>
        internal static HGDIOBJ Null => default;
        /// <summary>Gets a value indicating whether the <see cref="Value" /> is null.</summary>
        internal bool IsNull => Value == null;
        /// <summary>Returns the value of this instance.</summary>
        public static implicit operator void*(HGDIOBJ value) => value.Value;

        public static explicit operator HGDIOBJ(void* value) => new HGDIOBJ(value);
        public static bool operator ==(HGDIOBJ left, HGDIOBJ right) => left.Value == right.Value;
        public static bool operator !=(HGDIOBJ left, HGDIOBJ right) => !(left == right);
        /// <inheritdoc/>
        public bool Equals(HGDIOBJ other) => Value == other.Value;
        /// <inheritdoc/>
        public override bool Equals(object? obj) => obj is HGDIOBJ other && Equals(other);
        /// <inheritdoc/>
        public override int GetHashCode() => unchecked((int)Value);
        /// <inheritdoc/>
        public override string ToString() => $"0x{((nuint)Value):x}";
        /// <summary>Returns the value of this instance as a <see cref="global::System.IntPtr"/>.</summary>
        public static implicit operator nint(HGDIOBJ value) => new nint(value.Value);
        /// <summary>Returns the value of this instance as a <see cref="global::System.UIntPtr"/>.</summary>
        public static explicit operator HGDIOBJ(nint value) => new HGDIOBJ(value.ToPointer());
        /// <summary>Returns the value of this instance as a <see cref="global::System.UIntPtr"/>.</summary>
        public static explicit operator HGDIOBJ(nuint value) => new HGDIOBJ(value.ToPointer());
    }
}
