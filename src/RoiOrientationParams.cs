/*
 * Holds a maximum ROI area with flip, mirror and rotate flags fixed at construction; no setters
 * exist.
 */
using System.Runtime.InteropServices;

namespace IXVAVIO {
  public class RoiOrientationParams
  {
    private RoiProperty _maxRoiArea;
    private bool _bIsFlipped;
    private bool _bIsMirrored;
    private bool _bIsRotated;
    public RoiOrientationParams(RoiProperty maxRoiArea, [MarshalAs(UnmanagedType.U1)]bool bFlipped, [MarshalAs(UnmanagedType.U1)]bool bMirrored, [MarshalAs(UnmanagedType.U1)]bool bRotated) {
      _maxRoiArea = maxRoiArea;
      _bIsFlipped = bFlipped;
      _bIsMirrored = bMirrored;
      _bIsRotated = bRotated;
    }
    /// <summary>
    /// The default instance is undefined: isDefined is false, getMaxRoiArea returns null, and all
    /// flags are off.
    /// </summary>
    public RoiOrientationParams() {
      _maxRoiArea = null;
      _bIsFlipped = false;
      _bIsMirrored = false;
      _bIsRotated = false;
    }
    public RoiProperty getMaxRoiArea() { 
      return _maxRoiArea; 
    }
    [return: MarshalAs(UnmanagedType.U1)]public bool isDefined() { return _maxRoiArea != null; }
    [return: MarshalAs(UnmanagedType.U1)]public bool isFlipped() { return _bIsFlipped; }
    [return: MarshalAs(UnmanagedType.U1)]public bool isMirrored() { return _bIsMirrored; }
    /// <summary>
    /// True only when both flags are set; rotation is not considered.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]public bool isFlippedAndMirrored() { return (_bIsFlipped)&&(_bIsMirrored); }
    [return: MarshalAs(UnmanagedType.U1)]public bool isRotated() { return _bIsRotated; }
  }
}
