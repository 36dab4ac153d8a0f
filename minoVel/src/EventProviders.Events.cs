/*
 * Supplies explicit event implementations for four event-provider classes. Every add and remove
 * accessor only forwards the handler to the add_ or remove_ method of the same name, so
 * subscription logic lives in those methods. These lines hold no state of their own. Because the
 * implementations are explicit, each event is reachable only through a reference typed as the
 * matching _Event interface.
 */
namespace minoVel
{
    internal sealed partial class IDCXREQEvents_EventProvider
    {
        /// <summary>
        /// Subscribing through IDCXREQEvents_Event.OnFileSent calls add_OnFileSent, and
        /// unsubscribing calls remove_OnFileSent with the same delegate; the six lines below follow
        /// that pattern for the other request callbacks.
        /// </summary>
        event IDCXREQEvents_OnFileSentEventHandler IDCXREQEvents_Event.OnFileSent { add { add_OnFileSent(value); } remove { remove_OnFileSent(value); } }
        event IDCXREQEvents_OnQueryResponseRecievedEventHandler IDCXREQEvents_Event.OnQueryResponseRecieved { add { add_OnQueryResponseRecieved(value); } remove { remove_OnQueryResponseRecieved(value); } }
        event IDCXREQEvents_OnMoveResponseRecievedEventHandler IDCXREQEvents_Event.OnMoveResponseRecieved { add { add_OnMoveResponseRecieved(value); } remove { remove_OnMoveResponseRecieved(value); } }
        event IDCXREQEvents_OnMoveResponseRecievedExEventHandler IDCXREQEvents_Event.OnMoveResponseRecievedEx { add { add_OnMoveResponseRecievedEx(value); } remove { remove_OnMoveResponseRecievedEx(value); } }
        event IDCXREQEvents_OnGetResponseRecievedEventHandler IDCXREQEvents_Event.OnGetResponseRecieved { add { add_OnGetResponseRecieved(value); } remove { remove_OnGetResponseRecieved(value); } }
        event IDCXREQEvents_OnStoreSetupEventHandler IDCXREQEvents_Event.OnStoreSetup { add { add_OnStoreSetup(value); } remove { remove_OnStoreSetup(value); } }
        event IDCXREQEvents_OnStoreDoneEventHandler IDCXREQEvents_Event.OnStoreDone { add { add_OnStoreDone(value); } remove { remove_OnStoreDone(value); } }
    }

    internal sealed partial class IDCXACCEvents_EventProvider
    {
        /// <summary>
        /// Nine accessors map the IDCXACCEvents_Event events one-to-one onto add_ and remove_
        /// methods. Their OnStoreSetup and OnStoreDone stay distinct from the same-named request
        /// events because they use the IDCXACCEvents delegate types.
        /// </summary>
        event IDCXACCEvents_OnCommitResultEventHandler IDCXACCEvents_Event.OnCommitResult { add { add_OnCommitResult(value); } remove { remove_OnCommitResult(value); } }
        event IDCXACCEvents_OnConnectionEventHandler IDCXACCEvents_Event.OnConnection { add { add_OnConnection(value); } remove { remove_OnConnection(value); } }
        event IDCXACCEvents_OnStoreSetupEventHandler IDCXACCEvents_Event.OnStoreSetup { add { add_OnStoreSetup(value); } remove { remove_OnStoreSetup(value); } }
        event IDCXACCEvents_OnStoreDoneEventHandler IDCXACCEvents_Event.OnStoreDone { add { add_OnStoreDone(value); } remove { remove_OnStoreDone(value); } }
        event IDCXACCEvents_OnTimeoutEventHandler IDCXACCEvents_Event.OnTimeout { add { add_OnTimeout(value); } remove { remove_OnTimeout(value); } }
        event IDCXACCEvents_OnStorageCommitRequestEventHandler IDCXACCEvents_Event.OnStorageCommitRequest { add { add_OnStorageCommitRequest(value); } remove { remove_OnStorageCommitRequest(value); } }
        event IDCXACCEvents_OnAssocEndEventHandler IDCXACCEvents_Event.OnAssocEnd { add { add_OnAssocEnd(value); } remove { remove_OnAssocEnd(value); } }
        event IDCXACCEvents_OnEchoEventHandler IDCXACCEvents_Event.OnEcho { add { add_OnEcho(value); } remove { remove_OnEcho(value); } }
        event IDCXACCEvents_OnFindEventHandler IDCXACCEvents_Event.OnFind { add { add_OnFind(value); } remove { remove_OnFind(value); } }
    }

    internal sealed partial class _IDCXAPPEvents_EventProvider
    {
        /// <summary>
        /// _IDCXAPPEvents_Event has one event, so this provider forwards only OnMaxLogCount.
        /// </summary>
        event _IDCXAPPEvents_OnMaxLogCountEventHandler _IDCXAPPEvents_Event.OnMaxLogCount { add { add_OnMaxLogCount(value); } remove { remove_OnMaxLogCount(value); } }
    }

    internal sealed partial class _IDCXSECEvents_EventProvider
    {
        /// <summary>
        /// Likewise a single forwarded event, OnSecureConnection.
        /// </summary>
        event _IDCXSECEvents_OnSecureConnectionEventHandler _IDCXSECEvents_Event.OnSecureConnection { add { add_OnSecureConnection(value); } remove { remove_OnSecureConnection(value); } }
    }
}
