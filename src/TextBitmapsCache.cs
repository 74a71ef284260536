using System.Collections.Generic;

namespace IXVAVIO
{
    // Text bitmaps of the text items of a display list, by the item's index; kept between frames so that
    // an unchanged text is not rendered again
    public class TextBitmapsCache
    {
        private List<TextBitmap> _bitmaps;

        public TextBitmapsCache()
        {
            _bitmaps = new List<TextBitmap>();
        }

        public TextBitmap getTextBitmapByIndex(int idx)
        {
            while (_bitmaps.Count <= idx)
            {
                _bitmaps.Add(new TextBitmap(null));     // empty until its first text
            }
            return _bitmaps[idx];
        }

        // The styles changed: every text is rendered again at its next use
        public void invalidateCache()
        {
            for (int i = 0; i < _bitmaps.Count; i++)
            {
                _bitmaps[i].invalidate();
            }
        }
    }
}
