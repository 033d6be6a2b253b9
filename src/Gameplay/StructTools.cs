/*
 * Converts structs to and from their unmanaged byte layout through a temporary native buffer. The
 * buffer is freed in a finally block even when marshalling throws.
 */
using System;
using System.Runtime.InteropServices;

namespace Sor2NewEra.Gameplay
{
    public static class StructTools
    {
        public static T RawDeserialize<T>(byte[] rawData)
        {
            int rawsize = Marshal.SizeOf(typeof(T));
            // The array has to match T's marshalled size rather than its managed size, or an
            // ArgumentException is thrown before any memory is allocated.
            if (rawsize != rawData.Length)
                throw new ArgumentException(
                    $"Raw data size mismatch: {rawData.Length}, Struct length: {rawsize}");
            IntPtr buffer = Marshal.AllocHGlobal(rawsize);
            T retobj;
            try
            {
                Marshal.Copy(rawData, 0, buffer, rawsize);
                retobj = (T) Marshal.PtrToStructure(buffer, typeof(T));
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }

            return retobj;
        }

        public static byte[] RawSerialize(object anything)
        {
            int rawSize = Marshal.SizeOf(anything);
            byte[] rawData;
            IntPtr buffer = Marshal.AllocHGlobal(rawSize);
            try
            {
                // False because the freshly allocated buffer holds no earlier structure whose
                // contents need freeing.
                Marshal.StructureToPtr(anything, buffer, false);
                rawData = new byte[rawSize];
                Marshal.Copy(buffer, rawData, 0, rawSize);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }

            return rawData;
        }
    }
}
