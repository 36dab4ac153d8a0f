/*
 * Declares a creatable COM class whose two extern members the runtime routes to the native object:
 * SetRoot takes a string prefix, and CreateUID returns a string for a UID_TYPE.
 */
namespace minoVel
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [TypeLibType(TypeLibTypeFlags.FCanCreate), ComImport, Guid("C8EFE542-0501-46FD-8098-2756F0258ED5"), ComSourceInterfaces("minoVel._IDCXUIDEvents\0\0"), ClassInterface(ClassInterfaceType.None)]
    public class DCXUIDClass : IDCXUID, DCXUID, _IDCXUIDEvents_Event
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
        public virtual extern void SetRoot([In, MarshalAs(UnmanagedType.BStr)] string prefix);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string CreateUID([In] UID_TYPE type);
    }
}
