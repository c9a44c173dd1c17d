namespace Windows.Win32.UI.WindowsAndMessaging
{
    /// <summary>Contains information about an icon or a cursor.</summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal struct ICONINFO
    {
        /// <summary>TRUE specifies an icon; FALSE specifies a cursor.</summary>
        internal global::Windows.Win32.Foundation.BOOL fIcon;
        /// <summary>The x-coordinate of a cursor's hot spot.</summary>
        internal uint xHotspot;
        /// <summary>The y-coordinate of a cursor's hot spot.</summary>
        internal uint yHotspot;
        /// <summary>The icon bitmask bitmap.</summary>
        internal global::Windows.Win32.Graphics.Gdi.HBITMAP hbmMask;
        /// <summary>A handle to the icon color bitmap.</summary>
        internal global::Windows.Win32.Graphics.Gdi.HBITMAP hbmColor;
    }
}
