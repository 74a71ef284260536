using System;

namespace IXVAVIO
{
    //Stores image name, bit depth, grayscale flag and timestamp of the grabbed image
    public class ImageInfo
    {
        private DateTime    _timeStamp;
        private String      _name;
        private DisplayList _gridDrawItems; //may be drawn onto the bitmap rendered by IVideoBuffer clients 
        private int         _bitsPerChannel;//next to _bGrayscale it provides detailed info about # of bits a single channel uses within a multi-component image
        private bool        _bGrayscale;
        private AnalysisMarkers _markers;
        private bool        _bMarkersValid;//_markers potentially hold valid data

        public ImageInfo()
        {
            DateTime now = DateTime.Now;
            _timeStamp = now;
            _name = null;
            _gridDrawItems = null;
            _bitsPerChannel = SoftwareLUT.kDefaultBitsPerChannel;
            _bGrayscale = false;
            _markers = new AnalysisMarkers();
            _bMarkersValid = false;
        }

        public String Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public DateTime TimeStamp
        {
            get { return _timeStamp; }
            set { _timeStamp = value; }
        }
        public bool bGrayscale
        {
            get { return _bGrayscale; }
            set { _bGrayscale = value; }
        }
        public int BitsPerChannel
        {
            get { return _bitsPerChannel; }
            set { _bitsPerChannel = value; }
        }
        public bool HasAnalysisMarkers
        {
            get { return _bMarkersValid; }
        }
        public DisplayList GridDrawItems
        {
            get { return _gridDrawItems; }
            set { _gridDrawItems = value; }
        }
        //Sets the image markers, which represents laser position and gap.
        //This method only copies brute values, nothing is recalculated. Updates _bMarkersValid;
        //Does not lock
        public void setAnalysisMarkers(AnalysisMarkers other)
        {
            _markers.copy(other);
            _bMarkersValid = true;
        }
        //Returns the image markers data, which represents laser position and gap, or null if not valid.
        //Does not lock
        public AnalysisMarkers getAnalysisMarkers()
        {
            return (_bMarkersValid == false) ? null : _markers;
        }
        //Sets the determinant _bMarkersValid to false. Effectively, marks latest markers as invalid
        //Does not lock
        public void invalidateAnalysisMarkers()
        {
            _bMarkersValid = false;
        }
        //Copy the content of this object
        public ImageInfo clone()
        {
            ImageInfo other = new ImageInfo();
            other._name = (_name != null) ? string.Copy(_name) : "";
            other._gridDrawItems = this._gridDrawItems;
            other._bGrayscale = this._bGrayscale;
            other._bitsPerChannel = this._bitsPerChannel;
            other._timeStamp = this._timeStamp;
            other._markers.copy(this._markers);
            other._bMarkersValid = this._bMarkersValid;
            return other;
        }
    }
} //end namespace
