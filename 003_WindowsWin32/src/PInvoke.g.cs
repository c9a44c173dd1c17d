namespace Windows.Win32
{
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal static class PInvoke
    {
        internal const uint WM_CLIPBOARDUPDATE = (uint)797;

        /// <inheritdoc cref="global::Windows.Win32.PInvoke.CreateBitmap(int, int, uint, uint, void*)"/>
        [global::System.Runtime.Versioning.SupportedOSPlatform("windows5.0")]
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe global::Windows.Win32.DeleteObjectHBITMAPSafeHandle CreateBitmap_SafeHandle(int nWidth,int nHeight,uint nPlanes,uint nBitCount,[global::System.Runtime.InteropServices.Optional] void* lpBits)
        {
            global::Windows.Win32.DeleteObjectHBITMAPSafeHandle __result = new global::Windows.Win32.DeleteObjectHBITMAPSafeHandle((global::System.IntPtr)0, true);
            global::System.Runtime.InteropServices.Marshal.InitHandle(__result, (nint)global::Windows.Win32.PInvoke.CreateBitmap(nWidth, nHeight, nPlanes, nBitCount, lpBits).Value);
            return __result;
        }

        /// <inheritdoc cref="global::Windows.Win32.PInvoke.SetBrushOrgEx(Graphics.Gdi.HDC, int, int, global::System.Drawing.Point*)"/>
        [global::System.Runtime.Versioning.SupportedOSPlatform("windows5.0")]
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe global::Windows.Win32.Foundation.BOOL SetBrushOrgEx(global::Windows.Win32.Graphics.Gdi.HDC hdc,int x,int y,out global::System.Drawing.Point lppt)
        {
            fixed (global::System.Drawing.Point* __lppt_localPointer = &lppt)
            {
                return global::Windows.Win32.PInvoke.SetBrushOrgEx(hdc, x, y, __lppt_localPointer);
            }
        }

        /// <inheritdoc cref="global::Windows.Win32.PInvoke.SetBrushOrgEx(Graphics.Gdi.HDC, int, int, global::System.Drawing.Point*)"/>
        [global::System.Runtime.Versioning.SupportedOSPlatform("windows5.0")]
        internal static unsafe global::Windows.Win32.Foundation.BOOL SetBrushOrgEx(global::Windows.Win32.Graphics.Gdi.HDC hdc,int x,int y)
        {
            return global::Windows.Win32.PInvoke.SetBrushOrgEx(hdc, x, y, (global::System.Drawing.Point*)default);
        }

        /// <inheritdoc cref="global::Windows.Win32.PInvoke.CreateIconIndirect(UI.WindowsAndMessaging.ICONINFO*)"/>
        [global::System.Runtime.Versioning.SupportedOSPlatform("windows5.0")]
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe global::Windows.Win32.DestroyIconSafeHandle CreateIconIndirect(in global::Windows.Win32.UI.WindowsAndMessaging.ICONINFO piconinfo)
        {
            fixed (global::Windows.Win32.UI.WindowsAndMessaging.ICONINFO* __piconinfo_localPointer = &piconinfo)
            {
                global::Windows.Win32.DestroyIconSafeHandle __result = new global::Windows.Win32.DestroyIconSafeHandle((global::System.IntPtr)0, true);
                global::System.Runtime.InteropServices.Marshal.InitHandle(__result, (nint)global::Windows.Win32.PInvoke.CreateIconIndirect(__piconinfo_localPointer).Value);
                return __result;
            }
        }

        /// <summary>
        ///     <para>
        ///     The DeleteObject function deletes a logical pen, brush, font, bitmap, region, or palette, freeing all system resources associated with the object. After the object is deleted, the specified handle is no longer valid.
        /// </para>
        /// </summary>
        /// <param name="ho">
        ///     <para> handle to a logical pen, brush, font, bitmap, region, or palette. </para>
        /// </param>
        /// <returns>
        ///     <para> If the function succeeds, the return value is nonzero. </para>
        ///     <para> If the specified handle is not valid or is currently selected into a DC, the return value is zero. </para>
        /// </returns>
        /// <remarks>
        ///     <para> Do not delete a drawing object (pen or brush) while it is still selected into a DC. </para>
        ///     <para> When a pattern brush is deleted, the bitmap associated with the brush is not deleted. The bitmap must be deleted independently.</para>
        ///     <para> <see href="https://learn.microsoft.com/windows/win32/api/wingdi/nf-wingdi-deleteobject#">Read more on docs.microsoft.com</see>.</para>
        /// </remarks>
        [global::System.Runtime.Versioning.SupportedOSPlatformAttribute("windows5.0")]
        [global::System.Runtime.InteropServices.DefaultDllImportSearchPathsAttribute(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
        [global::System.Runtime.InteropServices.DllImportAttribute(@"GDI32.dll", ExactSpelling = true, EntryPoint = "DeleteObject")]
        internal static extern global::Windows.Win32.Foundation.BOOL DeleteObject(global::Windows.Win32.Graphics.Gdi.HGDIOBJ ho);

        /// <summary>
        ///     <para>
        ///     The CreateBitmap function creates a bitmap with the specified width, height, and color format (color planes and bits per pixel).
        /// </para>
        /// </summary>
        /// <param name="nWidth">
        ///     <para> The bitmap width, in pixels. </para>
        /// </param>
        /// <param name="nHeight">
        ///     <para> The bitmap height, in pixels. </para>
        /// </param>
        /// <param name="nPlanes">
        ///     <para> The number of color planes used by the device.</para>
        /// </param>
        /// <param name="nBitCount">
        ///     <para> The number of bits required to indicate the color of a pixel.</para>
        /// </param>
        /// <param name="lpBits">
        ///     <para> A pointer to an array of color data used to set the colors in a rectangle of pixels.</para>
        /// </param>
        /// <returns>
        ///     <para> If the function succeeds, the return value is a handle to a bitmap.</para>
        ///     <para> If the function fails, the return value is <see langword="NULL"/>. To get extended error information, call GetLastError.</para>
        /// </returns>
        /// <remarks>
        ///     <para> The bitmap dimensions are specified in pixels.</para>
        ///     <para> The <i>nPlanes</i> and <i>nBitCount</i> parameters determine the number of bits necessary to specify a pixel's color and the format of the color data (the first nBitCount bits and color planes) that make up a pixel's color data.</para>
        ///     <para> The maximum permissible dimension is about 16K (16,384) for Windows 98/Me, Windows 2000/XP, and Windows Server 2003. Because storage is limited to available memory, this limit is seldom a constraint.</para>
        ///     <para> If the <i>lpBits</i> parameter is not <see langword="NULL"/>, the CreateBitmap function uses it to set the bits of the bitmap. The <i>lpBits</i> variable should point to an array of drawing-surface color data. The format of the color data, including color planes and pixel bits, must have the same scan-line byte alignment and color formats as the hardware device. Hardware calling conventions vary among devices.</para>
        ///     <para> A buffer consists of one or more pages (segments). For hardware with multiple planes, pages are intermixed between planes. Within each plane, the pages progress from left to right and top to bottom, with the contiguity of the pages being preserved across scan lines. The pixels of a scan line are adjacent to each other within a page.</para>
        ///     <para> Within each scan line, the most significant bits of the byte make the leftmost pixels. The bytes themselves proceed from left to right within a scan line. The number of bytes in each scan line of the buffer is rounded up to the nearest word and is padded with necessary zeros.</para>
        ///     <para> If the <i>lpBits</i> parameter is <see langword="NULL"/>, the new bitmap is undefined.</para>
        ///     <para> The bitmap that is created by the CreateBitmap function is device dependent.</para>
        ///     <para> When a memory device context is created, GDI automatically selects a 1-by-1 monochrome bitmap into the device context. The bitmap that is created by CreateBitmap cannot be selected into a memory device context if <i>nBitsPixel</i> or <i>nPlanes</i> is not equal to 1 and the bitmap is not monochrome. If these values are not equal, first create a bitmap to be selected into the device context with a call to CreateBitmap where <i>nPlanes</i> and <i>nBitsPixel</i> are equal to 1. Then you can use the SetBitmapBits function to set the bits of it to be the pattern passed to CreateBitmap.</para>
        ///     <para> To release system resources when the bitmap is no longer needed, 
        /// <a href="https://docs.microsoft.com/windows/desktop/api/wingdi/nf-wingdi-deleteobject">DeleteObject</a> must be called. DeleteObject should not be called on a bitmap that is currently selected in a device context. A memory device context can have only one bitmap selected at a time.</para>
        ///     <para> <see href="https://learn.microsoft.com/windows/win32/api/wingdi/nf-wingdi-createbitmap#">Read more on docs.microsoft.com</see>.</para>
        /// </remarks>
        [global::System.Runtime.Versioning.SupportedOSPlatformAttribute("windows5.0")]
        [global::System.Runtime.InteropServices.DefaultDllImportSearchPathsAttribute(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
        [global::System.Runtime.InteropServices.DllImportAttribute(@"GDI32.dll", ExactSpelling = true, EntryPoint = "CreateBitmap")]
        internal static extern unsafe global::Windows.Win32.Graphics.Gdi.HBITMAP CreateBitmap(int nWidth,int nHeight,uint nPlanes,uint nBitCount,[global::System.Runtime.InteropServices.Optional] void* lpBits);

        [global::System.Runtime.Versioning.SupportedOSPlatformAttribute("windows5.0")]
        [global::System.Runtime.InteropServices.DefaultDllImportSearchPathsAttribute(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
        [global::System.Runtime.InteropServices.DllImportAttribute(@"GDI32.dll", ExactSpelling = true, EntryPoint = "SetBrushOrgEx")]
        internal static extern unsafe global::Windows.Win32.Foundation.BOOL SetBrushOrgEx(global::Windows.Win32.Graphics.Gdi.HDC hdc,int x,int y,[global::System.Runtime.InteropServices.Optional] global::System.Drawing.Point* lppt);

        /// <summary>
        ///     <para>
        ///     The SetStretchBltMode function sets the bitmap stretching mode in the specified device context.
        /// </para>
        /// </summary>
        /// <param name="hdc">
        ///     <para> A handle to the device context.</para>
        /// </param>
        /// <param name="mode">
        ///     <para> The stretching mode. This parameter can be one of the STRETCH_BLT_MODE values described in the following table.</para>
        /// </param>
        /// <returns>
        ///     <para> If the function succeeds, the return value is the previous stretching mode.</para>
        ///     <para> If the function fails, the return value is zero. To get extended error information, call GetLastError.</para>
        /// </returns>
        /// <remarks>
        ///     <para> Stretching bitmap images is a common operation when you change the size of a window or scale an image. By default, the StretchBlt and StretchDIBits functions discard all but one of the input rows or columns. This information loss is compounded when another stretch operation is applied to an already-stretched image. An example of this is when a user resizes a window multiple times to successively smaller sizes.</para>
        ///     <para> When you specify the HALFTONE stretching mode, the information lost by StretchBlt or StretchDIBits is processed to approximate the original color and contrast. With the other modes, the lost information is simply eliminated.</para>
        ///     <para> In HALFTONE mode, when the image is very small, you must spend additional time and memory to compute the lost information. If the image is too small to generate a useful result, the other modes will be faster. Image quality in HALFTONE mode meets quality standards that are appropriate for high-quality scaling, scanning, creating low resolution versions of images, and image scaling for printing.</para>
        ///     <para> The next table describes the three affected functions and the scenarios where HALFTONE stretching mode improves image quality. The following table describes the modes that appear in a scaled image.</para>
        /// <list type="table">
        /// <listheader>
        /// <term>Stretching mode</term>
        /// <description>Effect on scaled image</description>
        /// </listheader>
        /// <item>
        /// <term>BLACKONWHITE</term>
        /// <description>Performs a Boolean AND operation using the color values for the eliminated and existing pixels. If the bitmap is a monochrome bitmap, this mode preserves black pixels at the expense of white pixels.</description>
        /// </item>
        /// <item>
        /// <term>COLORONCOLOR</term>
        /// <description>Deletes the pixels. This mode deletes all eliminated lines of pixels without trying to preserve their information.</description>
        /// </item>
        /// <item>
        /// <term>HALFTONE</term>
        /// <description>Maps pixels from the source rectangle into blocks of pixels in the destination rectangle. The average color over the destination block of pixels approximates the color of the source pixels.</description>
        /// <description>After setting the HALFTONE stretching mode, an application must call the SetBrushOrgEx function to set the brush origin. If it fails to do so, brush misalignment occurs.</description>
        /// <description>This mode is typically used when scaling down images.</description>
        /// </item>
        /// <item>
        /// <term>STRETCH_ANDSCANS</term>
        /// <description>Same as BLACKONWHITE.</description>
        /// </item>
        /// <item>
        /// <term>STRETCH_DELETESCANS</term>
        /// <description>Same as COLORONCOLOR.</description>
        /// </item>
        /// <item>
        /// <term>STRETCH_HALFTONE</term>
        /// <description>Same as HALFTONE.</description>
        /// </item>
        /// <item>
        /// <term>STRETCH_ORSCANS</term>
        /// <description>Same as WHITEONBLACK.</description>
        /// </item>
        /// <item>
        /// <term>WHITEONBLACK</term>
        /// <description>Performs a Boolean OR operation using the color values for the eliminated and existing pixels. If the bitmap is a monochrome bitmap, this mode preserves white pixels at the expense of black pixels.</description>
        /// </item>
        /// </list><para> <see href="https://learn.microsoft.com/windows/win32/api/wingdi/nf-wingdi-setstretchbltmode#">Read more on docs.microsoft.com</see>.</para>
        /// </remarks>
        [global::System.Runtime.Versioning.SupportedOSPlatformAttribute("windows5.0")]
        [global::System.Runtime.InteropServices.DefaultDllImportSearchPathsAttribute(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
        [global::System.Runtime.InteropServices.DllImportAttribute(@"GDI32.dll", ExactSpelling = true, EntryPoint = "SetStretchBltMode")]
        internal static extern int SetStretchBltMode(global::Windows.Win32.Graphics.Gdi.HDC hdc,global::Windows.Win32.Graphics.Gdi.STRETCH_BLT_MODE mode);

        /// <summary>
        ///     <para>
        ///     The StretchDIBits function copies the color data for a rectangle of pixels in a DIB, JPEG, or PNG image to the specified destination rectangle.
        /// </para>
        /// </summary>
        /// <param name="hdc">
        ///     <para> A handle to the destination device context.</para>
        /// </param>
        /// <param name="xDest">
        ///     <para> The x-coordinate, in logical units, of the upper-left corner of the destination rectangle.</para>
        /// </param>
        /// <param name="yDest">
        ///     <para> The y-coordinate, in logical units, of the upper-left corner of the destination rectangle.</para>
        /// </param>
        /// <param name="DestWidth">
        ///     <para> The width, in logical units, of the destination rectangle.</para>
        /// </param>
        /// <param name="DestHeight">
        ///     <para> The height, in logical units, of the destination rectangle.</para>
        /// </param>
        /// <param name="xSrc">
        ///     <para> The x-coordinate, in pixels, of the source rectangle in the image.</para>
        /// </param>
        /// <param name="ySrc">
        ///     <para> The y-coordinate, in pixels, of the source rectangle in the image.</para>
        /// </param>
        /// <param name="SrcWidth">
        ///     <para> The width, in pixels, of the source rectangle in the image.</para>
        /// </param>
        /// <param name="SrcHeight">
        ///     <para> The height, in pixels, of the source rectangle in the image.</para>
        /// </param>
        /// <param name="lpBits">
        ///     <para> A pointer to the image bits, which are stored as an array of bytes. For more information, see the following Remarks section.</para>
        /// </param>
        /// <param name="lpbmi">
        ///     <para> A pointer to a BITMAPINFO structure that contains information about the DIB.</para>
        /// </param>
        /// <param name="iUsage">
        ///     <para> A member of the DIB_COLOR_MODE enumeration that specifies whether the bmiColors member of the BITMAPINFO structure was initialized and, if so, whether bmiColors contains explicit red, green, blue (RGB) values or palette indexes.</para>
        /// </param>
        /// <param name="rop">
        ///     <para> The raster operation code (ROP) to be used. These codes define how the color data for the source rectangle is to be combined with the color data for the destination rectangle to achieve the final color.</para>
        /// </param>
        /// <returns>
        ///     <para> If the function succeeds and the mode is GDI_ERROR, StretchDIBits returns the number of scan lines copied from the DIB to the device. If the function succeeds and the mode is DIB_PAL_COLORS or DIB_RGB_COLORS, StretchDIBits returns the number of scan lines from the DIB copied to the device. If the function fails, the return value is zero. To get extended error information, call GetLastError.</para>
        /// </returns>
        /// <remarks>
        ///     <para> If the destination rectangle is larger than the source rectangle, this function stretches the rows and columns of color data to fit the destination rectangle. If the destination rectangle is smaller than the source rectangle, this function compresses the rows and columns by using the specified raster operation.</para>
        ///     <para> If the height of the source and destination rectangles are different (stretching or compressing the image vertically), the dwRop parameter can be set only to SRCCOPY.</para>
        ///     <para> In the following situations, StretchDIBits is blocked from complying with ROP codes:</para>
        ///     <para> For images with a Windows bitmap stored in memory, StretchDIBits operates with only one ROP, SRCCOPY, and ignores any other. The StretchDIBits function is complying with SRCCOPY.</para>
        ///     <para> For images with a PNG or JPEG bitmap or when using a Printer DC, StretchDIBits is unable to access the DIB by reading it from or writing it to memory, so any ROP is ignored. This is to avoid overwriting an existing image. The source and destination color data can be either indexed colors or DIBsection colors, depending on the contents of the BITMAPINFOHEADER structure pointed to by the lpbmi parameter. (StretchDIBits does not honor the Device column in the System Metafile Functions table.)</para>
        ///     <para> For more information about StretchDIBits, including development of a DIB palette and a color table for an indexed-color DIB, see the white paper, "A Further Study of Bitmaps," located at Windows GDI: Bitmaps.</para>
        ///     <para> <see href="https://learn.microsoft.com/windows/win32/api/wingdi/nf-wingdi-stretchdibits#">Read more on docs.microsoft.com</see>.</para>
        /// </remarks>
        [global::System.Runtime.Versioning.SupportedOSPlatformAttribute("windows5.0")]
        [global::System.Runtime.InteropServices.DefaultDllImportSearchPathsAttribute(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
        [global::System.Runtime.InteropServices.DllImportAttribute(@"GDI32.dll", ExactSpelling = true, EntryPoint = "StretchDIBits")]
        internal static extern unsafe int StretchDIBits(global::Windows.Win32.Graphics.Gdi.HDC hdc,int xDest,int yDest,int DestWidth,int DestHeight,int xSrc,int ySrc,int SrcWidth,int SrcHeight,[global::System.Runtime.InteropServices.Optional] void* lpBits,global::Windows.Win32.Graphics.Gdi.BITMAPINFO* lpbmi,global::Windows.Win32.Graphics.Gdi.DIB_USAGE iUsage,global::Windows.Win32.Graphics.Gdi.ROP_CODE rop);

        [global::System.Runtime.Versioning.SupportedOSPlatformAttribute("windows5.0")]
        [global::System.Runtime.InteropServices.DefaultDllImportSearchPathsAttribute(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
        [global::System.Runtime.InteropServices.DllImportAttribute(@"KERNEL32.dll", ExactSpelling = true, EntryPoint = "CloseHandle", SetLastError = true)]
        internal static extern global::Windows.Win32.Foundation.BOOL CloseHandle(global::Windows.Win32.Foundation.HANDLE hObject);

        [global::System.Runtime.Versioning.SupportedOSPlatformAttribute("windows6.0.6000")]
        [global::System.Runtime.InteropServices.DefaultDllImportSearchPathsAttribute(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
        [global::System.Runtime.InteropServices.DllImportAttribute(@"USER32.dll", ExactSpelling = true, EntryPoint = "AddClipboardFormatListener", SetLastError = true)]
        internal static extern global::Windows.Win32.Foundation.BOOL AddClipboardFormatListener(global::Windows.Win32.Foundation.HWND hwnd);

        [global::System.Runtime.Versioning.SupportedOSPlatformAttribute("windows5.0")]
        [global::System.Runtime.InteropServices.DefaultDllImportSearchPathsAttribute(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
        [global::System.Runtime.InteropServices.DllImportAttribute(@"USER32.dll", ExactSpelling = true, EntryPoint = "DestroyIcon", SetLastError = true)]
        internal static extern global::Windows.Win32.Foundation.BOOL DestroyIcon(global::Windows.Win32.UI.WindowsAndMessaging.HICON hIcon);

        [global::System.Runtime.Versioning.SupportedOSPlatformAttribute("windows5.0")]
        [global::System.Runtime.InteropServices.DefaultDllImportSearchPathsAttribute(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
        [global::System.Runtime.InteropServices.DllImportAttribute(@"USER32.dll", ExactSpelling = true, EntryPoint = "CreateIconIndirect", SetLastError = true)]
        internal static extern unsafe global::Windows.Win32.UI.WindowsAndMessaging.HICON CreateIconIndirect(global::Windows.Win32.UI.WindowsAndMessaging.ICONINFO* piconinfo);

        [global::System.Runtime.Versioning.SupportedOSPlatformAttribute("windows5.0")]
        [global::System.Runtime.InteropServices.DefaultDllImportSearchPathsAttribute(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
        [global::System.Runtime.InteropServices.DllImportAttribute(@"USER32.dll", ExactSpelling = true, EntryPoint = "GetClipboardSequenceNumber")]
        internal static extern uint GetClipboardSequenceNumber();

        [global::System.Runtime.Versioning.SupportedOSPlatformAttribute("windows6.0.6000")]
        [global::System.Runtime.InteropServices.DefaultDllImportSearchPathsAttribute(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
        [global::System.Runtime.InteropServices.DllImportAttribute(@"USER32.dll", ExactSpelling = true, EntryPoint = "RemoveClipboardFormatListener", SetLastError = true)]
        internal static extern global::Windows.Win32.Foundation.BOOL RemoveClipboardFormatListener(global::Windows.Win32.Foundation.HWND hwnd);
    }
}
