namespace Windows.Win32.Graphics.Gdi
{
    /// <summary>Whether the bmiColors member of BITMAPINFO holds RGB values or palette indexes.</summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal enum DIB_USAGE : uint
    {
        DIB_RGB_COLORS = 0U,
        DIB_PAL_COLORS = 1U,
    }
}
