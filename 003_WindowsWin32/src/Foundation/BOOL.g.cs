namespace Windows.Win32.Foundation
{
    /// <summary>The basic return type for many Windows Operating System functions.</summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    [global::System.Diagnostics.DebuggerDisplay("{Value}")]
    internal readonly struct BOOL : global::System.IEquatable<BOOL>
    {
        /// <summary>The raw value of the underlying handle.</summary>
        internal readonly int Value;
        /// <summary>Initializes a new instance of the <see cref="BOOL" /> struct.</summary>
        /// <param name="value">The raw value of the underlying handle.</param>
        internal BOOL(int value) => this.Value = value;

        /// <summary>Returns the value of this instance.</summary>
        public static implicit operator int(BOOL value) => value.Value;

        public static explicit operator BOOL(int value) => new BOOL(value);
        public static bool operator ==(BOOL left, BOOL right) => left.Value == right.Value;
        public static bool operator !=(BOOL left, BOOL right) => !(left == right);
        /// <inheritdoc/>
        public bool Equals(BOOL other) => Value == other.Value;
        /// <inheritdoc/>
        public override bool Equals(object? obj) => obj is BOOL other && Equals(other);
        /// <inheritdoc/>
        public override int GetHashCode() => Value.GetHashCode();
        /// <inheritdoc/>
        public override string ToString() => $"0x{Value:x}";
        /// <summary>Initializes a new instance of the <see cref="BOOL" /> struct.</summary>
        /// <param name="value">The raw value of the underlying handle. <see langword="true" /> is represented as 1.</param>
        internal BOOL(bool value)
        {
            Value = value ? 1 : 0;
        }

        /// <summary>Returns the value of this instance as an <see cref="bool"/>.</summary>
        public static implicit operator bool(BOOL value) => value.Value != 0;
        /// <summary>Returns a <see cref="BOOL"/> for the given <see cref="bool"/>.</summary>
        public static implicit operator BOOL(bool value) => new BOOL(value);
    }
}
