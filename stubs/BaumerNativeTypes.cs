// Stand-in for the native types of the program's Baumer camera wrapper (a C++ library on the Baumer camera SDK, not
// available here): the trigger enums, the grabber object, an IO line, the timer settings, the name/id vector
// (NativeStd.NamedValueVector, a std::vector) and the accessors that Module1 uses on them. Strings are zero-terminated ANSI strings.
using System;
using System.Runtime.InteropServices;
using IXVAVIO;

namespace IXVAVIO
{
    public static class Baumer
    {
        public enum TriggerState : int { On = 0, Off }
        public enum TriggerActivation : int { RisingEdge = 0, FallingEdge }
    }

    // The grabber: 216 bytes; the stand-in keeps a handle of its simulated camera in it.
    [StructLayout(LayoutKind.Sequential, Size = 216)]
    public struct BaumerGrabber
    {
        public IntPtr _device;
    }

    public unsafe struct BaumerIoLine
    {
        public sbyte* _name;
        public sbyte* _mode;
        public sbyte* _source;
        public double _delayUs;
        public bool _bInverted;
    }

    public unsafe struct BaumerTimerSettings
    {
        public sbyte* _name;
        public sbyte* _triggerActivation;
        public sbyte* _triggerSource;
        public double _delayUs;
        public double _durationUs;
        public bool _bActivated;
    }

    public static class NativeStd
    {
        // Vector of named values (e.g. format names with their ids)
        public unsafe struct NamedValueVector
        {
            /// <summary>
            /// Holds an item pointer and a count. A std::vector in the common standard libraries
            /// holds begin, end and capacity pointers instead, so this layout does not match the
            /// native one.
            /// </summary>
            public NamedValue* _items;
            public ulong _count;
        }

        public unsafe struct NamedValue
        {
            public sbyte* _name;
            public int _value;
        }
    }
}

internal partial class Module1
{
    internal static unsafe sbyte* CStr(sbyte* str) { return str; }
    internal static unsafe ulong GetVectorSize(NativeStd.NamedValueVector* vec) { return vec->_count; }
    internal static unsafe NativeStd.NamedValue* GetVectorItem(NativeStd.NamedValueVector* vec, ulong index) { return vec->_items + index; }
    internal static unsafe sbyte* GetItemName(NativeStd.NamedValue* item) { return item->_name; }
    internal static unsafe int GetItemValue(NativeStd.NamedValue* item) { return item->_value; }

    internal static unsafe sbyte* GetIoLineName(BaumerIoLine* line) { return line->_name; }
    internal static unsafe sbyte* GetIoLineMode(BaumerIoLine* line) { return line->_mode; }
    internal static unsafe sbyte* GetIoLineSource(BaumerIoLine* line) { return line->_source; }
    internal static unsafe double GetIoLineDelayUs(BaumerIoLine* line) { return line->_delayUs; }
    internal static unsafe bool IsIoLineInverted(BaumerIoLine* line) { return line->_bInverted; }

    internal static unsafe sbyte* GetTimerName(BaumerTimerSettings* t) { return t->_name; }
    internal static unsafe sbyte* GetTimerTriggerActivation(BaumerTimerSettings* t) { return t->_triggerActivation; }
    internal static unsafe sbyte* GetTimerTriggerSource(BaumerTimerSettings* t) { return t->_triggerSource; }
    internal static unsafe double GetTimerDelayUs(BaumerTimerSettings* t) { return t->_delayUs; }
    internal static unsafe double GetTimerDurationUs(BaumerTimerSettings* t) { return t->_durationUs; }
    internal static unsafe void SetTimerName(BaumerTimerSettings* t, sbyte* name) { setNativeString(&t->_name, name); }
    internal static unsafe void SetTimerTriggerActivation(BaumerTimerSettings* t, sbyte* activation) { setNativeString(&t->_triggerActivation, activation); }
    internal static unsafe void SetTimerTriggerSource(BaumerTimerSettings* t, sbyte* source) { setNativeString(&t->_triggerSource, source); }
    internal static unsafe void SetTimerDelayUs(BaumerTimerSettings* t, double delayUs) { t->_delayUs = delayUs; }
    internal static unsafe void SetTimerDurationUs(BaumerTimerSettings* t, double durationUs) { t->_durationUs = durationUs; }
    internal static unsafe bool Baumer2__getTimerActivatedValue_Wrapped(BaumerTimerSettings* t) { return t->_bActivated; }
    internal static unsafe sbyte* Baumer2__getTimerTriggerSourceDefaultValue_Wrapped(BaumerTimerSettings* t) { return t->_triggerSource; }

    // Replaces a string owned by a native struct with a copy of the given one
    internal static unsafe void setNativeString(sbyte** field, sbyte* str)
    {
        setNativeString(field, (str != null) ? new string(str) : string.Empty);
    }

    internal static unsafe void setNativeString(sbyte** field, string str)
    {
        if (*field != null)
        {
            Marshal.FreeHGlobal((IntPtr)(*field));
        }
        *field = (sbyte*)Marshal.StringToHGlobalAnsi(str);
    }
}
