namespace Windows.Win32
{
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal class DeleteObjectSafeHandle : global::System.Runtime.InteropServices.SafeHandle
    {
        private static readonly nint INVALID_HANDLE_VALUE = new nint(-1L);

        internal DeleteObjectSafeHandle()
            : base(INVALID_HANDLE_VALUE, true)
        {
        }

        internal DeleteObjectSafeHandle(nint preexistingHandle, bool ownsHandle = true)
            : base(INVALID_HANDLE_VALUE, ownsHandle)
        {
            this.SetHandle(preexistingHandle);
        }

        public override bool IsInvalid => ((long)this.handle) is -1 or 0;

        [global::Windows.Win32.NativeOwnership("DeleteObject", false)]
        internal unsafe global::Windows.Win32.Graphics.Gdi.HGDIOBJ DangerousValue => new global::Windows.Win32.Graphics.Gdi.HGDIOBJ(this.DangerousGetHandle());

        internal global::Windows.Win32.DeleteObjectSafeHandle.LeaseScope Lease() => new global::Windows.Win32.DeleteObjectSafeHandle.LeaseScope(this);

        protected override bool ReleaseHandle()
        {
            return global::Windows.Win32.PInvoke.DeleteObject((global::Windows.Win32.Graphics.Gdi.HGDIOBJ)this.handle);
        }

        [global::Windows.Win32.NativeOwnership("DeleteObject", true)]
        internal ref struct LeaseScope
        {
            private global::Windows.Win32.DeleteObjectSafeHandle? owner;

            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("CodeQuality", "IDE0060:Remove unused parameter", Justification = "Required for constructor resolution.")]
            internal LeaseScope([global::System.Diagnostics.CodeAnalysis.SuppressMessage("CodeQuality", "IDE0060:Remove unused parameter", Justification = "Required to guarantee lifetime via compiler reference tracking.")] global::Windows.Win32.DeleteObjectSafeHandle owner)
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

            [global::Windows.Win32.NativeOwnership("DeleteObject", false)]
            public readonly global::Windows.Win32.Graphics.Gdi.HGDIOBJ Value => this.owner?.DangerousValue ?? throw new global::System.ObjectDisposedException(nameof(LeaseScope));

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
