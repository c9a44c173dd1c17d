namespace Windows.Win32.Graphics.Gdi
{
    /// <summary>Contains information about the dimensions and color format of a device-independent bitmap (DIB).</summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal struct BITMAPINFOHEADER
    {
        /// <summary>The number of bytes required by the structure.</summary>
        internal uint biSize;
        /// <summary>The width of the bitmap, in pixels.</summary>
        internal int biWidth;
        /// <summary>The height of the bitmap, in pixels. A negative height is a top-down DIB.</summary>
        internal int biHeight;
        /// <summary>The number of planes for the target device. This value must be set to 1.</summary>
        internal ushort biPlanes;
        /// <summary>The number of bits per pixel.</summary>
        internal ushort biBitCount;
        /// <summary>The type of compression for a compressed bottom-up bitmap.</summary>
        internal uint biCompression;
        /// <summary>The size, in bytes, of the image.</summary>
        internal uint biSizeImage;
        /// <summary>The horizontal resolution, in pixels per meter, of the target device.</summary>
        internal int biXPelsPerMeter;
        /// <summary>The vertical resolution, in pixels per meter, of the target device.</summary>
        internal int biYPelsPerMeter;
        /// <summary>The number of color indexes in the color table that are actually used by the bitmap.</summary>
        internal uint biClrUsed;
        /// <summary>The number of color indexes that are required for displaying the bitmap.</summary>
        internal uint biClrImportant;
    }
}
