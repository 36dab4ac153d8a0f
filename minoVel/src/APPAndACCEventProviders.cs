/*
 * Connects .NET delegates to a COM object's event connection points. Each provider casts the event
 * source to IConnectionPointContainer, and on the first handler added it looks up the one
 * connection point for its event interface. Every add creates a new sink helper, advises it on
 * that connection point, stores the returned cookie and the delegate in it, and keeps it in a
 * shared list. Every remove finds the first sink holding an equal delegate and unadvises it by
 * cookie; when that sink was the last one, it also releases the connection point and drops the
 * list, so a later add looks the connection point up again. All add and remove calls lock on the
 * provider instance, so they run one at a time.
 */
namespace minoVel
{
    using System;
    using System.Reflection;
    using System.Runtime.InteropServices;
    
    
    internal sealed partial class _IDCXAPPEvents_EventProvider : _IDCXAPPEvents_Event, System.IDisposable
    {
        
        /// <summary>
        /// Subscribes a handler to OnMaxLogCount by giving it its own sink helper. Adding the same
        /// handler twice creates two sinks, each advised separately, so it takes two removes to
        /// detach it.
        /// </summary>
        public void add_OnMaxLogCount(_IDCXAPPEvents_OnMaxLogCountEventHandler handler)
        {
            // Locks on this instance so that Init, Advise and the list update cannot interleave
            // with another add or remove. The finally block releases the lock even when Init or
            // Advise throws.
            System.Threading.Monitor.Enter(this);
            try
            {
                // A null connection point means no handler is attached, either because none was
                // ever added or because the last one was removed. Init then looks the connection
                // point up and creates an empty list.
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                _IDCXAPPEvents_SinkHelper sinkHelper = new _IDCXAPPEvents_SinkHelper();
                int cookie = 0;
                // Advise registers the sink with the COM object and returns a cookie that
                // identifies this one connection. If Advise throws, nothing is added to the list.
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                // The cookie is kept in the sink because remove must pass the same value to
                // Unadvise.
                sinkHelper.m_dwCookie = cookie;
                // Only this one delegate field is set on the sink, which is how remove tells sinks
                // for different events apart.
                sinkHelper.m_OnMaxLogCountDelegate = handler;
                // The list is the only record that remove searches, and its count decides when the
                // connection point is released.
                m_aEventSinkHelpers.Add(sinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Unsubscribes the first sink whose OnMaxLogCount delegate equals the handler. A handler
        /// that was never added, or a call made before any add, changes nothing.
        /// </summary>
        public void remove_OnMaxLogCount(_IDCXAPPEvents_OnMaxLogCountEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // The list is null before the first add and after the last remove, when there is
                // nothing to unsubscribe.
                if ((m_aEventSinkHelpers != null))
                {
                    // count is the size before removal, so it shows whether the matched sink is
                    // the last one. With 3 sinks, count is 3 and only the sink goes; with 1 sink,
                    // the connection point goes too.
                    int count = m_aEventSinkHelpers.Count;
                    for (int index = 0; (index < count); index = (index + 1))
                    {
                        _IDCXAPPEvents_SinkHelper sinkHelper = ((_IDCXAPPEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                        // Sinks made for other events leave this field null and are skipped.
                        // Equals compares delegates by target and method, so a new delegate built
                        // from the same method on the same object still matches.
                        if (((sinkHelper.m_OnMaxLogCountDelegate != null) 
                                    && (sinkHelper.m_OnMaxLogCountDelegate.Equals(handler) != false)))
                        {
                            // Removing inside the loop works because every path below breaks at
                            // once, so the shifted indices are never read.
                            m_aEventSinkHelpers.RemoveAt(index);
                            // Unadvise with the stored cookie stops the COM object from calling
                            // this sink.
                            m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            // Other sinks still use the connection point, so it is kept and the
                            // search ends here.
                            if ((count > 1))
                            {
                                break;
                            }
                            // The last sink is gone, so the connection point's COM reference is
                            // released and both fields are cleared. The next add then runs Init
                            // again.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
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
        
        /// <summary>
        /// The event source cast in the constructor, kept so Init can look up the connection point
        /// whenever it is needed again.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        
        /// <summary>
        /// Holds one sink helper per add call. It is null whenever m_ConnectionPoint is null,
        /// because Init creates both and the last remove clears both.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        
        /// <summary>
        /// Connection point for the event interface; null until the first add and again after the
        /// last remove.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        
        /// <summary>
        /// Looks up the connection point for this provider's event interface and starts an empty
        /// sink list. Only an add method calls it, while holding the lock and only when
        /// m_ConnectionPoint is null.
        /// </summary>
        private void Init()
        {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint connectionPoint = null;
            // These 16 bytes form the interface ID that FindConnectionPoint matches against the
            // outgoing interfaces the COM object supports.
            System.Guid eventsGuid = new System.Guid(new byte[] {
                    9,
                    241,
                    115,
                    59,
                    160,
                    17,
                    22,
                    71,
                    147,
                    12,
                    140,
                    172,
                    185,
                    10,
                    174,
                    226});
            // A failing HRESULT from the container surfaces as an exception, which leaves both
            // fields unchanged, so that add fails and a later add tries again.
            m_ConnectionPointContainer.FindConnectionPoint(ref eventsGuid, out connectionPoint);
            m_ConnectionPoint = connectionPoint;
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        
        /// <summary>
        /// Stores the event source as IConnectionPointContainer; the cast throws
        /// InvalidCastException if the object is not one. No connection point is looked up until
        /// the first handler is added.
        /// </summary>
        public _IDCXAPPEvents_EventProvider(object container)
        {
            m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(container));
        }
        
        /// <summary>
        /// Finalize is protected, so it is reached through reflection, and the call dispatches
        /// virtually to this object's most-derived Finalize. SuppressFinalize then keeps the
        /// runtime from finalizing the object again later.
        /// </summary>
        public void Dispose()
        {
            typeof(object).GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
            System.GC.SuppressFinalize(this);
        }
    }
    
    internal sealed partial class IDCXACCEvents_EventProvider : IDCXACCEvents_Event, System.IDisposable
    {
        
        /// <summary>
        /// All nine events of this provider share one connection point and one sink list, so the
        /// first add of any event triggers Init and later adds reuse it.
        /// </summary>
        public void add_OnCommitResult(IDCXACCEvents_OnCommitResultEventHandler handler)
        {
            // Locks on the instance, so adds and removes for different events here also run one at
            // a time.
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                IDCXACCEvents_SinkHelper sinkHelper = new IDCXACCEvents_SinkHelper();
                int cookie = 0;
                // Each sink gets its own cookie even though all sinks share one connection point.
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                // The sink carries only the OnCommitResult delegate; its other event fields stay
                // null.
                sinkHelper.m_OnCommitResultDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Removes only a sink created for OnCommitResult. Because every event here shares the sink
        /// list, the connection point is released only when this was the last sink of any event, so
        /// never while, for example, an OnEcho sink is still listed.
        /// </summary>
        public void remove_OnCommitResult(IDCXACCEvents_OnCommitResultEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((m_aEventSinkHelpers != null))
                {
                    int count = m_aEventSinkHelpers.Count;
                    for (int index = 0; (index < count); index = (index + 1))
                    {
                        IDCXACCEvents_SinkHelper sinkHelper = ((IDCXACCEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                        // A null field marks a sink added for a different event, which is skipped.
                        if (((sinkHelper.m_OnCommitResultDelegate != null) 
                                    && (sinkHelper.m_OnCommitResultDelegate.Equals(handler) != false)))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            // count covers the sinks of all events. With one OnCommitResult and
                            // one OnEcho handler, count is 2, so removing the first keeps the
                            // connection point for the second.
                            if ((count > 1))
                            {
                                break;
                            }
                            // Releasing here, with the list emptied, is what forces the next add
                            // of any event back through Init.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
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
        
        /// <summary>
        /// Subscribes to OnConnection through a new sink on the shared connection point, looked up
        /// first if no handler of any event is attached.
        /// </summary>
        public void add_OnConnection(IDCXACCEvents_OnConnectionEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                IDCXACCEvents_SinkHelper sinkHelper = new IDCXACCEvents_SinkHelper();
                int cookie = 0;
                // If Advise fails, the exception leaves the method before the sink is listed, and
                // the finally block still releases the lock.
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnConnectionDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Detaches the first OnConnection sink with an equal delegate. If the handler is not
        /// found, the loop runs to count and nothing changes.
        /// </summary>
        public void remove_OnConnection(IDCXACCEvents_OnConnectionEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((m_aEventSinkHelpers != null))
                {
                    int count = m_aEventSinkHelpers.Count;
                    for (int index = 0; (index < count); index = (index + 1))
                    {
                        IDCXACCEvents_SinkHelper sinkHelper = ((IDCXACCEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                        if (((sinkHelper.m_OnConnectionDelegate != null) 
                                    && (sinkHelper.m_OnConnectionDelegate.Equals(handler) != false)))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            // Sinks of other events keep the connection point alive.
                            if ((count > 1))
                            {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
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
        
        /// <summary>
        /// Subscribes to OnStoreSetup; repeated adds of one handler each create a separate sink and
        /// cookie.
        /// </summary>
        public void add_OnStoreSetup(IDCXACCEvents_OnStoreSetupEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                IDCXACCEvents_SinkHelper sinkHelper = new IDCXACCEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                // Setting only this field lets remove_OnStoreSetup find the sink while the other
                // removes skip it.
                sinkHelper.m_OnStoreSetupDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Removes one OnStoreSetup sink per call, the earliest added, even if the same handler was
        /// added more than once.
        /// </summary>
        public void remove_OnStoreSetup(IDCXACCEvents_OnStoreSetupEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((m_aEventSinkHelpers != null))
                {
                    int count = m_aEventSinkHelpers.Count;
                    for (int index = 0; (index < count); index = (index + 1))
                    {
                        IDCXACCEvents_SinkHelper sinkHelper = ((IDCXACCEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                        if (((sinkHelper.m_OnStoreSetupDelegate != null) 
                                    && (sinkHelper.m_OnStoreSetupDelegate.Equals(handler) != false)))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            // Unadvise must use the cookie that Advise returned for this very
                            // sink.
                            m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            if ((count > 1))
                            {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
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
        
        /// <summary>
        /// Subscribes to OnStoreDone in the same way, with lazy Init of the shared connection
        /// point.
        /// </summary>
        public void add_OnStoreDone(IDCXACCEvents_OnStoreDoneEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                IDCXACCEvents_SinkHelper sinkHelper = new IDCXACCEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnStoreDoneDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Detaches the first matching OnStoreDone sink and releases the connection point only if
        /// the list held nothing else.
        /// </summary>
        public void remove_OnStoreDone(IDCXACCEvents_OnStoreDoneEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((m_aEventSinkHelpers != null))
                {
                    int count = m_aEventSinkHelpers.Count;
                    for (int index = 0; (index < count); index = (index + 1))
                    {
                        IDCXACCEvents_SinkHelper sinkHelper = ((IDCXACCEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                        if (((sinkHelper.m_OnStoreDoneDelegate != null) 
                                    && (sinkHelper.m_OnStoreDoneDelegate.Equals(handler) != false)))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            // count is the size before RemoveAt, so a value above 1 means at least
                            // one sink remains.
                            if ((count > 1))
                            {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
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
        
        /// <summary>
        /// Subscribes to OnTimeout through its own advised sink.
        /// </summary>
        public void add_OnTimeout(IDCXACCEvents_OnTimeoutEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                IDCXACCEvents_SinkHelper sinkHelper = new IDCXACCEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnTimeoutDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Detaches the first matching OnTimeout sink; a call made after the last remove finds a
        /// null list and does nothing.
        /// </summary>
        public void remove_OnTimeout(IDCXACCEvents_OnTimeoutEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((m_aEventSinkHelpers != null))
                {
                    int count = m_aEventSinkHelpers.Count;
                    for (int index = 0; (index < count); index = (index + 1))
                    {
                        IDCXACCEvents_SinkHelper sinkHelper = ((IDCXACCEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                        if (((sinkHelper.m_OnTimeoutDelegate != null) 
                                    && (sinkHelper.m_OnTimeoutDelegate.Equals(handler) != false)))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            if ((count > 1))
                            {
                                break;
                            }
                            // The COM reference is released once, here, when the sink list becomes
                            // empty.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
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
        
        /// <summary>
        /// Subscribes to OnStorageCommitRequest through its own advised sink.
        /// </summary>
        public void add_OnStorageCommitRequest(IDCXACCEvents_OnStorageCommitRequestEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                IDCXACCEvents_SinkHelper sinkHelper = new IDCXACCEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnStorageCommitRequestDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Detaches the first matching OnStorageCommitRequest sink.
        /// </summary>
        public void remove_OnStorageCommitRequest(IDCXACCEvents_OnStorageCommitRequestEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((m_aEventSinkHelpers != null))
                {
                    int count = m_aEventSinkHelpers.Count;
                    for (int index = 0; (index < count); index = (index + 1))
                    {
                        IDCXACCEvents_SinkHelper sinkHelper = ((IDCXACCEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                        if (((sinkHelper.m_OnStorageCommitRequestDelegate != null) 
                                    && (sinkHelper.m_OnStorageCommitRequestDelegate.Equals(handler) != false)))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            if ((count > 1))
                            {
                                break;
                            }
                            // Clearing both fields together keeps the rule that the list and the
                            // connection point are null or non-null at the same time.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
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
        
        /// <summary>
        /// Subscribes to OnAssocEnd through its own advised sink.
        /// </summary>
        public void add_OnAssocEnd(IDCXACCEvents_OnAssocEndEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                IDCXACCEvents_SinkHelper sinkHelper = new IDCXACCEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnAssocEndDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Detaches the first matching OnAssocEnd sink.
        /// </summary>
        public void remove_OnAssocEnd(IDCXACCEvents_OnAssocEndEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((m_aEventSinkHelpers != null))
                {
                    int count = m_aEventSinkHelpers.Count;
                    for (int index = 0; (index < count); index = (index + 1))
                    {
                        IDCXACCEvents_SinkHelper sinkHelper = ((IDCXACCEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                        if (((sinkHelper.m_OnAssocEndDelegate != null) 
                                    && (sinkHelper.m_OnAssocEndDelegate.Equals(handler) != false)))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            if ((count > 1))
                            {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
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
        
        /// <summary>
        /// Subscribes to OnEcho through its own advised sink.
        /// </summary>
        public void add_OnEcho(IDCXACCEvents_OnEchoEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                IDCXACCEvents_SinkHelper sinkHelper = new IDCXACCEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnEchoDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Detaches the first matching OnEcho sink.
        /// </summary>
        public void remove_OnEcho(IDCXACCEvents_OnEchoEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((m_aEventSinkHelpers != null))
                {
                    int count = m_aEventSinkHelpers.Count;
                    for (int index = 0; (index < count); index = (index + 1))
                    {
                        IDCXACCEvents_SinkHelper sinkHelper = ((IDCXACCEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                        if (((sinkHelper.m_OnEchoDelegate != null) 
                                    && (sinkHelper.m_OnEchoDelegate.Equals(handler) != false)))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            if ((count > 1))
                            {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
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
        
        /// <summary>
        /// Subscribes to OnFind through its own advised sink.
        /// </summary>
        public void add_OnFind(IDCXACCEvents_OnFindEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                IDCXACCEvents_SinkHelper sinkHelper = new IDCXACCEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnFindDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Detaches the first matching OnFind sink. It is the same search as the other removes,
        /// differing only in the delegate field it compares.
        /// </summary>
        public void remove_OnFind(IDCXACCEvents_OnFindEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((m_aEventSinkHelpers != null))
                {
                    int count = m_aEventSinkHelpers.Count;
                    for (int index = 0; (index < count); index = (index + 1))
                    {
                        IDCXACCEvents_SinkHelper sinkHelper = ((IDCXACCEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                        if (((sinkHelper.m_OnFindDelegate != null) 
                                    && (sinkHelper.m_OnFindDelegate.Equals(handler) != false)))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            if ((count > 1))
                            {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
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
        
        /// <summary>
        /// The event source from the constructor, shared by all nine event pairs for lookups.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        
        /// <summary>
        /// Holds the sinks for every event of this provider mixed together, in the order they were
        /// added.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        
        /// <summary>
        /// The single connection point used by all events here; null when no handler of any event
        /// is attached.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        
        /// <summary>
        /// Same lazy setup as in the other provider, but for this provider's own event interface
        /// ID.
        /// </summary>
        private void Init()
        {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint connectionPoint = null;
            // These 16 bytes form the interface ID that selects this provider's outgoing
            // interface; they differ from the other provider's.
            System.Guid eventsGuid = new System.Guid(new byte[] {
                    108,
                    81,
                    251,
                    90,
                    55,
                    163,
                    78,
                    79,
                    148,
                    69,
                    212,
                    180,
                    154,
                    255,
                    207,
                    179});
            // If the container does not expose this interface, an exception is thrown here and
            // both fields stay null.
            m_ConnectionPointContainer.FindConnectionPoint(ref eventsGuid, out connectionPoint);
            m_ConnectionPoint = connectionPoint;
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        
        /// <summary>
        /// Only casts and stores the source; the cast fails if the object is not an
        /// IConnectionPointContainer.
        /// </summary>
        public IDCXACCEvents_EventProvider(object container)
        {
            m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(container));
        }
        
        /// <summary>
        /// Runs the object's finalization through reflection because Finalize is protected, then
        /// suppresses the runtime's own finalization of it.
        /// </summary>
        public void Dispose()
        {
            typeof(object).GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
            System.GC.SuppressFinalize(this);
        }
    }
}
