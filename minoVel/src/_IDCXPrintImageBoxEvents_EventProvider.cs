/*
 * Connects a .NET provider to one event interface of a COM connectable object. The constructor
 * stores the container it is given, and Init asks that container for the matching connection
 * point, keeps it, and starts an empty helper list. Dispose calls Finalize directly and then stops
 * the garbage collector from finalizing the object again.
 */
namespace minoVel
{
    using System;
    using System.Runtime.InteropServices;
    using System.Collections;
    using System.Runtime.InteropServices.ComTypes;


    // This class contains methods that wrap up the details 
    // involved in hooking up event handlers to connection points. 
    internal sealed partial class _IDCXPrintImageBoxEvents_EventProvider : _IDCXPrintImageBoxEvents_Event, System.IDisposable
    {
        // This is the connectable object that is used to look up connection points. 
        private IConnectionPointContainer m_ConnectionPointContainer;

        // This is a list used to store helper object instances. 
        // There is one helper object for every event handler method 
        // that has been added by the client. 
        private ArrayList m_aEventSinkHelpers;

        // This is the connection point where the event handlers are hooked up. 
        // The IConnectionPoint interface contains methods that allow 
        // the connectable object to manage event connections with event sinks. 
        private IConnectionPoint m_ConnectionPoint;


        // This method intitializes the helper's connection to the connectable object 
        private void Init()
        {
            // Get the IConnectionPoint interface pointer that is used to 
            // hook up event handlers. 
            Guid gTemp = new Guid(new byte[] { 0xfd, 0x27, 0x87, 0x51, 0xbe, 0xb2, 0x4a, 0x4a, 0xb0, 0xba, 0x5, 0x1a, 0xf6, 0x9e, 0x41, 0x6a });
            IConnectionPoint pTemp = null;
            // pTemp starts as null and receives the point through the out parameter, and the field
            // is assigned only after the call returns without throwing.
            this.m_ConnectionPointContainer.FindConnectionPoint(ref  gTemp, out pTemp);
            this.m_ConnectionPoint = pTemp;

            // Create the IList object that is used to store helpers. 
            this.m_aEventSinkHelpers = new ArrayList();

        }


        // Constructor: takes the IConnectionPointContainer interface pointer that is used to 
        // look up IConnectionPoint instances. 
        public _IDCXPrintImageBoxEvents_EventProvider(object pCPC)
        {
            // The container is the only state set here, and m_ConnectionPoint and
            // m_aEventSinkHelpers stay null until Init runs.
            this.m_ConnectionPointContainer = ((IConnectionPointContainer)(pCPC));
        }

        public void Dispose()
        {
            // Because SuppressFinalize follows Finalize, an exception from Finalize skips it and
            // the finalizer stays registered.
            typeof(object).GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
            System.GC.SuppressFinalize(this);
        }
    }
}
