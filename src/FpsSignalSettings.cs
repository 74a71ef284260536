/*
 * Keeps FPS signal settings for each camera model, and wraps a managed string as an unmanaged,
 * zero-terminated ANSI copy. FpsSignalSettings fills a static table in its static constructor with
 * two models and a general default entry. Its static getDefaultSettings methods hand out copies,
 * so callers never change the table. CLangString owns one HGlobal block at a time: setStr frees
 * the previous block before allocating the next, and clear, the Value setter and Dispose all go
 * through it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace IXVAVIO
{
   public class FpsSignalSettings
   {
      static Dictionary<String, FpsSignalSettings> _fpsSignalSettings;

      static String kEnabledPrefix;
      static String kLimitPrefix;
      static String kDefaultSettings;

      private String _cameraModel;
      private double _fpsLimit;
      private bool _bEnabled;

      /// <summary>
      /// Needs a non-null source with a non-null model, since String.Copy throws on null.
      /// </summary>
      public FpsSignalSettings(FpsSignalSettings other)
      {
         _cameraModel = String.Copy(other._cameraModel);
         _fpsLimit = other._fpsLimit;
         _bEnabled = other._bEnabled;
      }

      public FpsSignalSettings(String cameraModel, double fpsLimit, bool bEnabled)
      {
         _cameraModel = String.Copy(cameraModel);
         _fpsLimit = fpsLimit;
         _bEnabled = bEnabled;
      }

      public FpsSignalSettings(String cameraModel)
      {
         _cameraModel = String.Copy(cameraModel);
         _fpsLimit = 0;
         _bEnabled = false;
      }

      public String getEnableValueSettingsKey()
      {
         // Example: model "VCXU-15M" gives "CAM_FPS_SIGNAL_ENABLED_VCXU-15M".
         return kEnabledPrefix + _cameraModel;
      }

      public String getLimitValueSettingsKey()
      {
         return kLimitPrefix + _cameraModel;
      }

      public String getCameraModel()
      {
         return _cameraModel;
      }

      public void setCameraModel(String model)
      {
         _cameraModel = model;
      }

      public double getFpsLimit()
      {
         return _fpsLimit;
      }

      public void setFpsLimit(double fps)
      {
         _fpsLimit = fps;
      }

      public bool isEnabled()
      {
         return _bEnabled;
      }

      public void setEnabled(bool bEnabled)
      {
         _bEnabled = bEnabled;
      }

      public bool isDefaultSettings()
      {
         // CompareTo is culture-sensitive; zero means the model name compares equal to the general
         // default entry's name.
         return _cameraModel.CompareTo(kDefaultSettings) == 0;
      }

      /// <summary>
      /// Overwrites the limit and flag on this object and returns it, so it can be chained after a
      /// copy.
      /// </summary>
      public FpsSignalSettings Configure(double fpsLimit, bool bEnabled)
      {
         _fpsLimit = fpsLimit;
         _bEnabled = bEnabled;
         return this;
      }

      static FpsSignalSettings()
      {
         _fpsSignalSettings = null;
         kEnabledPrefix = "CAM_FPS_SIGNAL_ENABLED_";
         kLimitPrefix = "CAM_FPS_SIGNAL_LIMIT_";
         kDefaultSettings = "DefaultSettings";

         _fpsSignalSettings = new Dictionary<String, FpsSignalSettings>(3);
         _fpsSignalSettings.Add("VCXU-15M", new FpsSignalSettings("VCXU-15M", 200, true));
         _fpsSignalSettings.Add("VCXG-15M", new FpsSignalSettings("VCXG-15M", 40, false));
         _fpsSignalSettings.Add(kDefaultSettings, new FpsSignalSettings(kDefaultSettings, 40, false));
      }

      public static FpsSignalSettings getDefaultSettings()
      {
         // Returns a copy, so changes made by the caller leave the shared table entry as it was.
         return new FpsSignalSettings(_fpsSignalSettings[kDefaultSettings]);
      }

      // The camera model's own default settings, or the general defaults under the model's name.
      public static FpsSignalSettings getDefaultSettings(String cameraModel)
      {
         FpsSignalSettings settings;
         // Example: "VCXU-15M" gives 200 fps, enabled. An unlisted model gives the general 40 fps,
         // disabled, renamed to that model. Null gives the same with an empty model name.
         if (cameraModel != null && _fpsSignalSettings.TryGetValue(cameraModel, out settings))
         {
            return new FpsSignalSettings(settings);
         }
         settings = getDefaultSettings();
         settings.setCameraModel(cameraModel != null ? cameraModel : String.Empty);
         return settings;
      }
   }

   public partial class CLangString : IDisposable
   {

      public unsafe CLangString(String managedString)
      {
         // Starts with no block, then allocates through setStr; a null argument leaves the object
         // empty.
         _handle = IntPtr.Zero;
         _pStr = null;
         _len = 0;
         setStr(managedString);
      }

      public unsafe CLangString()
      {
         _handle = IntPtr.Zero;
         _pStr = null;
         _len = 0;
      }
      private IntPtr _handle;

      private unsafe sbyte* _pStr;

      private int _len;

      public void clear()
      {
         setStr(null);
      }

      public unsafe String Value
      {
         get
         {
            sbyte* e = _pStr;
            String result;
            if (e == null)
            {
               result = null;
            }
            else
            {
               // Decodes the unmanaged bytes up to the terminating zero into a new managed string;
               // an empty object gives null.
               result = new string(e);
            }
            return result;
         }
         set
         {
            setStr(value);
         }
      }

      public unsafe sbyte* c_str
      {
         get
         {
            // Raw pointer into the owned block. It stops being valid after the next setStr, clear
            // or Dispose, since each of these frees that block.
            return _pStr;
         }
      }

      public Int32 Length
      {
         get
         {
            // Character count of the managed string passed in, not a count of unmanaged bytes.
            return _len;
         }
      }

      public static byte[] toByteArray(CLangString cLangString)
      {
         byte[] uRet = null;
         if (cLangString != null)
         {
            uRet = cLangString.toByteArray();
         }
         return uRet;
      }

      // The ANSI bytes of the string (without the terminating zero), or null if no string is set.
      public unsafe byte[] toByteArray()
      {
         if (_pStr == null)
         {
            return null;
         }
         int nBytes = 0;
         // Counts bytes up to the zero terminator written by StringToHGlobalAnsi, then copies that
         // many bytes from the start of the block.
         while (_pStr[nBytes] != 0)
         {
            ++nBytes;
         }
         byte[] bytes = new byte[nBytes];
         Marshal.Copy(_handle, bytes, 0, nBytes);
         return bytes;
      }

      private unsafe void setStr(String managedString)
      {
         // Frees the old block first, so assigning a new value never leaves the previous
         // allocation behind.
         if (this._handle.ToPointer() != null)
         {
            Marshal.FreeHGlobal(this._handle);
            this._handle = IntPtr.Zero;
            this._pStr = null;
            this._len = 0;
         }
         if (managedString != null)
         {
            try
            {
               this._handle = Marshal.StringToHGlobalAnsi(managedString);
               this._pStr = (sbyte*)this._handle.ToPointer();
               this._len = managedString.Length;
            }
            catch (Exception)
            {
               // On any failure the object ends up empty, as if null had been set.
               if (this._handle.ToPointer() != null)
               {
                  Marshal.FreeHGlobal(this._handle);
                  this._handle = IntPtr.Zero;
               }
               this._pStr = null;
               this._len = 0;
            }
         }
      }

      [HandleProcessCorruptedStateExceptions]
      protected virtual void Dispose(bool disposing)
      {
         setStr(null);
      }

      public void Dispose()
      {
         this.Dispose(true);
         // Tells the runtime not to run a finalizer for this object, since its block has already
         // been freed.
         System.GC.SuppressFinalize(this);
      }
   }
}
