/*
 * Maps an integer gain, kept within 1 to 251, to a luminance multiplier
 * exp(kModelExponentMultiplierB × gain). It does this either statically for any value or for a
 * gain stored in an instance.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Concurrent;
using System.Windows.Forms;

namespace IXVAVIO {
  public class GainFunction
  {
    public static int kGainMaxValue = 251;
    public static int kGainMinValue = 1;
    public static int kGainNominalValue = 1;
    private static double kModelExponentMultiplierA = 0.079772113183090;
    private static double kModelExponentMultiplierB = 0.239650309424530;
    private static double kLogCoeff = 3.42105416;
    private static double kLogConst = 0.32180312;
    private int _gain = kGainNominalValue;
    
    public GainFunction(int gain) {
      setGain(gain);
    }
    public GainFunction() {
    }

    public int getGain() { return _gain; }
    public void setGain(int gain) {
      // Clamps into range: 0 becomes 1 and 300 becomes 251.
      _gain = Math.Min(Math.Max(GainFunction.kGainMinValue, gain), GainFunction.kGainMaxValue);
    }
    
    [return: MarshalAs(UnmanagedType.U1)]public static bool isNominalGain(int gain) { return gain == GainFunction.kGainNominalValue; }
    [return: MarshalAs(UnmanagedType.U1)]public bool isNominalGain() { return _gain == GainFunction.kGainNominalValue; }
    
    public static double getLuminanceMultiplier(int gainValue) {
      // Clamped first so callers may pass raw values. Gain 1 gives about 1.271, and 251 gives
      // about 1.3e26.
      gainValue = Math.Min(Math.Max(GainFunction.kGainMinValue, gainValue), GainFunction.kGainMaxValue);
      double srcOfGainFxExponent = GainFunction.kModelExponentMultiplierB * gainValue;
      return (Math.Exp( srcOfGainFxExponent));
    }
    public double getLuminanceMultiplier() {
      // No clamp here because setGain and the default keep _gain in range.
      double srcOfGainFxExponent =  GainFunction.kModelExponentMultiplierB * (double)_gain;
      return(Math.Exp(srcOfGainFxExponent));
    }
    
  }
}
