namespace minoVel
{
    using System.Runtime.InteropServices;
    
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    public sealed class _IDCXSECEvents_SinkHelper : minoVel._IDCXSECEvents
    {
        public _IDCXSECEvents_OnSecureConnectionEventHandler m_OnSecureConnectionDelegate;
        public int m_dwCookie;
        
        public bool OnSecureConnection(string SrvInfo, string AltInfo)
        {
            if ((this.m_OnSecureConnectionDelegate != null))
            {
                return this.m_OnSecureConnectionDelegate(SrvInfo, AltInfo);
            }
            return default(bool);
        }

        internal _IDCXSECEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_OnSecureConnectionDelegate = null;
        }
    }
    
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    public sealed class _IDCXUIDEvents_SinkHelper : minoVel._IDCXUIDEvents
    {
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
        public IDCXREQEvents_OnFileSentEventHandler m_OnFileSentDelegate;
        public IDCXREQEvents_OnQueryResponseRecievedEventHandler m_OnQueryResponseRecievedDelegate;
        public IDCXREQEvents_OnMoveResponseRecievedEventHandler m_OnMoveResponseRecievedDelegate;
        public IDCXREQEvents_OnMoveResponseRecievedExEventHandler m_OnMoveResponseRecievedExDelegate;
        public IDCXREQEvents_OnGetResponseRecievedEventHandler m_OnGetResponseRecievedDelegate;
        public IDCXREQEvents_OnStoreSetupEventHandler m_OnStoreSetupDelegate;
        public IDCXREQEvents_OnStoreDoneEventHandler m_OnStoreDoneDelegate;
        public int m_dwCookie;
        
        public void OnFileSent(bool Complete, string Filename)
        {
            if ((this.m_OnFileSentDelegate != null))
            {
                this.m_OnFileSentDelegate(Complete, Filename);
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

        public void OnMoveResponseRecieved(bool Complete)
        {
            if ((this.m_OnMoveResponseRecievedDelegate != null))
            {
                this.m_OnMoveResponseRecievedDelegate(Complete);
                return;
            }
        }

        public void OnMoveResponseRecievedEx(ushort Error, ushort SubError, ushort OpCode, ushort Slot, ushort Op)
        {
            if ((this.m_OnMoveResponseRecievedExDelegate != null))
            {
                this.m_OnMoveResponseRecievedExDelegate(Error, SubError, OpCode, Slot, Op);
                return;
            }
        }

        public void OnGetResponseRecieved(ushort Error, ushort SubError, ushort OpCode, ushort Slot, ushort Op)
        {
            if ((this.m_OnGetResponseRecievedDelegate != null))
            {
                this.m_OnGetResponseRecievedDelegate(Error, SubError, OpCode, Slot, Op);
                return;
            }
        }

        public void OnStoreSetup(ref string Label)
        {
            if ((this.m_OnStoreSetupDelegate != null))
            {
                this.m_OnStoreSetupDelegate(ref Label);
                return;
            }
        }

        public void OnStoreDone(string Label, bool StoreError, ref bool NoMoreStores)
        {
            if ((this.m_OnStoreDoneDelegate != null))
            {
                this.m_OnStoreDoneDelegate(Label, StoreError, ref NoMoreStores);
                return;
            }
        }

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
