/*
 * Declares a COM dispatch event interface that reports a secure connection, plus two single-field
 * structs that marshal 64-bit signed and unsigned integers with native sequential layout.
 */
namespace minoVel
{

    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport()]
    [Guid("0351CFDF-13EE-4910-A53E-DB4095B5C95E")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _IDCXSECEvents
    {

        /// <summary>
        /// Calls arrive through IDispatch by id 1, and PreserveSig returns the bool result as is.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool OnSecureConnection([In()] [MarshalAs(UnmanagedType.BStr)] string calling_ae_title, [MarshalAs(UnmanagedType.BStr)] string Certificate);
    }

    /// <summary>
    /// With one 8-byte field, each struct occupies exactly 8 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct _LARGE_INTEGER
    {

        public long QuadPart;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct _ULARGE_INTEGER
    {

        public ulong QuadPart;
    }
}
