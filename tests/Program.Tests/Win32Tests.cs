using System.Drawing;
using System.Runtime.InteropServices;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Gdi;
using Windows.Win32.UI.WindowsAndMessaging;

namespace Program.Tests;

/// <summary>Runs the interop against the C stand-in of the Windows system DLLs (stubs/Win32).</summary>
public unsafe class Win32Tests
{
    [Theory]
    [InlineData(1, 44)]
    [InlineData(256, 44 + 255 * 4)]
    public void BitmapInfoSizeCountsColorsBeyondTheFirst(int count, int size)
        => Assert.Equal(size, BITMAPINFO.SizeOf(count));

    [Fact]
    public void BitmapInfoSizeRejectsNegativeCount()
        => Assert.Throws<ArgumentOutOfRangeException>(() => BITMAPINFO.SizeOf(-1));

    [Fact]
    public void BitmapSafeHandleDeletesOnceAfterTheLeaseEnds()
    {
        var bitmap = PInvoke.CreateBitmap_SafeHandle(4, 4, 1, 32, null);
        Assert.False(bitmap.IsInvalid);
        var value = bitmap.DangerousValue;
        using (var lease = bitmap.Lease())
        {
            bitmap.Dispose();
            Assert.Equal(value, lease.Value);
            Assert.False(bitmap.IsClosed);
        }
        Assert.True(bitmap.IsClosed);
        Assert.Equal(0, (int)PInvoke.DeleteObject(value));
        Assert.True(PInvoke.CreateBitmap_SafeHandle(0, 4, 1, 32, null).IsInvalid);
    }

    [Fact]
    public void IconSafeHandleIsDestroyedOnDispose()
    {
        using var mask = PInvoke.CreateBitmap_SafeHandle(16, 16, 1, 1, null);
        var icon = PInvoke.CreateIconIndirect(new ICONINFO { fIcon = (BOOL)1, hbmMask = mask.DangerousValue });
        Assert.False(icon.IsInvalid);
        var value = icon.DangerousValue;
        icon.Dispose();
        Assert.Equal(0, (int)PInvoke.DestroyIcon(value));
        Assert.True(PInvoke.CreateIconIndirect(new ICONINFO()).IsInvalid);
    }

    [Fact]
    public void BrushOriginAndStretchModeHandBackThePreviousValue()
    {
        var hdc = new HDC((nint)0x5150);
        PInvoke.SetBrushOrgEx(hdc, 3, 4);
        Assert.NotEqual(0, (int)PInvoke.SetBrushOrgEx(hdc, 7, 8, out Point previous));
        Assert.Equal(new Point(3, 4), previous);
        PInvoke.SetStretchBltMode(hdc, STRETCH_BLT_MODE.HALFTONE);
        Assert.Equal((int)STRETCH_BLT_MODE.HALFTONE, PInvoke.SetStretchBltMode(hdc, STRETCH_BLT_MODE.COLORONCOLOR));
    }

    [Fact]
    public void StretchDIBitsReturnsTheScanLinesOfAValidHeader()
    {
        var size = BITMAPINFO.SizeOf(1);
        var info = (BITMAPINFO*)NativeMemory.AllocZeroed((nuint)size);
        var bits = stackalloc byte[10 * 10 * 4];
        try
        {
            info->bmiHeader = new BITMAPINFOHEADER { biSize = (uint)sizeof(BITMAPINFOHEADER), biWidth = 10, biHeight = -10, biPlanes = 1, biBitCount = 32 };
            Assert.Equal(10, PInvoke.StretchDIBits(new HDC((nint)0x5151), 0, 0, 20, 20, 0, 0, 10, 10, bits, info, DIB_USAGE.DIB_RGB_COLORS, ROP_CODE.SRCCOPY));
        }
        finally
        {
            NativeMemory.Free(info);
        }
    }

    [Fact]
    public void ClipboardListenerIsAddedAndRemoved()
    {
        var hwnd = new HWND((nint)0x7001);
        Assert.NotEqual(0, (int)PInvoke.AddClipboardFormatListener(hwnd));
        Assert.NotEqual(0, (int)PInvoke.RemoveClipboardFormatListener(hwnd));
    }
}
