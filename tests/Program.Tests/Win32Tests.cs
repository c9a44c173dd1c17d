using Windows.Win32.Graphics.Gdi;

namespace Program.Tests;

public class Win32Tests
{
    [Theory]
    [InlineData(0, 44)]
    [InlineData(1, 44)]
    [InlineData(256, 44 + 255 * 4)]
    public void BitmapInfoSizeCountsColorsBeyondTheFirst(int count, int size)
        => Assert.Equal(size, BITMAPINFO.SizeOf(count));

    [Fact]
    public void BitmapInfoSizeRejectsNegativeCount()
        => Assert.Throws<ArgumentOutOfRangeException>(() => BITMAPINFO.SizeOf(-1));
}
