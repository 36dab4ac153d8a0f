/*
 * Sink helpers receive callbacks from the COM servers and pass each one to a managed delegate
 * stored in a public field. Each handler method checks its delegate for null and, if one is set,
 * invokes it with the same arguments. Otherwise it does nothing, or returns the default value when
 * it has a result. Five helpers declare no handler methods and hold only the int cookie field,
 * which every constructor sets to 0. The constructors are internal, so only code in this assembly
 * can create a sink.
 */
namespace minoVel
{
    using System.Runtime.InteropServices;
    
    /// <summary>
    /// FHidden hides the type from type-library browsers. ClassInterfaceType.None keeps the runtime
    /// from generating a class interface, so COM sees only the events interface.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    public sealed class _IDCXSECEvents_SinkHelper : minoVel._IDCXSECEvents
    {
        /// <summary>
        /// The delegate is a public field, so assigning it replaces any handler already there.
        /// Combining handlers with += makes it a multicast delegate.
        /// </summary>
        public _IDCXSECEvents_OnSecureConnectionEventHandler m_OnSecureConnectionDelegate;
        public int m_dwCookie;
        
        /// <summary>
        /// With no delegate the method returns default(bool), which is false, so the server
        /// receives false. With a multicast delegate, only the last handler's return value reaches
        /// the server.
        /// </summary>
        public bool OnSecureConnection(string CallingAETitle, string Certificate)
        {
            if ((this.m_OnSecureConnectionDelegate != null))
            {
                return this.m_OnSecureConnectionDelegate(CallingAETitle, Certificate);
            }
            return default(bool);
        }

        internal _IDCXSECEvents_SinkHelper()
        {
            // Zero and null are already the field defaults, so these assignments only make the
            // starting state explicit.
            this.m_dwCookie = 0;
            this.m_OnSecureConnectionDelegate = null;
        }
    }
    
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    public sealed class _IDCXUIDEvents_SinkHelper : minoVel._IDCXUIDEvents
    {
        /// <summary>
        /// This class writes the field only in its constructor. It is public so that whoever holds
        /// the sink can read or change it.
        /// </summary>
        public int m_dwCookie;
        
        internal _IDCXUIDEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
        }
    }
    
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    public sealed class IDCXREQEvents_SinkHelper : minoVel.IDCXREQEvents
    {
        /// <summary>
        /// There are seven delegate fields, one per handler method below. Each method reads only
        /// its own field, so setting one leaves the other events unhandled.
        /// </summary>
        public IDCXREQEvents_OnFileSentEventHandler m_OnFileSentDelegate;
        public IDCXREQEvents_OnQueryResponseRecievedEventHandler m_OnQueryResponseRecievedDelegate;
        public IDCXREQEvents_OnMoveResponseRecievedEventHandler m_OnMoveResponseRecievedDelegate;
        public IDCXREQEvents_OnMoveResponseRecievedExEventHandler m_OnMoveResponseRecievedExDelegate;
        public IDCXREQEvents_OnGetResponseRecievedEventHandler m_OnGetResponseRecievedDelegate;
        public IDCXREQEvents_OnStoreSetupEventHandler m_OnStoreSetupDelegate;
        public IDCXREQEvents_OnStoreDoneEventHandler m_OnStoreDoneDelegate;
        public int m_dwCookie;
        
        /// <summary>
        /// Handlers in this class return void. When the delegate is null, the callback is dropped
        /// and nothing is reported back.
        /// </summary>
        public void OnFileSent(bool Succeeded, string Filename)
        {
            if ((this.m_OnFileSentDelegate != null))
            {
                this.m_OnFileSentDelegate(Succeeded, Filename);
                return;
            }
        }

        public void OnQueryResponseRecieved(DCXOBJ Obj)
        {
            if ((this.m_OnQueryResponseRecievedDelegate != null))
            {
                this.m_OnQueryResponseRecievedDelegate(Obj);
                return;
            }
        }

        public void OnMoveResponseRecieved(bool Succeeded)
        {
            if ((this.m_OnMoveResponseRecievedDelegate != null))
            {
                this.m_OnMoveResponseRecievedDelegate(Succeeded);
                return;
            }
        }

        /// <summary>
        /// The five ushort values pass through in the same order. OnGetResponseRecieved below has
        /// the identical shape.
        /// </summary>
        public void OnMoveResponseRecievedEx(ushort Status, ushort Remaining, ushort Completed, ushort Failed, ushort Warning)
        {
            if ((this.m_OnMoveResponseRecievedExDelegate != null))
            {
                this.m_OnMoveResponseRecievedExDelegate(Status, Remaining, Completed, Failed, Warning);
                return;
            }
        }

        public void OnGetResponseRecieved(ushort Status, ushort Remaining, ushort Completed, ushort Failed, ushort Warning)
        {
            if ((this.m_OnGetResponseRecievedDelegate != null))
            {
                this.m_OnGetResponseRecievedDelegate(Status, Remaining, Completed, Failed, Warning);
                return;
            }
        }

        /// <summary>
        /// Because Filename is ref, a handler can assign a new string and the caller sees it. With
        /// no handler the incoming value returns unchanged. With a multicast delegate, each handler
        /// sees the value the previous one left.
        /// </summary>
        public void OnStoreSetup(ref string Filename)
        {
            if ((this.m_OnStoreSetupDelegate != null))
            {
                this.m_OnStoreSetupDelegate(ref Filename);
                return;
            }
        }

        /// <summary>
        /// AcceptStorage flows both ways under the same rule, and a null delegate leaves the
        /// caller's value untouched.
        /// </summary>
        public void OnStoreDone(string Filename, bool StorageStatus, ref bool AcceptStorage)
        {
            if ((this.m_OnStoreDoneDelegate != null))
            {
                this.m_OnStoreDoneDelegate(Filename, StorageStatus, ref AcceptStorage);
                return;
            }
        }

        /// <summary>
        /// Sets the cookie to 0 and clears all seven delegates, so no event is handled until a
        /// field is assigned.
        /// </summary>
        internal IDCXREQEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_OnFileSentDelegate = null;
            this.m_OnQueryResponseRecievedDelegate = null;
            this.m_OnMoveResponseRecievedDelegate = null;
            this.m_OnMoveResponseRecievedExDelegate = null;
            this.m_OnGetResponseRecievedDelegate = null;
            this.m_OnStoreSetupDelegate = null;
            this.m_OnStoreDoneDelegate = null;
        }
    }
    
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    public sealed class _IDCXPrintPageEvents_SinkHelper : minoVel._IDCXPrintPageEvents
    {
        public int m_dwCookie;
        
        internal _IDCXPrintPageEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
        }
    }
    
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class _IDCXIMGEvents_SinkHelper : minoVel._IDCXIMGEvents
    {        
        /// <summary>
        /// Same shape as the other cookie-only helpers: the constructor below is the only writer
        /// inside the class.
        /// </summary>
        public int m_dwCookie;

        internal _IDCXIMGEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
        }
    }
    
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class _IDCXPrintImageBoxEvents_SinkHelper : minoVel._IDCXPrintImageBoxEvents
    {        
        public int m_dwCookie;

        internal _IDCXPrintImageBoxEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
        }
    }
    
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    public sealed class _IDCXDICEvents_SinkHelper : minoVel._IDCXDICEvents
    {
        public int m_dwCookie;

        internal _IDCXDICEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
        }
    }
}
