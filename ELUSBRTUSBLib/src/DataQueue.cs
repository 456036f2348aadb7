using System;
using System.Collections.Generic;
using System.Threading;

namespace EL_USB_RT_USBLib
{
    /// <summary>
    /// A blocking queue: the semaphore counts added items, and Dequeue waits on it before taking
    /// one. Null elements are ignored.
    /// </summary>
    class DataQueue<T> where T:class
    {
        private Queue<T> _Queue;
        private Semaphore _Semaphore;

        public DataQueue()
        {
            try
            {
                _Queue = new Queue<T>();
                _Semaphore = new Semaphore(0, Int32.MaxValue);
            }
            catch (Exception ex)
            {
            }
        }

        public void Enqueue(T element)
        {
            try
            {
                if (element != null)
                {   
                        // Caps the queue at 1000 items by discarding everything once the limit is
                        // reached.
                        if (_Queue.Count >= 1000)
                        {
                            EmptyDataQueue();
                        }
                        lock (_Queue)
                        {
                            _Queue.Enqueue(element);
                        }

                        // Release queue semaphore.
                    _Semaphore.Release();    
                }
            }
            catch (Exception ex)
            { 
            }
        }

        public T Dequeue()
        {
            try
            {
                _Semaphore.WaitOne();

                lock (_Queue)
                {
                    // Clearing does not lower the semaphore count, so a waiter can wake with
                    // nothing queued, and it then gets null.
                    if (_Queue.Count > 0)
                    {
                        return _Queue.Dequeue();
                    }
                    return default(T);
                }
            }
            catch (Exception ex)
            {
                return default(T);
            }
        }

        public void EmptyDataQueue()
        {
            try
            {
                lock (_Queue)
                {
                    _Queue.Clear();
                }
            }
            catch (Exception ex)
            { 
            }
        }
    }
}
