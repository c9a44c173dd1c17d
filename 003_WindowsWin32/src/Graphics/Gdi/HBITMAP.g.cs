namespace Windows.Win32.Graphics.Gdi
{
    /// <summary>The native HBITMAP type is as a lightweight struct over either 32-bit or 64-bit integer, depending on architecture.</summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    [global::System.Diagnostics.DebuggerDisplay("{Value}")]
    internal readonly unsafe struct HBITMAP : global::System.IEquatable<HBITMAP>
    {
        /// <summary>The raw value of the underlying handle.</summary>
        internal readonly void* Value;
        /// <summary>Initializes a new instance of the <see cref="HBITMAP" /> struct.</summary>
        /// <param name="value">The raw value of the underlying handle.</param>
        internal HBITMAP(void* value) => this.Value = value;

        /// <summary>Initializes a new instance of the <see cref="HBITMAP" /> struct.</summary>
        /// <param name="value">The raw value of the underlying handle.</param>
        internal HBITMAP(nint value)
            : this((void*)value)
        {
        }
        /// <summary>Gets a null <see cref="HBITMAP" />.</summary>
        internal static HBITMAP Null => default;
        /// <summary>Gets a value indicating whether the <see cref="Value" /> is null.</summary>
        internal bool IsNull => Value == null;
        /// <summary>Returns the value of this instance.</summary>
        public static implicit operator void*(HBITMAP value) => value.Value;

        public static explicit operator HBITMAP(void* value) => new HBITMAP(value);
        public static bool operator ==(HBITMAP left, HBITMAP right) => left.Value == right.Value;
        public static bool operator !=(HBITMAP left, HBITMAP right) => !(left == right);
        /// <inheritdoc/>
        public bool Equals(HBITMAP other) => Value == other.Value;
        /// <inheritdoc/>
        public override bool Equals(object? obj) => obj is HBITMAP other && Equals(other);
        /// <inheritdoc/>
        public override int GetHashCode() => unchecked((int)Value);
        /// <inheritdoc/>
        public override string ToString() => $"0x{((nuint)Value):x}";
        /// <summary>Returns the value of this instance as a <see cref="global::System.IntPtr"/>.</summary>
        public static implicit operator nint(HBITMAP value) => new nint(value.Value);
        /// <summary>Returns the value of this instance as a <see cref="global::System.UIntPtr"/>.</summary>
        public static explicit operator HBITMAP(nint value) => new HBITMAP(value.ToPointer());
        /// <summary>Returns the value of this instance as a <see cref="global::System.UIntPtr"/>.</summary>
        public static explicit operator HBITMAP(nuint value) => new HBITMAP(value.ToPointer());

        /// <summary>Returns an instance of <see cref="HBITMAP"/> as an instance of <see cref="global::Windows.Win32.Graphics.Gdi.HGDIOBJ" />.</summary>
        /// <returns>An instance of <see cref="global::Windows.Win32.Graphics.Gdi.HGDIOBJ" />.</returns>
        public static implicit operator HGDIOBJ(HBITMAP value) => new HGDIOBJ(value.Value);
    }
}
