/*
 * Keeps a connectable COM object and, through Init, obtains its connection point for one event
 * interface together with a new, empty list for sink helpers. Construction and lookup are separate
 * steps, so a failing lookup surfaces at Init rather than when the provider is built. Dispose
 * finishes the instance through Finalize.
 */
namespace minoVel
{
    using System;
    using System.Runtime.InteropServices;
    using System.Collections;
    using System.Runtime.InteropServices.ComTypes;


    // This class contains methods that wrap up the details 
    // involved in hooking up event handlers to connection points. 
    internal sealed partial class _IDCXIMGEvents_EventProvider : _IDCXIMGEvents_Event, System.IDisposable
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
            Guid gTemp = new Guid(new byte[] { 0xe0, 0x00, 0x5e, 0x8f, 0xb6, 0x5f, 0x5d, 0x42, 0x8f, 0x4c, 0x56, 0x40, 0x38, 0x39, 0xed, 0x54 });
            IConnectionPoint pTemp = null;
            this.m_ConnectionPointContainer.FindConnectionPoint(ref  gTemp, out pTemp);
            // The point is only stored, not advised: Init attaches no sink itself, and the list it
            // creates starts with zero helpers.
            this.m_ConnectionPoint = pTemp;

            // Create the IList object that is used to store helpers. 
            this.m_aEventSinkHelpers = new ArrayList();

        }


        // Constructor: takes the IConnectionPointContainer interface pointer that is used to 
        // look up IConnectionPoint instances. 
        public _IDCXIMGEvents_EventProvider(object pCPC)
        {
            this.m_ConnectionPointContainer = ((IConnectionPointContainer)(pCPC));
        }

        public void Dispose()
        {
            // Finalize runs on the calling thread here, and SuppressFinalize then takes the
            // instance off the finalization queue so the collector does not repeat it.
            typeof(object).GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
            System.GC.SuppressFinalize(this);
        }
    }
}
