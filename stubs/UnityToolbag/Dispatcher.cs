// Stand-in for UnityToolbag's Dispatcher: runs actions from worker threads on Unity's main thread.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityToolbag
{
    public class Dispatcher : UnityEngine.MonoBehaviour
    {
        private class Item
        {
            public Action Action;
            public readonly ManualResetEvent Done = new ManualResetEvent(false);
        }

        private static readonly object gate = new object();
        private static readonly Queue<Item> queue = new Queue<Item>();
        private static Thread mainThread;

        /// <summary>
        /// Runs the action on the main thread: at once when called there, else queued for the
        /// next Update. Returns once the action has run.
        /// </summary>
        public static void Invoke(Action action)
        {
            if (Thread.CurrentThread == mainThread)
            {
                action();
                return;
            }

            var item = new Item { Action = action };
            lock (gate)
                queue.Enqueue(item);
            item.Done.WaitOne();
        }

        private void Awake()
        {
            mainThread = Thread.CurrentThread;
        }

        private void Update()
        {
            while (true)
            {
                Item item;
                lock (gate)
                {
                    if (queue.Count == 0)
                        return;
                    item = queue.Dequeue();
                }

                try
                {
                    item.Action();
                }
                finally
                {
                    item.Done.Set();
                }
            }
        }
    }
}
