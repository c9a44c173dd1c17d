namespace Windows.Win32
{
    /// <summary>
    /// Indicates that the value contained in this instance should not be directly released.
    /// If <paramref name="isLease" /> is set, this value was acquired from another instance.
    /// Otherwise, the instance takes ownership of the value and should release it when disposed.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    [global::System.AttributeUsage(global::System.AttributeTargets.Struct | global::System.AttributeTargets.Property)]
    internal sealed class NativeOwnershipAttribute : global::System.Attribute
    {
        public NativeOwnershipAttribute(string releaseMethod, bool isLease = false)
        {
        }
    }
}
