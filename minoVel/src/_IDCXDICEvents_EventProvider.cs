/*
 * Manages access to one connection point of a COM connectable object for a single event interface.
 * The constructor records the container, and Init performs the lookup and prepares an empty list
 * for sink helpers. Dispose runs Finalize and suppresses the later finalizer call. The connection
 * point field stays null until Init succeeds.
 */
namespace minoVel
{
    using System;
    using System.Runtime.InteropServices;
    using System.Collections;
    using System.Runtime.InteropServices.ComTypes;


    // This class contains methods that wrap up the details 
    // involved in hooking up event handlers to connection points. 
    internal sealed partial class _IDCXDICEvents_EventProvider : _IDCXDICEvents_Event, System.IDisposable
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
            Guid gTemp = new Guid(new byte[] { 0x1e, 0x19, 0xd5, 0x36, 0x76, 0x4a, 0xb4, 0x48, 0x8e, 0x42, 0xd, 0xfe, 0x4c, 0x1f, 0x8e, 0xa1 });
            IConnectionPoint pTemp = null;
            this.m_ConnectionPointContainer.FindConnectionPoint(ref  gTemp, out pTemp);
            // Init does not check whether a point is already held, so each call replaces
            // m_ConnectionPoint and creates a fresh list.
            this.m_ConnectionPoint = pTemp;

            // Create the IList object that is used to store helpers. 
            this.m_aEventSinkHelpers = new ArrayList();

        }


        // Constructor: takes the IConnectionPointContainer interface pointer that is used to 
        // look up IConnectionPoint instances. 
        public _IDCXDICEvents_EventProvider(object pCPC)
        {
            // An object that does not expose IConnectionPointContainer throws InvalidCastException
            // here, while null is accepted and only fails on the first Init.
            this.m_ConnectionPointContainer = ((IConnectionPointContainer)(pCPC));
        }

        public void Dispose()
        {
            typeof(object).GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
            // Because SuppressFinalize follows Finalize, an exception from Finalize skips it and
            // the finalizer remains registered.
            System.GC.SuppressFinalize(this);
        }
    }
}
