// Stand-in for java.util (Iterator, Collection, Queue, Set, List, Map, HashMap, ArrayList) and
// java.util.concurrent (BlockingQueue, ArrayBlockingQueue, CountDownLatch, ExecutorService, Executors,
// TimeUnit) as com.milefen.msp.cpdb.lfasr calls them, on the BCL. Interfaces carry the members com.milefen.msp.cpdb.lfasr's EventQueue implements.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using java.lang;

namespace java.util
{
    public interface Iterator { bool hasNext(); object next(); }

    public interface Collection : Iterable
    {
        int size();
        bool isEmpty();
        bool contains(object o);
        object[] toArray();
        object[] toArray(object[] a);
        bool add(object e);
        bool remove(object o);
        bool containsAll(Collection c);
        bool addAll(Collection c);
        bool removeAll(Collection c);
        bool retainAll(Collection c);
        void clear();
        bool equals(object o);
        int hashCode();
    }

    public interface Queue : Collection
    {
        bool offer(object e);
        object remove();
        object poll();
        object element();
        object peek();
    }

    // Only iterated by com.milefen.msp.cpdb.lfasr.
    public interface Set : Iterable { }

    public interface List : Iterable { bool add(object e); }

    public interface Map
    {
        object put(object key, object value);
        object get(object key);
        Set entrySet();

        public interface Entry { object getKey(); object getValue(); }
    }

    internal sealed class ListIterator : java.lang.Object, Iterator
    {
        private readonly IList<object> items;
        private int next_index;
        internal ListIterator(IList<object> items) { this.items = items; }
        public bool hasNext() { return next_index < items.Count; }
        /// <summary>
        /// Past the end this throws ArgumentOutOfRangeException, not NoSuchElementException.
        /// Changes made to the list during iteration go undetected, where Java's ArrayList iterator
        /// throws ConcurrentModificationException.
        /// </summary>
        public object next() { return items[next_index++]; }
    }

    public class ArrayList : java.lang.Object, List
    {
        private readonly System.Collections.Generic.List<object> items = new System.Collections.Generic.List<object>();
        public bool add(object e) { items.Add(e); return true; }
        public Iterator iterator() { return new ListIterator(items); }
    }

    /// <summary>
    /// Locked, and entrySet() is a snapshot: com.milefen.msp.cpdb.lfasr puts into one map from several threads while another
    /// iterates it, which a .NET Dictionary would not survive (a Java HashMap does when only values of
    /// existing keys change).
    /// </summary>
    public class HashMap : java.lang.Object, Map
    {
        private readonly Dictionary<object, object> map = new Dictionary<object, object>();

        public object put(object key, object value)
        {
            lock (map)
            {
                // A null key throws ArgumentNullException here, where Java's HashMap accepts one.
                map.TryGetValue(key, out object old);
                map[key] = value;
                return old;
            }
        }

        public object get(object key)
        {
            lock (map) return map.TryGetValue(key, out object v) ? v : null;
        }

        public Set entrySet()
        {
            lock (map) return new EntrySet(map.Select(kv => (object)new MapEntry(kv.Key, kv.Value)).ToList());
        }

        private sealed class EntrySet : java.lang.Object, Set
        {
            private readonly IList<object> entries;
            internal EntrySet(IList<object> entries) { this.entries = entries; }
            public Iterator iterator() { return new ListIterator(entries); }
        }

        private sealed class MapEntry : java.lang.Object, Map.Entry
        {
            private readonly object key, value;
            internal MapEntry(object key, object value) { this.key = key; this.value = value; }
            public object getKey() { return key; }
            public object getValue() { return value; }
        }
    }
}

namespace java.util.concurrent
{
    public sealed class TimeUnit : java.lang.Object { private TimeUnit() { } }

    public interface BlockingQueue : Queue
    {
        void put(object e);
        object take();
        bool offer(object e, long timeout, TimeUnit unit);
        object poll(long timeout, TimeUnit unit);
        int remainingCapacity();
        int drainTo(Collection c);
        int drainTo(Collection c, int maxElements);
    }

    /// <summary>Bounded FIFO on a Monitor; com.milefen.msp.cpdb.lfasr calls put and take, the rest is there for the interface.</summary>
    public class ArrayBlockingQueue : java.lang.Object, BlockingQueue
    {
        private readonly System.Collections.Generic.Queue<object> items = new System.Collections.Generic.Queue<object>();
        private readonly int capacity;

        /// <summary>
        /// Unlike Java, which throws IllegalArgumentException for a capacity below 1, nothing is
        /// checked here. With 0, put waits forever and offer always fails; a negative capacity is
        /// never reached, so the queue has no bound.
        /// </summary>
        public ArrayBlockingQueue(int capacity) { this.capacity = capacity; }

        public void put(object e)
        {
            if (e == null) throw new NullReferenceException();
            lock (items)
            {
                while (items.Count == capacity) Wait();
                items.Enqueue(e);
                Monitor.PulseAll(items);
            }
        }

        public object take()
        {
            lock (items)
            {
                while (items.Count == 0) Wait();
                object e = items.Dequeue();
                Monitor.PulseAll(items);
                return e;
            }
        }

        private void Wait()
        {
            try { Monitor.Wait(items); }
            catch (ThreadInterruptedException) { throw new InterruptedException(); }
        }

        private static System.Exception NotCalled() { return new NotSupportedException("not called by com.milefen.msp.cpdb.lfasr"); }
        public int size() { lock (items) return items.Count; }
        public bool isEmpty() { return size() == 0; }
        public bool contains(object o) { throw NotCalled(); }
        public object[] toArray() { throw NotCalled(); }
        public object[] toArray(object[] a) { throw NotCalled(); }
        public bool add(object e) { throw NotCalled(); }
        public bool remove(object o) { throw NotCalled(); }
        public bool containsAll(Collection c) { throw NotCalled(); }
        public bool addAll(Collection c) { throw NotCalled(); }
        public bool removeAll(Collection c) { throw NotCalled(); }
        public bool retainAll(Collection c) { throw NotCalled(); }
        public void clear() { throw NotCalled(); }
        public bool equals(object o) { return Equals(o); }
        public int hashCode() { return GetHashCode(); }
        public java.util.Iterator iterator() { throw NotCalled(); }
        public bool offer(object e)
        {
            if (e == null) throw new NullReferenceException();
            lock (items)
            {
                if (items.Count == capacity) return false;
                items.Enqueue(e);
                Monitor.PulseAll(items);
                return true;
            }
        }

        public object remove() { throw NotCalled(); }
        public object poll() { throw NotCalled(); }
        public object element() { throw NotCalled(); }
        public object peek() { throw NotCalled(); }
        public bool offer(object e, long timeout, TimeUnit unit) { throw NotCalled(); }
        public object poll(long timeout, TimeUnit unit) { throw NotCalled(); }
        public int remainingCapacity() { throw NotCalled(); }
        public int drainTo(Collection c) { throw NotCalled(); }
        public int drainTo(Collection c, int maxElements) { throw NotCalled(); }
    }

    public class CountDownLatch : java.lang.Object
    {
        private int count;
        /// <summary>
        /// A negative count is not refused as in Java; await then returns at once.
        /// </summary>
        public CountDownLatch(int count) { this.count = count; }

        public void @await()
        {
            lock (this)
            {
                try { while (count > 0) Monitor.Wait(this); }
                catch (ThreadInterruptedException) { throw new InterruptedException(); }
            }
        }

        public void countDown()
        {
            lock (this) { if (count > 0 && --count == 0) Monitor.PulseAll(this); }
        }
    }

    public interface ExecutorService
    {
        void execute(Runnable command);
        void shutdownNow();
    }

    public static class Executors
    {
        public static ExecutorService newFixedThreadPool(int nThreads) { return new FixedThreadPool(nThreads); }

        /// <summary>
        /// Up to n background threads taking tasks in order. shutdownNow interrupts them, which a task
        /// blocked in take() or sleep() sees as InterruptedException. A task that throws is printed and
        /// its thread goes on with the next task (Java replaces the thread).
        /// </summary>
        private sealed class FixedThreadPool : java.lang.Object, ExecutorService
        {
            private readonly int n;
            private readonly BlockingCollection<Runnable> tasks = new BlockingCollection<Runnable>();
            private readonly CancellationTokenSource shutdown = new CancellationTokenSource();
            private readonly System.Collections.Generic.List<System.Threading.Thread> threads = new System.Collections.Generic.List<System.Threading.Thread>();

            internal FixedThreadPool(int n) { this.n = n; }

            public void execute(Runnable command)
            {
                // After shutdownNow a command is still queued rather than rejected with
                // RejectedExecutionException as in Java.
                tasks.Add(command);
                lock (threads)
                {
                    // With n at 0 or below, no thread is ever started and tasks never run, where
                    // Java refuses such a pool with IllegalArgumentException.
                    if (threads.Count >= n) return;
                    var t = new System.Threading.Thread(Work) { IsBackground = true, Name = "pool-thread-" + threads.Count };
                    threads.Add(t);
                    t.Start();
                }
            }

            private void Work()
            {
                try
                {
                    foreach (Runnable r in tasks.GetConsumingEnumerable(shutdown.Token))
                    {
                        try { r.run(); }
                        catch (System.Exception e) when (!(e is ThreadInterruptedException)) { Console.Error.WriteLine(e); }
                    }
                }
                catch (OperationCanceledException) { }
                catch (ThreadInterruptedException) { }
            }

            public void shutdownNow()
            {
                shutdown.Cancel();
                lock (threads) foreach (var t in threads) t.Interrupt();
            }
        }
    }
}
