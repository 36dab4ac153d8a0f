/*
 * Both methods create tasks whose threads are background threads and start them immediately, so
 * they behave identically.
 */
using System;

namespace DICOMCommon
{
    public class TaskFactory
    {

        internal TaskFactory()
        {

        }

        public Task StartNew(Action action)
        {

            Task tsk = new Task(action,true);
            tsk.Start();

            return tsk;

        }

        public Task StartNewBackgroud(Action action)
        {

            Task tsk = new Task(action,true);
            tsk.Start();

            return tsk;


        }

    }
}
