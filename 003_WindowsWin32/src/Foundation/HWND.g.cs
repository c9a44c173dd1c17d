namespace Windows.Win32.Foundation
{
    /// <summary>The native HWND type is as a lightweight struct over either 32-bit or 64-bit integer, depending on architecture.</summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    [global::System.Diagnostics.DebuggerDisplay("{Value}")]
    internal readonly unsafe struct HWND : global::System.IEquatable<HWND>
    {
        /// <summary>The raw value of the underlying handle.</summary>
        internal readonly void* Value;
        /// <summary>Initializes a new instance of the <see cref="HWND" /> struct.</summary>
        /// <param name="value">The raw value of the underlying handle.</param>
        internal HWND(void* value) => this.Value = value;

        /// <summary>Initializes a new instance of the <see cref="HWND" /> struct.</summary>
        /// <param name="value">The raw value of the underlying handle.</param>
        internal HWND(nint value)
            : this((void*)value)
        {
        }
        /// <summary>Gets a null <see cref="HWND" />.</summary>
        internal static HWND Null => default;
        /// <summary>Gets a value indicating whether the <see cref="Value" /> is null.</summary>
        internal bool IsNull => Value == null;
        /// <summary>Returns the value of this instance.</summary>
        public static implicit operator void*(HWND value) => value.Value;

        public static explicit operator HWND(void* value) => new HWND(value);
        public static bool operator ==(HWND left, HWND right) => left.Value == right.Value;
        public static bool operator !=(HWND left, HWND right) => !(left == right);
        /// <inheritdoc/>
        public bool Equals(HWND other) => Value == other.Value;
        /// <inheritdoc/>
        public override bool Equals(object? obj) => obj is HWND other && Equals(other);
        /// <inheritdoc/>
        public override int GetHashCode() => unchecked((int)Value);
        /// <inheritdoc/>
        public override string ToString() => $"0x{((nuint)Value):x}";
        /// <summary>Returns the value of this instance as a <see cref="global::System.IntPtr"/>.</summary>
        public static implicit operator nint(HWND value) => new nint(value.Value);
        /// <summary>Returns the value of this instance as a <see cref="global::System.UIntPtr"/>.</summary>
        public static explicit operator HWND(nint value) => new HWND(value.ToPointer());
        /// <summary>Returns the value of this instance as a <see cref="global::System.UIntPtr"/>.</summary>
        public static explicit operator HWND(nuint value) => new HWND(value.ToPointer());

        /// <summary>Returns an instance of <see cref="HWND"/> as an instance of <see cref="global::Windows.Win32.Foundation.HANDLE" />.</summary>
        /// <returns>An instance of <see cref="global::Windows.Win32.Foundation.HANDLE" />.</returns>
        public static implicit operator HANDLE(HWND value) => new HANDLE(value.Value);
    }
}
