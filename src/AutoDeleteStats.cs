namespace IXVAVIO
{
    // Status texts of the auto-delete for a view: written by the scanner and deleter threads
    public class AutoDeleteStats
    {
        /// <summary>
        /// Volatile, so a view thread reads the latest text a worker thread wrote without locking;
        /// each field is updated on its own.
        /// </summary>
        private volatile string _statusTxt = "";
        private volatile string _scanTxt = "";
        private volatile string _fileTxt = "";
        private volatile int _bufferFullnessPercents = 0;

        public void setStatusTxt(string txt)            { _statusTxt = txt; }
        public void setScanTxt(string folder)           { _scanTxt = folder; }
        public void setFileTxt(string fileName)         { _fileTxt = fileName; }
        public void setBufferFullness(int percents)     { _bufferFullnessPercents = percents; }
    }
}
