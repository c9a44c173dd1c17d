namespace Windows.Win32.UI.WindowsAndMessaging
{
    /// <summary>The native HICON type is as a lightweight struct over either 32-bit or 64-bit integer, depending on architecture.</summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    [global::System.Diagnostics.DebuggerDisplay("{Value}")]
    internal readonly unsafe struct HICON : global::System.IEquatable<HICON>
    {
        /// <summary>The raw value of the underlying handle.</summary>
        internal readonly void* Value;
        /// <summary>Initializes a new instance of the <see cref="HICON" /> struct.</summary>
        /// <param name="value">The raw value of the underlying handle.</param>
        internal HICON(void* value) => this.Value = value;

        /// <summary>Initializes a new instance of the <see cref="HICON" /> struct.</summary>
        /// <param name="value">The raw value of the underlying handle.</param>
        internal HICON(nint value)
            : this((void*)value)
        {
        }
        /// <summary>Gets a null <see cref="HICON" />.</summary>
        internal static HICON Null => default;
        /// <summary>Gets a value indicating whether the <see cref="Value" /> is null.</summary>
        internal bool IsNull => Value == null;
        /// <summary>Returns the value of this instance.</summary>
        public static implicit operator void*(HICON value) => value.Value;

        public static explicit operator HICON(void* value) => new HICON(value);
        public static bool operator ==(HICON left, HICON right) => left.Value == right.Value;
        public static bool operator !=(HICON left, HICON right) => !(left == right);
        /// <inheritdoc/>
        public bool Equals(HICON other) => Value == other.Value;
        /// <inheritdoc/>
        public override bool Equals(object? obj) => obj is HICON other && Equals(other);
        /// <inheritdoc/>
        public override int GetHashCode() => unchecked((int)Value);
        /// <inheritdoc/>
        public override string ToString() => $"0x{((nuint)Value):x}";
        /// <summary>Returns the value of this instance as a <see cref="global::System.IntPtr"/>.</summary>
        public static implicit operator nint(HICON value) => new nint(value.Value);
        /// <summary>Returns the value of this instance as a <see cref="global::System.UIntPtr"/>.</summary>
        public static explicit operator HICON(nint value) => new HICON(value.ToPointer());
        /// <summary>Returns the value of this instance as a <see cref="global::System.UIntPtr"/>.</summary>
        public static explicit operator HICON(nuint value) => new HICON(value.ToPointer());
    }
}
