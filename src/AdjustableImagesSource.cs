/*
 * Plays back a single stored frame as an adjustable video source, applying gain or a software
 * lookup table in code instead of in hardware. The constructor takes one unadjusted frame and a
 * clone of the input's software LUT settings. While acquisition is stopped, the setters change
 * gain, effective LUT settings and enablement. startImageAcquisition packs the frame, cloned image
 * info and LUT settings into an argument array and starts a thread that fetches one free display
 * buffer, fills and adjusts it, and hands it to the new-image callback. stopImageAcquisition joins
 * that thread, and disposal stops it before releasing the image, LUT and image info.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Collections.Concurrent;

namespace IXVAVIO {
  public class AdjustableImagesSource:AbstractAdjustableSource
  {
    private LUTSettings _origSettings;
    private LUTSettings _effectiveSettings;
    private SoftwareLUT _swLookup;
    private Bitmap _originalImage;
    private ImageInfo _imageProps;
    private int _gain;
    private bool _bLookupTableEnabled;
    private ImageUpdate _computeNewImageCallback;
    private ImageUpdateGetBitmap _getNextFreeImgCallback;
    private Thread _imageGenerator;
    private ConcurrentQueue<Bitmap> _imageToProcess;

    // Adjusts one frame of the image player's input : its original (unadjusted) image with the input's software LUT settings.
    public AdjustableImagesSource(IVideoBuffer input, int frameIndex) {
      // _imageProps is created before the frame is read because it is passed into that read.
      _imageProps = new ImageInfo();
      _originalImage = input.getOriginalUnadjustedFrame(frameIndex, null, _imageProps);
      _origSettings = input.getCloneOfCurrentSoftwareLookupSettings();
      _effectiveSettings = null;
      _swLookup = new SoftwareLUT(_origSettings);
      _gain = GainFunction.kGainNominalValue;
      // The lookup table starts enabled only when the input had software LUT settings to clone.
      _bLookupTableEnabled = (_origSettings != null);
      _imageGenerator = null;
      _imageToProcess = new ConcurrentQueue<Bitmap>();
    }

    void releaseManagedResources() {
      // Stopping first joins the generator thread, which uses _swLookup, the image and
      // _imageProps, so none of them is disposed while it still runs.
      stopImageAcquisition();

      IDisposable dispose1;
      SoftwareLUT val1 = this._swLookup;
      if (val1 != null) {
        // Disposed only if SoftwareLUT implements IDisposable; the field is cleared either way.
        dispose1 = (val1 as IDisposable);
        if (dispose1 != null) {
          dispose1.Dispose();
        }
        this._swLookup = null;
      }
      Bitmap val2 = this._originalImage;
      if (val2 != null) {
        val2.Dispose();
        this._originalImage = null;
      }

      ImageInfo props1 = this._imageProps;
      if (props1 != null) {
        dispose1 = (props1 as IDisposable);
        if (dispose1 != null) {
          dispose1.Dispose();
        }
        this._imageProps = null;
      }

      this._computeNewImageCallback = null;
      this._getNextFreeImgCallback = null;
    }
    
    public override String getSourceProviderName() {
      return "IVideoBuffer";
    }
    public override VideoSource getVideoSourceType() { return VideoSource.kImagePlayer; }
    
    public override String getLUTSettingsConfigTag() { 
      return LUTSettings.kSwSettingsTag;
    }
    
    [return: MarshalAs(UnmanagedType.U1)]public unsafe override bool getGainMinMaxRange(int* gainMin, int* gainMax) { 
      *gainMin = GainFunction.kGainMinValue;
      *gainMax = GainFunction.kGainMaxValue;
      return true; 
    }
    [return: MarshalAs(UnmanagedType.U1)]public override bool isGainSupported() { return true; }
    [return: MarshalAs(UnmanagedType.U1)]public override bool isGainControllable() { return true; }
    public override int getGain() { return _gain; }
    [return: MarshalAs(UnmanagedType.U1)]public override bool setGain(int gain) { 
      // Stored without clamping. GainFunction.getLuminanceMultiplier clamps when the gain is
      // applied, so 300 is used as 251.
      _gain = gain;
      return true; 
    }
    /// <summary>
    /// Every target counts as valid here, so the target is only held at or above the limit: target
    /// 0 with limit 1 gives 1.
    /// </summary>
    public override int decrementGainToNextValidValue(int tgtGain, int minGainLimit) { return Math.Max(tgtGain, minGainLimit); }
    public override int incrementGainToNextValidValue(int tgtGain, int maxGainLimit) 
    { 
      // Caps the target at the limit: target 300 with limit 251 gives 251.
      return Math.Min(tgtGain, maxGainLimit); 
    }

    [return: MarshalAs(UnmanagedType.U1)]public override bool isHwGammaSupported() { return false; }
    /// <summary>
    /// -1 marks the absence of hardware gamma. The range getter below writes -1 to both outputs and
    /// returns false.
    /// </summary>
    public override float getHwGamma() { return -1.0f; }
    [return: MarshalAs(UnmanagedType.U1)]public override bool setHwGamma(float gamma) { return false; }
    [return: MarshalAs(UnmanagedType.U1)]public unsafe override bool getHwGammaMinMaxRange(float* gammaMin, float* gammaMax) { 
      *gammaMin = -1.0f;
      *gammaMax = -1.0f;
      return false; 
    }
    
    public override int getImageFormat() {
      return (_imageProps.BitsPerChannel);
    }
    public override int getBitsPerPixelByImageFormat(int imageFormat) {
      // Format and bits per pixel are the same number for this source, because the format is the
      // bits-per-channel value and is returned unchanged.
      return (imageFormat);
    }
    public override int getBitsPerPixelByCurrentImageFormat() {
      return (_imageProps.BitsPerChannel);
    }
    
    [return: MarshalAs(UnmanagedType.U1)]public override bool setEffectiveLookupTable(ushort[] pLut, LUTSettings pSettings, LookupTableProgress progressUpdate) {
      // Refused while a generator thread exists. This includes the time after it has delivered its
      // frame but before stopImageAcquisition cleared it.
      if(isImageAcquisitionStarted())
        return false;
      // The settings are kept by reference and cloned only when acquisition starts. A null value
      // disables the table, and progress is reported as complete at once.
      _effectiveSettings = pSettings;
      _bLookupTableEnabled = pSettings != null;
      progressUpdate(100);
      return true;
    }
    [return: MarshalAs(UnmanagedType.U1)]public override bool setLookupTableEnabledState([MarshalAs(UnmanagedType.U1)]bool bLookupEnabled) {
      if(isImageAcquisitionStarted())
        return false;
      _bLookupTableEnabled = bLookupEnabled;
      return true;
    }
    public override int getSourceDefaultLookUpTableBitDepth() {
      return getBitsPerPixelByCurrentImageFormat();
    }
    
    [return: MarshalAs(UnmanagedType.U1)]public override bool removeHandlerCallbacks() {
      _computeNewImageCallback = null;
      _getNextFreeImgCallback = null;
      return true;
    }
    public override void setNewImageCapturedCallback(ImageUpdate imageUpdate) {
      _computeNewImageCallback = imageUpdate;
    }
    public override void setGetNextFreeImageCallback(ImageUpdateGetBitmap imageGetter) {
      _getNextFreeImgCallback = imageGetter;
    }
    
    [return: MarshalAs(UnmanagedType.U1)]public override bool startImageAcquisition() {
      // At least one callback is needed to start, though the thread delivers nothing unless both
      // are set.
      if((_computeNewImageCallback == null)&&(_getNextFreeImgCallback == null))
        return false;
      // Joins any earlier generator so only one thread runs at a time.
      stopImageAcquisition();
      _imageGenerator = new Thread(new ParameterizedThreadStart(imageLookupMapperThread));
      _imageGenerator.Priority = ThreadPriority.AboveNormal;
      _imageGenerator.Name = "Image lookup table mapper thread";
      // The thread reads these by position, so the order (frame, image info, original settings,
      // effective settings) must match the casts in imageLookupMapperThread. The thread gets its
      // own copies of the image info and effective settings.
      Object[] pArgs = { _originalImage, _imageProps.clone(), _origSettings, cloneEffectiveLookupSettings()};
      _imageGenerator.Start(pArgs);
      return true;
    }
    
    public override void stopImageAcquisition() {
      Thread gen = _imageGenerator;
      if(gen != null) {
        // Blocks until the thread finishes. The thread makes a single pass, so this waits for at
        // most one frame.
        gen.Join();
        _imageGenerator = null;
      }
    }

    [return: MarshalAs(UnmanagedType.U1)]public override bool isImageAcquisitionStarted() {
      // Stays true from start until stop, not just while the thread is running.
      return _imageGenerator != null;
    }
    
    /// <summary>
    /// Runs once per start and delivers at most one frame. It returns at once when no free-image
    /// callback is set.
    /// </summary>
    private void imageLookupMapperThread(Object pParams) {
      if(_getNextFreeImgCallback == null)
        return;
      Object[] localParams = (Object[])pParams;
      Bitmap pSourceImg = (Bitmap)localParams[0];
      ImageInfo props = (ImageInfo)localParams[1];
      LUTSettings origSettings = (LUTSettings)localParams[2];
      LUTSettings effSettings = (LUTSettings)localParams[3];
      DispBufImg newImg = _getNextFreeImgCallback(false);
      if(_computeNewImageCallback != null) {
        if(newImg != null) {
          newImg.Bmp = PixelFormatConverter.copyWithReAlloc(pSourceImg, newImg.Bmp);
          newImg.BitsPerChannel = props.BitsPerChannel;
          // With the table enabled, effective settings win over the original ones and gain is not
          // applied. _bLookupTableEnabled and _gain are read from the fields when the thread runs,
          // not captured at start.
          if(_bLookupTableEnabled == true) {
            if(effSettings == null)
              _swLookup.updateSettings(origSettings);
            else
              _swLookup.updateSettings(effSettings);
            newImg.Bmp = _swLookup.map(newImg.Bmp, props);
          }
          else {
            // Nominal gain skips the multiply. Otherwise, gain 10 passes a factor of exp(0.2397 ×
            // 10) ≈ 10.98 to computeGainRgb.
            if(GainFunction.isNominalGain(_gain) == false) {
              double mltFactor = GainFunction.getLuminanceMultiplier(_gain);
              PixelFormatConverter.computeGainRgb(newImg.Bmp, mltFactor);
            }
          }
          DateTime now = DateTime.Now;
          // The frame is reported with source kCamera and with grayscale taken from the live
          // _imageProps, not the cloned copy.
          _computeNewImageCallback(newImg, now, _imageProps.bGrayscale, VideoSource.kCamera);
        }
        else {
          DateTime now = DateTime.Now;
          // Without a free buffer the callback still runs, with a null image.
          _computeNewImageCallback(newImg, now, _imageProps.bGrayscale, VideoSource.kCamera);
        }
      }
    }
    
    private LUTSettings cloneEffectiveLookupSettings() {
      // Null stays null, so the thread falls back to the original settings.
      return ((_effectiveSettings != null)?(_effectiveSettings.clone()):null);
    }

    [HandleProcessCorruptedStateExceptions()]protected override void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing) {
      // base.Dispose(true) runs in finally even if releasing managed resources throws.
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
