using System;
using System.Runtime.InteropServices;

namespace IXVAVIO
{
    // Native memory of the structs used through pointers (C++ new / delete(p, size) / delete[])
    public static unsafe class NativeHeap
    {
        public static void* alloc(ulong size)
        {
            return Marshal.AllocHGlobal((IntPtr)(long)size).ToPointer();
        }

        public static void delete(void* p, ulong size)
        {
            Marshal.FreeHGlobal((IntPtr)p);
        }

        public static void deleteArray(void* p)
        {
            Marshal.FreeHGlobal((IntPtr)p);
        }
    }
}
