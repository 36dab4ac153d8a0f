/*
 * Bridges several events of one COM event interface to .NET delegates through paired add_ and
 * remove_ methods. All of them share one connection point and one list of sink helpers, and each
 * subscription advises its own helper holding one delegate and the cookie Advise returned. Because
 * every remove_ scans that same shared list, the connection point is released only when the last
 * helper of any kind is removed. The next add of any kind then looks it up again through Init.
 * Every add and remove locks on the instance, so they never interleave.
 */
namespace minoVel
{
    using System;
    using System.Runtime.InteropServices;
    using System.Collections;
    using System.Runtime.InteropServices.ComTypes;


    // This class contains methods that wrap up the details 
    // involved in hooking up event handlers to connection points. 
    internal sealed partial class IDCXREQEvents_EventProvider : IDCXREQEvents_Event, System.IDisposable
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
            Guid gTemp = new Guid(new byte[] { 0xae, 0x98, 0xdc, 0xe9, 0x9d, 0xd2, 0x48, 0x4a, 0xb8, 0x1f, 0x4, 0x2c, 0x8a, 0x88, 0x4e, 0x13 });
            // Every caller in this class checks m_ConnectionPoint for null first, so Init runs on
            // the first add, or on the first add after the last removal.
            IConnectionPoint pTemp = null;
            // If the lookup fails, the interop call throws before the field is assigned, so
            // m_ConnectionPoint stays null and no list is created. The add that called Init passes
            // the exception on after its finally releases the lock.
            this.m_ConnectionPointContainer.FindConnectionPoint(ref  gTemp, out pTemp);
            this.m_ConnectionPoint = pTemp;

            // Create the IList object that is used to store helpers. 
            this.m_aEventSinkHelpers = new ArrayList();

        }


        // This is the method that clients call to add an event handler. 
        // The method takes a delegate as an argument. The delegate type stores 
        // a reference to the event handler method as well as the methods parameters. 
        public void add_OnFileSent(IDCXREQEvents_OnFileSentEventHandler eh)
        {
            // This lock is the one every add_ and remove_ method in the class takes, so a
            // file-sent subscription cannot interleave with, say, a store-done removal on another
            // thread.
            System.Threading.Monitor.Enter(this);
            try
            {
                // Connect to the connection point on first use 
                if (this.m_ConnectionPoint == null)
                {
                    Init();
                }

                // Create a sink helper that stores the event handler. 
                IDCXREQEvents_SinkHelper EventHandlerHelper = new IDCXREQEvents_SinkHelper();
                // A new helper is made on every call, even for a delegate already registered, so
                // one handler added twice gets two sinks and two cookies.
                int cookie = 0;
                // Hook up the event handler method to the connection point 
                this.m_ConnectionPoint.Advise(EventHandlerHelper, out cookie);
                // Unadvise accepts only this cookie, so it is saved on the helper that
                // remove_OnFileSent later finds.
                EventHandlerHelper.m_dwCookie = cookie;
                // Store the reference to the event handler method 
                EventHandlerHelper.m_OnFileSentDelegate = eh;

                // Add this new helper object to the list 
                this.m_aEventSinkHelpers.Add(EventHandlerHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }


        // Clients call this method to remove event handler methods from the delegate 
        public void remove_OnFileSent(IDCXREQEvents_OnFileSentEventHandler eh)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // The list is null before any add and after the last removal of any kind, and the
                // call then returns without touching COM.
                if (this.m_aEventSinkHelpers != null)
                {
                    // Locate the entry that has the reference to the event handler method 
                    int cnt = m_aEventSinkHelpers.Count;
                    // cnt counts helpers of every event kind and is read once. The break right
                    // after RemoveAt keeps the loop from reading shifted indexes.
                    for (int idx = 0; idx < cnt; idx++)
                    {
                        IDCXREQEvents_SinkHelper pTemp = (IDCXREQEvents_SinkHelper)this.m_aEventSinkHelpers[idx];
                        // The null test skips helpers made by the other add methods, which store
                        // their delegate in a different field.
                        if (!ReferenceEquals(pTemp.m_OnFileSentDelegate, null) && pTemp.m_OnFileSentDelegate.Equals(eh))
                        {
                            // Found it. Remove it from the list 
                            m_aEventSinkHelpers.RemoveAt(idx);
                            // Now tell the connection point to remove the connection 
                            this.m_ConnectionPoint.Unadvise(pTemp.m_dwCookie);
                            // Worked example: with one file-sent and one store-done handler
                            // registered, cnt is 2 here, so the point is kept for the store-done
                            // handler. Removing that one later sees cnt 1 and releases it.
                            if (cnt <= 1)
                            {
                                // Only the connection point wrapper is released.
                                // m_ConnectionPointContainer is kept, so a later Init can look the
                                // point up again.
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            // Only the first equal helper goes, so a file-sent handler added twice
                            // needs two remove calls.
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

        // This is the method that clients call to add an event handler. 
        // The method takes a delegate as an argument. The delegate type stores 
        // a reference to the event handler method as well as the methods parameters. 
        public void add_OnQueryResponseRecieved(IDCXREQEvents_OnQueryResponseRecievedEventHandler eh)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // Connect to the connection point on first use 
                if (this.m_ConnectionPoint == null)
                {
                    // Init also creates the helper list, so it must run before the Add below.
                    // After the last removal both fields are null together.
                    Init();
                }

                // Create a sink helper that stores the event handler. 
                IDCXREQEvents_SinkHelper EventHandlerHelper = new IDCXREQEvents_SinkHelper();
                // Advise hands the helper to the COM object as a sink. If it throws, the finally
                // still releases the lock and the helper never reaches the list.
                int cookie = 0;
                // Hook up the event handler method to the connection point 
                this.m_ConnectionPoint.Advise(EventHandlerHelper, out cookie);
                EventHandlerHelper.m_dwCookie = cookie;
                // Store the reference to the event handler method 
                EventHandlerHelper.m_OnQueryResponseRecievedDelegate = eh;

                // Add this new helper object to the list 
                this.m_aEventSinkHelpers.Add(EventHandlerHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }


        // Clients call this method to remove event handler methods from the delegate 
        public void remove_OnQueryResponseRecieved(IDCXREQEvents_OnQueryResponseRecievedEventHandler eh)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    // Locate the entry that has the reference to the event handler method 
                    int cnt = m_aEventSinkHelpers.Count;
                    for (int idx = 0; idx < cnt; idx++)
                    {
                        IDCXREQEvents_SinkHelper pTemp = (IDCXREQEvents_SinkHelper)this.m_aEventSinkHelpers[idx];
                        // Helpers made by the other adds set a different delegate field, and the
                        // null test skips those whose query-response field is empty.
                        if (!ReferenceEquals(pTemp.m_OnQueryResponseRecievedDelegate, null) && pTemp.m_OnQueryResponseRecievedDelegate.Equals(eh))
                        {
                            // Found it. Remove it from the list 
                            m_aEventSinkHelpers.RemoveAt(idx);
                            // Now tell the connection point to remove the connection 
                            this.m_ConnectionPoint.Unadvise(pTemp.m_dwCookie);
                            // Because the list is shared, cnt of 1 means no handler of any kind
                            // remains once this one is gone.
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

        // This is the method that clients call to add an event handler. 
        // The method takes a delegate as an argument. The delegate type stores 
        // a reference to the event handler method as well as the methods parameters. 
        public void add_OnMoveResponseRecieved(IDCXREQEvents_OnMoveResponseRecievedEventHandler eh)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // Connect to the connection point on first use 
                if (this.m_ConnectionPoint == null)
                {
                    Init();
                }

                // Create a sink helper that stores the event handler. 
                IDCXREQEvents_SinkHelper EventHandlerHelper = new IDCXREQEvents_SinkHelper();
                int cookie = 0;
                // Hook up the event handler method to the connection point 
                this.m_ConnectionPoint.Advise(EventHandlerHelper, out cookie);
                // m_dwCookie and one delegate field are the only helper state this class sets, and
                // the remove methods read back exactly these two.
                EventHandlerHelper.m_dwCookie = cookie;
                // Store the reference to the event handler method 
                EventHandlerHelper.m_OnMoveResponseRecievedDelegate = eh;

                // Add this new helper object to the list 
                this.m_aEventSinkHelpers.Add(EventHandlerHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }


        // Clients call this method to remove event handler methods from the delegate 
        public void remove_OnMoveResponseRecieved(IDCXREQEvents_OnMoveResponseRecievedEventHandler eh)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // Removing a handler that was never added, or one already removed, finds no match
                // and leaves the list and connection point unchanged.
                if (this.m_aEventSinkHelpers != null)
                {
                    // Locate the entry that has the reference to the event handler method 
                    int cnt = m_aEventSinkHelpers.Count;
                    for (int idx = 0; idx < cnt; idx++)
                    {
                        IDCXREQEvents_SinkHelper pTemp = (IDCXREQEvents_SinkHelper)this.m_aEventSinkHelpers[idx];
                        // Equals on a delegate compares its target and method, so a new delegate
                        // built from the same instance method matches the registered one, while
                        // one bound to another target does not.
                        if (!ReferenceEquals(pTemp.m_OnMoveResponseRecievedDelegate, null) && pTemp.m_OnMoveResponseRecievedDelegate.Equals(eh))
                        {
                            // Found it. Remove it from the list 
                            m_aEventSinkHelpers.RemoveAt(idx);
                            // Now tell the connection point to remove the connection 
                            this.m_ConnectionPoint.Unadvise(pTemp.m_dwCookie);
                            if (cnt <= 1)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                // Setting the field to null is what makes the next add of any kind
                                // call Init again.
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

        // This is the method that clients call to add an event handler. 
        // The method takes a delegate as an argument. The delegate type stores 
        // a reference to the event handler method as well as the methods parameters. 
        public void add_OnMoveResponseRecievedEx(IDCXREQEvents_OnMoveResponseRecievedExEventHandler eh)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // Connect to the connection point on first use 
                if (this.m_ConnectionPoint == null)
                {
                    // This is the same lazy lookup every add performs, and it runs here only if no
                    // event kind has a live subscription.
                    Init();
                }

                // Create a sink helper that stores the event handler. 
                IDCXREQEvents_SinkHelper EventHandlerHelper = new IDCXREQEvents_SinkHelper();
                int cookie = 0;
                // Hook up the event handler method to the connection point 
                this.m_ConnectionPoint.Advise(EventHandlerHelper, out cookie);
                // A null eh is stored as is, and the helper is still advised and listed. The null
                // test in remove_OnMoveResponseRecievedEx then skips it.
                EventHandlerHelper.m_dwCookie = cookie;
                // Store the reference to the event handler method 
                EventHandlerHelper.m_OnMoveResponseRecievedExDelegate = eh;

                // Add this new helper object to the list 
                this.m_aEventSinkHelpers.Add(EventHandlerHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }


        // Clients call this method to remove event handler methods from the delegate 
        public void remove_OnMoveResponseRecievedEx(IDCXREQEvents_OnMoveResponseRecievedExEventHandler eh)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // Passing null finds nothing, because helpers with a null field are skipped and a
                // non-null delegate never equals null.
                if (this.m_aEventSinkHelpers != null)
                {
                    // Locate the entry that has the reference to the event handler method 
                    int cnt = m_aEventSinkHelpers.Count;
                    for (int idx = 0; idx < cnt; idx++)
                    {
                        IDCXREQEvents_SinkHelper pTemp = (IDCXREQEvents_SinkHelper)this.m_aEventSinkHelpers[idx];
                        if (!ReferenceEquals(pTemp.m_OnMoveResponseRecievedExDelegate, null) && pTemp.m_OnMoveResponseRecievedExDelegate.Equals(eh))
                        {
                            // Found it. Remove it from the list 
                            m_aEventSinkHelpers.RemoveAt(idx);
                            // Now tell the connection point to remove the connection 
                            this.m_ConnectionPoint.Unadvise(pTemp.m_dwCookie);
                            // If the helper found was not the last, the connection point stays
                            // advised for the remaining helpers, and the list keeps them in their
                            // original order.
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

        // This is the method that clients call to add an event handler. 
        // The method takes a delegate as an argument. The delegate type stores 
        // a reference to the event handler method as well as the methods parameters. 
        public void add_OnGetResponseRecieved(IDCXREQEvents_OnGetResponseRecievedEventHandler eh)
        {
            // Monitor.Enter sits before the try, so the Exit in the finally runs only once the
            // lock has actually been taken.
            System.Threading.Monitor.Enter(this);
            try
            {
                // Connect to the connection point on first use 
                if (this.m_ConnectionPoint == null)
                {
                    Init();
                }

                // Create a sink helper that stores the event handler. 
                IDCXREQEvents_SinkHelper EventHandlerHelper = new IDCXREQEvents_SinkHelper();
                int cookie = 0;
                // Hook up the event handler method to the connection point 
                this.m_ConnectionPoint.Advise(EventHandlerHelper, out cookie);
                // Each helper carries exactly one cookie, so removing it later unadvises just this
                // subscription and leaves the others connected.
                EventHandlerHelper.m_dwCookie = cookie;
                // Store the reference to the event handler method 
                EventHandlerHelper.m_OnGetResponseRecievedDelegate = eh;

                // Add this new helper object to the list 
                this.m_aEventSinkHelpers.Add(EventHandlerHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }


        // Clients call this method to remove event handler methods from the delegate 
        public void remove_OnGetResponseRecieved(IDCXREQEvents_OnGetResponseRecievedEventHandler eh)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    // Locate the entry that has the reference to the event handler method 
                    int cnt = m_aEventSinkHelpers.Count;
                    for (int idx = 0; idx < cnt; idx++)
                    {
                        // The cast holds because every entry in the list is an
                        // IDCXREQEvents_SinkHelper added by one of this class's add methods.
                        IDCXREQEvents_SinkHelper pTemp = (IDCXREQEvents_SinkHelper)this.m_aEventSinkHelpers[idx];
                        if (!ReferenceEquals(pTemp.m_OnGetResponseRecievedDelegate, null) && pTemp.m_OnGetResponseRecievedDelegate.Equals(eh))
                        {
                            // Found it. Remove it from the list 
                            m_aEventSinkHelpers.RemoveAt(idx);
                            // Now tell the connection point to remove the connection 
                            this.m_ConnectionPoint.Unadvise(pTemp.m_dwCookie);
                            if (cnt <= 1)
                            {
                                // ReleaseComObject lowers the runtime wrapper's reference count
                                // for the connection point, and the field is cleared right after
                                // so the released wrapper is not used again.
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

        // This is the method that clients call to add an event handler. 
        // The method takes a delegate as an argument. The delegate type stores 
        // a reference to the event handler method as well as the methods parameters. 
        public void add_OnStoreSetup(IDCXREQEvents_OnStoreSetupEventHandler eh)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // Connect to the connection point on first use 
                if (this.m_ConnectionPoint == null)
                {
                    // When both fields are null, as after the last removal, Init restores them
                    // together, so the Add below always has a list.
                    Init();
                }

                // Create a sink helper that stores the event handler. 
                IDCXREQEvents_SinkHelper EventHandlerHelper = new IDCXREQEvents_SinkHelper();
                int cookie = 0;
                // Hook up the event handler method to the connection point 
                this.m_ConnectionPoint.Advise(EventHandlerHelper, out cookie);
                EventHandlerHelper.m_dwCookie = cookie;
                // Store the reference to the event handler method 
                EventHandlerHelper.m_OnStoreSetupDelegate = eh;

                // Add this new helper object to the list 
                this.m_aEventSinkHelpers.Add(EventHandlerHelper);
            }
            finally
            {
                // Exit runs on every path, including an exception from Advise, so a failed
                // subscription does not keep other threads waiting on this instance.
                System.Threading.Monitor.Exit(this);
            }
        }


        // Clients call this method to remove event handler methods from the delegate 
        public void remove_OnStoreSetup(IDCXREQEvents_OnStoreSetupEventHandler eh)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // Every remove method starts from the same null test, so calling any of them on a
                // provider with no subscriptions has no effect.
                if (this.m_aEventSinkHelpers != null)
                {
                    // Locate the entry that has the reference to the event handler method 
                    int cnt = m_aEventSinkHelpers.Count;
                    for (int idx = 0; idx < cnt; idx++)
                    {
                        IDCXREQEvents_SinkHelper pTemp = (IDCXREQEvents_SinkHelper)this.m_aEventSinkHelpers[idx];
                        if (!ReferenceEquals(pTemp.m_OnStoreSetupDelegate, null) && pTemp.m_OnStoreSetupDelegate.Equals(eh))
                        {
                            // Found it. Remove it from the list 
                            m_aEventSinkHelpers.RemoveAt(idx);
                            // Now tell the connection point to remove the connection 
                            this.m_ConnectionPoint.Unadvise(pTemp.m_dwCookie);
                            // Worked example: with store-setup and store-done handlers registered,
                            // removing store-setup gives cnt 2, so only its cookie is unadvised
                            // and the point stays held.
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

        // This is the method that clients call to add an event handler. 
        // The method takes a delegate as an argument. The delegate type stores 
        // a reference to the event handler method as well as the methods parameters. 
        public void add_OnStoreDone(IDCXREQEvents_OnStoreDoneEventHandler eh)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // Connect to the connection point on first use 
                if (this.m_ConnectionPoint == null)
                {
                    // Init looks the point up from the container passed to the constructor, which
                    // is the only state that survives a full unsubscribe.
                    Init();
                }

                // Create a sink helper that stores the event handler. 
                IDCXREQEvents_SinkHelper EventHandlerHelper = new IDCXREQEvents_SinkHelper();
                int cookie = 0;
                // Hook up the event handler method to the connection point 
                this.m_ConnectionPoint.Advise(EventHandlerHelper, out cookie);
                // The cookie is stored before the helper enters the list, so every listed helper
                // carries a cookie that Unadvise can use.
                EventHandlerHelper.m_dwCookie = cookie;
                // Store the reference to the event handler method 
                EventHandlerHelper.m_OnStoreDoneDelegate = eh;

                // Add this new helper object to the list 
                this.m_aEventSinkHelpers.Add(EventHandlerHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }


        // Clients call this method to remove event handler methods from the delegate 
        public void remove_OnStoreDone(IDCXREQEvents_OnStoreDoneEventHandler eh)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    // Locate the entry that has the reference to the event handler method 
                    int cnt = m_aEventSinkHelpers.Count;
                    for (int idx = 0; idx < cnt; idx++)
                    {
                        IDCXREQEvents_SinkHelper pTemp = (IDCXREQEvents_SinkHelper)this.m_aEventSinkHelpers[idx];
                        // Only the first helper whose store-done delegate equals eh is removed,
                        // and later duplicates stay advised until further remove calls.
                        if (!ReferenceEquals(pTemp.m_OnStoreDoneDelegate, null) && pTemp.m_OnStoreDoneDelegate.Equals(eh))
                        {
                            // Found it. Remove it from the list 
                            m_aEventSinkHelpers.RemoveAt(idx);
                            // Now tell the connection point to remove the connection 
                            this.m_ConnectionPoint.Unadvise(pTemp.m_dwCookie);
                            if (cnt <= 1)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                // With the list null, a following remove of any kind returns at
                                // its null test, and a following add rebuilds the list through
                                // Init.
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
        public IDCXREQEvents_EventProvider(object pCPC)
        {
            // This only casts and stores the container, and no COM connection is made until the
            // first add. A null argument is stored as is, so its failure only surfaces inside
            // Init.
            this.m_ConnectionPointContainer = ((IConnectionPointContainer)(pCPC));
        }

        public void Dispose()
        {
            // Runs the Finalize cleanup directly; SuppressFinalize then keeps the garbage
            // collector from calling it again for this instance.
            typeof(object).GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
            System.GC.SuppressFinalize(this);
        }
    }
}
