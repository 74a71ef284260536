/*
 * Adapts a camera controller to the adjustable-source interface by forwarding gain, gamma, format,
 * lookup-table, callback and acquisition calls to the wrapped AbstractCameraControll, mostly
 * unchanged. Callers set the new-image and free-image callbacks first. startImageAcquisition then
 * registers the camera callback and only after that starts the camera. Dispose only drops the
 * camera reference and neither stops nor disposes it, so acquisition should be stopped before
 * disposal.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace IXVAVIO {
  public class AdjustableCameraSource:AbstractAdjustableSource
  {
    /// <summary>
    /// Every member dereferences this field, so any call after Dispose, which sets it to null,
    /// throws a NullReferenceException.
    /// </summary>
    private AbstractCameraControll _pCamera;

    public AdjustableCameraSource(AbstractCameraControll pCamera) {
      _pCamera = pCamera;
    }
    
    public override String getSourceProviderName() {
      // The model name is fetched by passing the controller its own camera index.
      return _pCamera.getCameraModel(_pCamera.getCameraIndex());
    }
    public override VideoSource getVideoSourceType() { return VideoSource.kCamera; }
    
    /// <summary>
    /// Returns an empty tag, unlike the image source, which returns LUTSettings.kSwSettingsTag.
    /// </summary>
    public override String getLUTSettingsConfigTag() { 
      return String.Empty;
    }
    [return: MarshalAs(UnmanagedType.U1)]public override bool isGainSupported() { return _pCamera.isGainSupported(); }
    [return: MarshalAs(UnmanagedType.U1)]public unsafe override bool getGainMinMaxRange(int* gainMin, int* gainMax) { return _pCamera.getGainRange(gainMin, gainMax); }
    [return: MarshalAs(UnmanagedType.U1)]public override bool isGainControllable() { return _pCamera.isGainSupported(); }
    public override int getGain() { return (_pCamera.getGain()); }
    [return: MarshalAs(UnmanagedType.U1)]public override bool setGain(int gain) { return _pCamera.setGain(gain); }
    public override int decrementGainToNextValidValue(int tgtGain, int minGainLimit) { return _pCamera.decrementGainToNextValidValue(tgtGain, minGainLimit); }
    public override int incrementGainToNextValidValue(int tgtGain, int maxGainLimit) { return _pCamera.incrementGainToNextValidValue(tgtGain, maxGainLimit); }
   
    [return: MarshalAs(UnmanagedType.U1)]public override bool isHwGammaSupported() { return _pCamera.isGammaSupported(); }
    public override float getHwGamma() { return _pCamera.getGamma(); }
    [return: MarshalAs(UnmanagedType.U1)]public override bool setHwGamma(float gamma) { return _pCamera.setGamma(gamma); }
    [return: MarshalAs(UnmanagedType.U1)]public unsafe override bool getHwGammaMinMaxRange(float* gammaMin, float* gammaMax) { return _pCamera.getGammaRange(gammaMin, gammaMax); }
    
    public override int getImageFormat() {
      return _pCamera.getFormat();
    }
    public override int getBitsPerPixelByImageFormat(int imageFormat) {
      return _pCamera.getBitsPerPixelByFormat(imageFormat);
    }
    public override int getBitsPerPixelByCurrentImageFormat() {
      // The current format is read from the camera on every call instead of being cached, so a
      // format change shows up at once.
      return _pCamera.getBitsPerPixelByFormat(_pCamera.getFormat());
    }
   
    [return: MarshalAs(UnmanagedType.U1)]public override bool setEffectiveLookupTable(ushort[] pLut, LUTSettings pSettings, LookupTableProgress progressUpdate) {
      return _pCamera.setLookUpTable(pLut, progressUpdate);
    }
    [return: MarshalAs(UnmanagedType.U1)]public override bool setLookupTableEnabledState([MarshalAs(UnmanagedType.U1)]bool bLookupEnabled) {
      return _pCamera.setLookUpTableEnabled(bLookupEnabled);
    }
    public override int getSourceDefaultLookUpTableBitDepth() {
      return _pCamera.getLookUpTableBitDepth();
    }

    [return: MarshalAs(UnmanagedType.U1)]public override bool removeHandlerCallbacks() {
      return _pCamera.RemoveCallback();
    }
    public override void setNewImageCapturedCallback(ImageUpdate imageUpdate) {
      _pCamera.SetImageUpdate(imageUpdate);
    }
    public override void setGetNextFreeImageCallback(ImageUpdateGetBitmap imageGetter) {
      _pCamera.SetImageUpdateGetBitmap(imageGetter);
    }

    [return: MarshalAs(UnmanagedType.U1)]public override bool startImageAcquisition() {
      // The camera callback must be registered first. If SetCallback fails, the camera is not
      // started and false is returned. StartCamera gets null as its only argument.
      if(_pCamera.SetCallback() == true)
        return _pCamera.StartCamera(null);
      return false;
    }
    public override void stopImageAcquisition() {
      // StopCamera is only called on a camera that reports it is running, so a second stop call
      // does nothing.
      if (_pCamera.IsCameraStart() == true) {
        _pCamera.StopCamera();
      }
    }
    [return: MarshalAs(UnmanagedType.U1)]public override bool isImageAcquisitionStarted() {
      return _pCamera.IsCameraStart();
    }

    void releaseManagedResources() {
      // Drops the reference only; the controller is neither stopped nor disposed.
      _pCamera = null;
    }
   [HandleProcessCorruptedStateExceptions()]protected override void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing) {
      // The finally block makes base.Dispose(true) run even if releasing managed resources throws.
      // The finalizer path (disposing false) skips managed cleanup and only calls the base.
      if (disposing) {
        try {
          releaseManagedResources();
        }
        finally {
          base.Dispose(true);
        }
      }
      else
        base.Dispose(false);
      }
  }
}
