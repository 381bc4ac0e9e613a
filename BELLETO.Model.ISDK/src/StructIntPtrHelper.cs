/*
 * Copies a structure into newly allocated COM task memory and returns the pointer and the byte
 * size; the caller must release the memory with Marshal.FreeCoTaskMem.
 */
using System;
using System.Runtime.InteropServices;

namespace BELLETO.Model.ISDK
{
    public static class StructIntPtrHelper
    {
        public static IntPtr StructToIntPtr(object objstruct, out int sizeLength)
        {
            int size = Marshal.SizeOf(objstruct);
            IntPtr intptr = Marshal.AllocCoTaskMem(size);
            Marshal.StructureToPtr(objstruct, intptr, false);
            sizeLength = size;
            return intptr;
        }
    }
}
