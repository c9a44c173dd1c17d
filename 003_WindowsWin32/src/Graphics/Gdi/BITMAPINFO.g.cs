namespace Windows.Win32.Graphics.Gdi
{
    /// <summary>
    ///     <para>
    ///     The <see href="https://docs.microsoft.com/windows/desktop/api/wingdi/ns-wingdi-bitmapinfo">BITMAPINFO</see> structure defines the dimensions and color information for a DIB.
    /// </para>
    /// </summary>
    /// <remarks>
    ///     <para> <see href="https://learn.microsoft.com/windows/win32/api/wingdi/ns-wingdi-bitmapinfo#">Read more on docs.microsoft.com</see>.</para>
    /// </remarks>
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal struct BITMAPINFO
    {
        internal BITMAPINFOHEADER bmiHeader;
        internal global::Windows.Win32.VariableLengthInlineArray<global::Windows.Win32.Graphics.Gdi.RGBQUAD> bmiColors;
        /// <summary>
        /// Returns the number of bytes needed to store <see cref="BITMAPINFO"/> with <see cref="bmiColors"/> being <paramref name = "count" /> in length.
        /// </summary>
        /// <param name="count">The number of elements the array can hold.</param>
        internal static unsafe int SizeOf(int count)
        {
            int ret = sizeof(BITMAPINFO);
            if (count > 1)
            { // an array which holds only one element doesn't need extra capacity counted.
                ret += checked((count - 1) * sizeof(global::Windows.Win32.Graphics.Gdi.RGBQUAD));
            }
            else if (count < 0)
            {
                throw new global::System.ArgumentOutOfRangeException();
            }

            return ret;
        }
    }
}
