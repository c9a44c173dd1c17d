namespace Windows.Win32.Foundation
{
    /// <summary>The native HANDLE type is as a lightweight struct over either 32-bit or 64-bit integer, depending on architecture.</summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    [global::System.Diagnostics.DebuggerDisplay("{Value}")]
    internal readonly unsafe struct HANDLE : global::System.IEquatable<HANDLE>
    {
        /// <summary>The raw value of the underlying handle.</summary>
        internal readonly void* Value;
        /// <summary>Initializes a new instance of the <see cref="HANDLE" /> struct.</summary>
        /// <param name="value">The raw value of the underlying handle.</param>
        internal HANDLE(void* value) => this.Value = value;

        /// <summary>Initializes a new instance of the <see cref="HANDLE" /> struct.</summary>
        /// <param name="value">The raw value of the underlying handle.</param>
        internal HANDLE(nint value)
            : this((void*)value)
        {
        }
        /// <summary>Gets a null <see cref="HANDLE" />.</summary>
        internal static HANDLE Null => default;
        /// <summary>Gets a value indicating whether the <see cref="Value" /> is null.</summary>
        internal bool IsNull => Value == null;
        /// <summary>Returns the value of this instance.</summary>
        public static implicit operator void*(HANDLE value) => value.Value;

        public static explicit operator HANDLE(void* value) => new HANDLE(value);
        public static bool operator ==(HANDLE left, HANDLE right) => left.Value == right.Value;
        public static bool operator !=(HANDLE left, HANDLE right) => !(left == right);
        /// <inheritdoc/>
        public bool Equals(HANDLE other) => Value == other.Value;
        /// <inheritdoc/>
        public override bool Equals(object? obj) => obj is HANDLE other && Equals(other);
        /// <inheritdoc/>
        public override int GetHashCode() => unchecked((int)Value);
        /// <inheritdoc/>
        public override string ToString() => $"0x{((nuint)Value):x}";
        /// <summary>Returns the value of this instance as a <see cref="global::System.IntPtr"/>.</summary>
        public static implicit operator nint(HANDLE value) => new nint(value.Value);
        /// <summary>Returns the value of this instance as a <see cref="global::System.UIntPtr"/>.</summary>
        public static explicit operator HANDLE(nint value) => new HANDLE(value.ToPointer());
        /// <summary>Returns the value of this instance as a <see cref="global::System.UIntPtr"/>.</summary>
        public static explicit operator HANDLE(nuint value) => new HANDLE(value.ToPointer());
    }
}
