namespace Windows.Win32
{
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal class DestroyIconSafeHandle : global::System.Runtime.InteropServices.SafeHandle
    {
        private static readonly nint INVALID_HANDLE_VALUE = new nint(-1L);

        internal DestroyIconSafeHandle()
            : base(INVALID_HANDLE_VALUE, true)
        {
        }

        internal DestroyIconSafeHandle(nint preexistingHandle, bool ownsHandle = true)
            : base(INVALID_HANDLE_VALUE, ownsHandle)
        {
            this.SetHandle(preexistingHandle);
        }

        public override bool IsInvalid => ((long)this.handle) is -1 or 0;

        [global::Windows.Win32.NativeOwnership("DestroyIcon", false)]
        internal unsafe global::Windows.Win32.UI.WindowsAndMessaging.HICON DangerousValue => new global::Windows.Win32.UI.WindowsAndMessaging.HICON(this.DangerousGetHandle());

        internal global::Windows.Win32.DestroyIconSafeHandle.LeaseScope Lease() => new global::Windows.Win32.DestroyIconSafeHandle.LeaseScope(this);

        protected override bool ReleaseHandle()
        {
            return global::Windows.Win32.PInvoke.DestroyIcon((global::Windows.Win32.UI.WindowsAndMessaging.HICON)this.handle);
        }

        [global::Windows.Win32.NativeOwnership("DestroyIcon", true)]
        internal ref struct LeaseScope
        {
            private global::Windows.Win32.DestroyIconSafeHandle? owner;

            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("CodeQuality", "IDE0060:Remove unused parameter", Justification = "Required for constructor resolution.")]
            internal LeaseScope([global::System.Diagnostics.CodeAnalysis.SuppressMessage("CodeQuality", "IDE0060:Remove unused parameter", Justification = "Required to guarantee lifetime via compiler reference tracking.")] global::Windows.Win32.DestroyIconSafeHandle owner)
            {
                this.owner = null;
                bool addedRef = false;
                try
                {
                    owner.DangerousAddRef(ref addedRef);
                    this.owner = owner;
                }
                catch
                {
                    if (addedRef)
                    {
                        owner.DangerousRelease();
                    }

                    throw;
                }
            }

            [global::Windows.Win32.NativeOwnership("DestroyIcon", false)]
            public readonly global::Windows.Win32.UI.WindowsAndMessaging.HICON Value => this.owner?.DangerousValue ?? throw new global::System.ObjectDisposedException(nameof(LeaseScope));

            public void Dispose()
            {
                var owner = this.owner;
                this.owner = null;

                if (owner is not null)
                {
                    owner.DangerousRelease();
                }
            }
        }
    }
}
