/*
 * Turns each .NET delegate subscribed to one COM event interface into its own sink helper, advised
 * on the object's connection point. The constructor keeps only the container. The first
 * add_OnSecureConnection looks the point up through Init, and every add advises a new helper and
 * keeps it, with its cookie, in a shared list. remove_OnSecureConnection unadvises the first
 * helper holding an equal delegate; when that was the last helper, it releases the point, so the
 * next add looks it up again. Both methods lock on the instance, so these steps never interleave.
 */
namespace minoVel
{
    using System;
    using System.Runtime.InteropServices;
    using System.Collections;
    using System.Runtime.InteropServices.ComTypes;


    // This class contains methods that wrap up the details 
    // involved in hooking up event handlers to connection points. 
    internal sealed partial class _IDCXSECEvents_EventProvider : _IDCXSECEvents_Event, System.IDisposable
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
            Guid gTemp = new Guid(new byte[] { 0xdf, 0xcf, 0x51, 0x03, 0xee, 0x13, 0x10, 0x49, 0xa5, 0x3e, 0xdb, 0x40, 0x95, 0xb5, 0xc9, 0x5e });
            IConnectionPoint pTemp = null;
            this.m_ConnectionPointContainer.FindConnectionPoint(ref  gTemp, out pTemp);
            this.m_ConnectionPoint = pTemp;

            // Create the IList object that is used to store helpers. 
            this.m_aEventSinkHelpers = new ArrayList();

        }


        // This is the method that clients call to add an event handler. 
        // The method takes a delegate as an argument. The delegate type stores 
        // a reference to the event handler method as well as the methods parameters. 
        public void add_OnSecureConnection(_IDCXSECEvents_OnSecureConnectionEventHandler eh)
        {
            // The try/finally makes sure Monitor.Exit runs even when Init or Advise throws, and in
            // that case no helper is added to the list.
            System.Threading.Monitor.Enter(this);
            try
            {
                // Connect to the connection point on first use 
                if (this.m_ConnectionPoint == null)
                {
                    Init();
                }

                // Create a sink helper that stores the event handler. 
                _IDCXSECEvents_SinkHelper EventHandlerHelper = new _IDCXSECEvents_SinkHelper();
                int cookie = 0;
                // Hook up the event handler method to the connection point 
                this.m_ConnectionPoint.Advise(EventHandlerHelper, out cookie);
                // Unadvise accepts only this cookie, so it is kept on the helper for the later
                // removal.
                EventHandlerHelper.m_dwCookie = cookie;
                // Store the reference to the event handler method 
                EventHandlerHelper.m_OnSecureConnectionDelegate = eh;

                // Add this new helper object to the list 
                this.m_aEventSinkHelpers.Add(EventHandlerHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }


        // Clients call this method to remove event handler methods from the delegate 
        public void remove_OnSecureConnection(_IDCXSECEvents_OnSecureConnectionEventHandler eh)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // The list is null until the first add and again after the last removal, so
                // removing in either state does nothing.
                if (this.m_aEventSinkHelpers != null)
                {
                    // Locate the entry that has the reference to the event handler method 
                    int cnt = m_aEventSinkHelpers.Count;
                    for (int idx = 0; idx < cnt; idx++)
                    {
                        _IDCXSECEvents_SinkHelper pTemp = (_IDCXSECEvents_SinkHelper)this.m_aEventSinkHelpers[idx];
                        // The null test skips helpers without a delegate. Delegate Equals matches
                        // the same target and method, and only the first match is removed, so a
                        // handler added twice needs two removals.
                        if (!ReferenceEquals(pTemp.m_OnSecureConnectionDelegate, null) && pTemp.m_OnSecureConnectionDelegate.Equals(eh))
                        {
                            // Found it. Remove it from the list 
                            m_aEventSinkHelpers.RemoveAt(idx);
                            // Now tell the connection point to remove the connection 
                            this.m_ConnectionPoint.Unadvise(pTemp.m_dwCookie);
                            // cnt was read before RemoveAt. With two helpers, the first removal
                            // sees 2 and keeps the connection, and the second sees 1 and releases
                            // it, nulling both fields so the next add runs Init again.
                            if (cnt <= 1)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        // Constructor: takes the IConnectionPointContainer interface pointer that is used to 
        // look up IConnectionPoint instances. 
        public _IDCXSECEvents_EventProvider(object pCPC)
        {
            // An object without IConnectionPointContainer throws InvalidCastException here, while
            // null is stored and fails only later in Init.
            this.m_ConnectionPointContainer = ((IConnectionPointContainer)(pCPC));
        }

        public void Dispose()
        {
            // SuppressFinalize after the direct call keeps the garbage collector from running the
            // same cleanup a second time.
            typeof(object).GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
            System.GC.SuppressFinalize(this);
        }
    }
}
