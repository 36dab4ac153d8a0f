/*
 * Wraps one connectable COM object so that its connection point for a single event interface is
 * looked up only when needed. The constructor keeps the container, and Init finds the point and
 * resets the sink helper list to empty. Dispose runs Finalize immediately and then switches off
 * the later finalizer call.
 */
namespace minoVel
{
    using System;
    using System.Runtime.InteropServices;
    using System.Collections;
    using System.Runtime.InteropServices.ComTypes;


    // This class contains methods that wrap up the details 
    // involved in hooking up event handlers to connection points. 
    internal sealed partial class _IDCXPrintPageEvents_EventProvider : _IDCXPrintPageEvents_Event, System.IDisposable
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
            Guid gTemp = new Guid(new byte[] { 0x8c, 0x48, 0x9c, 0xbc, 0x23, 0x38, 0xc9, 0x49, 0xa9, 0xb4, 0xaf, 0xae, 0xa5, 0xcb, 0x52, 0xf9 });
            IConnectionPoint pTemp = null;
            // The identifier passed by ref names the event interface. A container without that
            // point makes the interop call throw, leaving m_ConnectionPoint unassigned and no list
            // created.
            this.m_ConnectionPointContainer.FindConnectionPoint(ref  gTemp, out pTemp);
            this.m_ConnectionPoint = pTemp;

            // Create the IList object that is used to store helpers. 
            this.m_aEventSinkHelpers = new ArrayList();

        }


        // Constructor: takes the IConnectionPointContainer interface pointer that is used to 
        // look up IConnectionPoint instances. 
        public _IDCXPrintPageEvents_EventProvider(object pCPC)
        {
            // No COM call happens during construction, and the object only has to support
            // IConnectionPointContainer for the cast to succeed.
            this.m_ConnectionPointContainer = ((IConnectionPointContainer)(pCPC));
        }

        public void Dispose()
        {
            typeof(object).GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
            System.GC.SuppressFinalize(this);
        }
    }
}
