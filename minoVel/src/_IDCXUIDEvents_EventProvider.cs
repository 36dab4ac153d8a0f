/*
 * Holds the connectable object for one COM event interface and connects to its connection point on
 * demand. The constructor stores only the container, and Init looks the point up by a fixed
 * interface identifier and starts an empty helper list. Dispose ends the instance by running
 * Finalize at once.
 */
namespace minoVel
{
    using System;
    using System.Runtime.InteropServices;
    using System.Collections;
    using System.Runtime.InteropServices.ComTypes;


    // This class contains methods that wrap up the details 
    // involved in hooking up event handlers to connection points. 
    internal sealed partial class _IDCXUIDEvents_EventProvider : _IDCXUIDEvents_Event, System.IDisposable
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
            Guid gTemp = new Guid(new byte[] { 0xd2, 0xaf, 0xf1, 0x57, 0x76, 0x8b, 0x1a, 0x40, 0x80, 0xd0, 0xf5, 0x89, 0x1e, 0xc7, 0x29, 0xee });
            IConnectionPoint pTemp = null;
            // Init assigns both fields unconditionally, so calling it again replaces the earlier
            // connection point and list rather than adding to them.
            this.m_ConnectionPointContainer.FindConnectionPoint(ref  gTemp, out pTemp);
            this.m_ConnectionPoint = pTemp;

            // Create the IList object that is used to store helpers. 
            this.m_aEventSinkHelpers = new ArrayList();

        }


        // Constructor: takes the IConnectionPointContainer interface pointer that is used to 
        // look up IConnectionPoint instances. 
        public _IDCXUIDEvents_EventProvider(object pCPC)
        {
            // The cast queries the object for IConnectionPointContainer, so an object without it
            // fails here with InvalidCastException, while null is stored and fails later in Init.
            this.m_ConnectionPointContainer = ((IConnectionPointContainer)(pCPC));
        }

        public void Dispose()
        {
            typeof(object).GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
            // Suppressing finalization after the explicit call means the cleanup runs once, not
            // again when the object is collected.
            System.GC.SuppressFinalize(this);
        }
    }
}
