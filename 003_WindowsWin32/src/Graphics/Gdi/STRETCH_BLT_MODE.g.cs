namespace Windows.Win32.Graphics.Gdi
{
    /// <summary>The bitmap stretching modes of SetStretchBltMode.</summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal enum STRETCH_BLT_MODE
    {
        BLACKONWHITE = 1,
        COLORONCOLOR = 3,
        HALFTONE = 4,
        STRETCH_ANDSCANS = 1,
        STRETCH_DELETESCANS = 3,
        STRETCH_HALFTONE = 4,
        STRETCH_ORSCANS = 2,
        WHITEONBLACK = 2,
    }
}
