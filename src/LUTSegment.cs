namespace IXVAVIO
{
    // One segment of a LUT: the input levels it covers (loop range) and the output levels they map to (new range);
    // all segments of a LUT write into one shared table
    public class LUTSegment
    {
        private ushort[] _lut;
        private ValueRange _loopRange;
        private ValueRange _newRange;

        public LUTSegment(ushort[] sharedLut)
        {
            // Keeps the reference, so every segment of one LUT writes the same table; the two
            // ranges are fresh objects for the caller to fill.
            _lut = sharedLut;
            _loopRange = new ValueRange();
            _newRange = new ValueRange();
        }

        public ushort[] getLUT() { return _lut; }
        public ValueRange getLoopRange() { return _loopRange; }
        public ValueRange getNewRange() { return _newRange; }
    }
}
