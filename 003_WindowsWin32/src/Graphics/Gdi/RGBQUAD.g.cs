namespace Windows.Win32.Graphics.Gdi
{
    /// <summary>Describes a color consisting of relative intensities of red, green, and blue.</summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal struct RGBQUAD
    {
        /// <summary>The intensity of blue in the color.</summary>
        internal byte rgbBlue;
        /// <summary>The intensity of green in the color.</summary>
        internal byte rgbGreen;
        /// <summary>The intensity of red in the color.</summary>
        internal byte rgbRed;
        /// <summary>This member is reserved and must be zero.</summary>
        internal byte rgbReserved;
    }
}
