/*
 * Checks the in-place 16-bit flip, mirror and combined flip-and-mirror of Effects on a row-major 3
 * by 2 image: flip swaps the rows, mirror reverses each row, and both together reverse the whole
 * buffer.
 */
using Xunit;

namespace IXVAVIO.Tests
{
    public class EffectsTests
    {
        // A 3 x 2 image 1 2 3 / 4 5 6, turned in place as the camera's host side flip and mirror do
        [Theory]
        [InlineData(true, false, new ushort[] { 4, 5, 6, 1, 2, 3 })]
        [InlineData(false, true, new ushort[] { 3, 2, 1, 6, 5, 4 })]
        [InlineData(true, true, new ushort[] { 6, 5, 4, 3, 2, 1 })]
        public unsafe void flipAndMirrorTurnA16BitImageInPlace(bool bFlip, bool bMirror, ushort[] expected)
        {
            ushort[] img = { 1, 2, 3, 4, 5, 6 };
            // The array is pinned so that the pointer stays valid while Effects works on it, given
            // as width 3 and height 2.
            fixed (ushort* p = img)
            {
                if (bFlip && bMirror)
                    Effects.flipMirrorUint16(p, 3, 2);
                else if (bFlip)
                    Effects.flipUint16(p, 3, 2);
                else
                    Effects.mirrorUint16(p, 3, 2);
            }
            Assert.Equal(expected, img);
        }
    }
}
