namespace Windows.Win32.Graphics.Gdi
{
    /// <summary>The raster operation codes.</summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal enum ROP_CODE : uint
    {
        BLACKNESS = 0x00000042U,
        NOTSRCERASE = 0x001100A6U,
        NOTSRCCOPY = 0x00330008U,
        SRCERASE = 0x00440328U,
        DSTINVERT = 0x00550009U,
        PATINVERT = 0x005A0049U,
        SRCINVERT = 0x00660046U,
        SRCAND = 0x008800C6U,
        MERGEPAINT = 0x00BB0226U,
        MERGECOPY = 0x00C000CAU,
        SRCCOPY = 0x00CC0020U,
        SRCPAINT = 0x00EE0086U,
        PATCOPY = 0x00F00021U,
        PATPAINT = 0x00FB0A09U,
        WHITENESS = 0x00FF0062U,
        CAPTUREBLT = 0x40000000U,
        NOMIRRORBITMAP = 0x80000000U,
    }
}
