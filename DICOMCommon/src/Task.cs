/*
 * Minimal task built on a dedicated Thread. The action runs on that thread, then each continuation
 * registered before it finished runs on the same thread; continuations registered later run at
 * once on the caller's thread. The constructor and Start are internal, so outside code obtains
 * tasks from TaskFactory.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace DICOMCommon
{
    public class Task
    {

        private Thread _t;
        private Action _action;

        private List<Action<Task>> _continuation;
        private bool _finished;
        private readonly object _continuationLock = new object();

        private void Run()
        {

            _action();

            // The flag is set under the same lock ContinueWith takes, so each continuation either
            // joins the list before this point or runs directly, never both. If _action throws,
            // the flag is never set and no continuation runs.
            lock (_continuationLock)
                _finished = true;
            if (_continuation != null)
            {
                foreach (Action<Task> act in _continuation)
                    act(this);
            }

        }

        internal void Start()
        {
            _t.Start();
        }

        internal Task(Action action, bool IsBackground)
        {
            _action = action;
            _t = new Thread(Run);
            if (IsBackground)
                _t.IsBackground = true;
        }

        public static TaskFactory Factory
        {
            get {return new TaskFactory(); }
        }

        /// <summary>
        /// Returns this same task, so chained calls all attach to the original action.
        /// </summary>
        public Task ContinueWith(Action<Task> continuationAction)
        {
            lock (_continuationLock)
            {
                if (!_finished)
                {
                    if (_continuation == null)
                        _continuation = new List<Action<Task>>();
                    _continuation.Add(continuationAction);
                    return this;
                }
            }
            continuationAction(this);
            return this;
        }
        /// <summary>
        /// Waits up to milisec milliseconds for the thread to end, then aborts it if it is still
        /// running. Nothing happens if the thread has already finished.
        /// </summary>
        public void Abort(int milisec)
        {

            if (_t.IsAlive)
            {
                _t.Join(milisec);

                if (_t.IsAlive)
                {
                    _t.Abort();
                }
                
            }

        }

    }
}
