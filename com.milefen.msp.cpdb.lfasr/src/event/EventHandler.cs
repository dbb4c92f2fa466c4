/*
 * Runs a pool of ten worker threads that take upload events from a bounded blocking queue and send
 * each one through HttpWorker. A slice-content event is sent with handle. When the parsed reply's
 * ok is 0, the slice id is written to the task's ".dat" file under the client store path and
 * marked sent in slice_hm; otherwise the event is queued again. Any other event type is treated as
 * a merge: after a one-second pause it is sent with meger, and on success the ".dat" file is
 * deleted, the latch is released and that worker stops. The constructor starts the workers, so
 * addEvent can be used at once; callers then block in await, read slice state with isSendAll and
 * stop the pool with shutdownNow. EventQueue is the bounded queue, a BlockingQueue that passes
 * every call to an ArrayBlockingQueue of 1024 slots by default.
 */
using java.lang;
using java.util;
using java.util.concurrent;
using ikvm.@internal;
using IKVM.Attributes;
using IKVM.Runtime;
using System.Runtime.CompilerServices;
using org.apache.log4j;
using com.alibaba.fastjson;
using com.milefen.msp.cpdb.lfasr.client;
using com.milefen.msp.cpdb.lfasr.exception;
using com.milefen.msp.cpdb.lfasr.@file;
using com.milefen.msp.cpdb.lfasr.model;
using com.milefen.msp.cpdb.lfasr.worker;
namespace com.milefen.msp.cpdb.lfasr.@event
{
    public class EventHandler : java.lang.Object
    {
        [Modifiers(Modifiers.Private | Modifiers.Static | Modifiers.Final)]
        private static Logger LOGGER;

        /// <summary>
        /// Supplies the task id and file path used to build the ".dat" path and the log messages.
        /// </summary>
        private UploadParams upParams;
        private long file_piece_size;
        private bool is_resume;
        /// <summary>
        /// Shared by addEvent and requeueEvent, which fill it, and by every worker, which empties
        /// it with take.
        /// </summary>
        [Signature("Lcom/milefen/msp/cpdb/lfasr/event/EventQueue<Lcom/milefen/msp/cpdb/lfasr/event/Event;>;")]
        private EventQueue queue;
        /// <summary>
        /// Maps slice id to whether the server accepted that slice; it is touched only through the
        /// synchronized modifySliceHM and isSendAll, so workers writing and callers iterating never
        /// overlap.
        /// </summary>
        [Signature("Ljava/util/HashMap<Ljava/lang/String;Ljava/lang/Boolean;>;")]
        private HashMap slice_hm;
        /// <summary>
        /// Count of one: the worker whose merge succeeds counts it down, which releases every
        /// thread waiting in await.
        /// </summary>
        private CountDownLatch latch;
        private ExecutorService exec;
        /// <summary>
        /// Sets both the pool size and the number of ProcessorThread loops started, so every worker
        /// gets its own thread.
        /// </summary>
        private int threadNum;

        [LineNumberTable(new byte[]
        {
            101,
            126,
            131,
            134
        })]
        public virtual void addEvent(Event @event)
        {
            // put blocks while the queue holds 1024 events. Workers re-queue a failed event with
            // requeueEvent instead, which never blocks.
            try
            {
                this.queue.put(@event);
            }
            catch (InterruptedException ex)
            {
                // When the caller is interrupted while waiting for room, the event is not queued
                // and only the stack trace is printed.
                Throwable.instancehelper_printStackTrace(ex);
            }
        }

        [LineNumberTable(new byte[]
        {
            159,
            103,
            162,
            115
        })]
        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual void modifySliceHM(string slice_id, bool sent)
        {
            // A slice id seen again overwrites its earlier flag, so the last call for a slice
            // decides what isSendAll reports.
            this.slice_hm.put(slice_id, java.lang.Boolean.valueOf(sent));
        }

        /// <summary>
        /// Queues a failed event again without waiting: the queue is emptied only by the workers, so
        /// a worker blocked on a full queue would wait forever. When the queue is full the event is
        /// handed back for the worker to send again itself.
        /// </summary>
        public virtual Event requeueEvent(Event @event)
        {
            // offer returns false instead of waiting when all slots are taken; a null result means
            // the event is back in the queue.
            if (this.queue.offer(@event))
            {
                return null;
            }
            return @event;
        }

        [LineNumberTable(new byte[]
        {
            2,
            100,
            49,
            173
        })]
        public virtual void start()
        {
            // Each worker is a long-lived loop sharing this handler, and the fixed pool has
            // exactly threadNum threads, so all of them run at once.
            for (int i = 0; i < this.threadNum; i++)
            {
                this.exec.execute(new EventHandler.ProcessorThread(this));
            }
        }

        [LineNumberTable(24)]
        static EventHandler()
        {
            LOGGER = Logger.getLogger(ClassLiteral<EventHandler>.Value);
        }

        [LineNumberTable(new byte[]
        {
            159,
            132,
            130,
            232,
            53,
            199,
            107,
            204,
            168,
            103,
            103,
            103,
            107,
            113,
            104
        })]
        public EventHandler(UploadParams upParams, long file_piece_size, bool is_resume)
        {
            this.is_resume = false;
            this.slice_hm = new HashMap();
            this.latch = new CountDownLatch(1);
            // Must be set before the pool is created below, since the pool size is read from it.
            this.threadNum = 10;
            this.upParams = upParams;
            this.file_piece_size = file_piece_size;
            this.is_resume = is_resume;
            this.queue = new EventQueue();
            this.exec = Executors.newFixedThreadPool(this.threadNum);
            // Workers start taking from the queue before the constructor returns, so queue and
            // exec have to be assigned first.
            start();
        }

        [LineNumberTable(new byte[]
        {
            113,
            98,
            104,
            130,
            113,
            130,
            108,
            119,
            98,
            226,
            59,
            232,
            77
        })]
        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual bool isSendAll()
        {
            bool allSent = true;
            // An empty map also yields true, so before any slice has been recorded this reports
            // that everything was sent.
            if (this.slice_hm == null)
            {
                return allSent;
            }
            java.util.Iterator iterator = this.slice_hm.entrySet().iterator();
            while (iterator.hasNext())
            {
                java.util.Map.Entry entry = (java.util.Map.Entry)iterator.next();
                // The flag is compared by its string form, ignoring case; for {s1:true, s2:false}
                // the scan stops at s2 and returns false.
                if (java.lang.String.instancehelper_equalsIgnoreCase(java.lang.Object.instancehelper_toString(entry.getValue()), "false"))
                {
                    allSent = false;
                    break;
                }
            }
            return allSent;
        }

        [Throws(new string[]
        {
            "java.lang.InterruptedException"
        })]
        [LineNumberTable(new byte[]
        {
            160,
            71,
            109
        })]
        public virtual void @await()
        {
            // Returns at once if a merge has already succeeded, since the latch never counts back
            // up.
            this.latch.@await();
        }

        [LineNumberTable(new byte[]
        {
            160,
            75,
            108
        })]
        public virtual void shutdownNow()
        {
            // Interrupts the workers: one blocked in take leaves its loop, while one in the pause
            // before a merge ignores the interrupt and still sends the merge.
            this.exec.shutdownNow();
        }

        [InnerClass(null, Modifiers.Public)]
        [Implements(new string[]
        {
            "java.lang.Runnable"
        })]
        [SourceFile("EventHandler.java")]
        public class ProcessorThread : java.lang.Object, Runnable
        {
            // Gives the worker access to the handler's queue, slice map, latch and upload
            // parameters.
            internal EventHandler handler;

            [LineNumberTable(57)]
            public ProcessorThread(EventHandler eh)
            {
                this.handler = eh;
            }

            [LineNumberTable(new byte[]
            {
                11, 130, 127, 2, 99, 165, 154, 102, 104, 140, 130, 127, 8, 99, 114, 48,
                138, 108, 197, 204, 63, 31, 133, 120, 99, 114, 63, 31, 170, 114, 63, 14,
                202, 133, 108, 114, 48, 234, 69, 165, 118, 131, 102, 136, 130, 127, 8, 99,
                108, 114, 44, 138, 197, 172, 63, 40, 134, 191, 9, 112, 162, 108, 114, 44,
                234, 159, 177, 229, 160, 86
            })]
            public virtual void run()
            {
                // An event that the full queue could not take back is sent again by this worker.
                Event retry = null;
                for (;;)
                {
                    // A retry handed back by requeueEvent is sent before anything new is taken
                    // from the queue.
                    Event @event = retry;
                    retry = null;
                    try
                    {
                        if (@event == null)
                        {
                            @event = (Event)this.handler.queue.take();
                        }
                    }
                    catch (InterruptedException)
                    {
                        // An interrupt while waiting for an event is the way a worker that has not
                        // done the merge stops.
                        break;
                    }
                    // Only the slice-content type is sent as a slice; every other type goes to the
                    // merge branch below.
                    if (@event.getType().getValue() == EventType.LFASR_FILE_DATA_CONTENT.getValue())
                    {
                        HttpWorker httpWorker = new HttpWorker();
                        string reply = httpWorker.handle(@event);
                        string sliceID = @event.getFileSlice().getSliceID();
                        Message message;
                        try
                        {
                            // The reply is read as a Message, whose ok field decides success (0)
                            // or failure.
                            message = (Message)JSON.parseObject(reply, ClassLiteral<Message>.Value);
                        }
                        catch (System.Exception ex)
                        {
                            if (ByteCodeHelper.MapException<java.lang.Exception>(ex, ByteCodeHelper.MapFlags.Unused) == null)
                            {
                                throw;
                            }
                            EventHandler.LOGGER.warn(java.lang.String.format("task_id:%s, slice_id:%s send fail...try again...", new object[]
                            {
                                @event.getParams().getTaskId(),
                                sliceID
                            }));
                            // An unparsable reply is treated like a rejected slice: the same event
                            // goes back to the end of the queue, or straight to this worker when the
                            // queue is full, with no retry limit or delay.
                            retry = this.handler.requeueEvent(@event);
                            continue;
                        }
                        // Only an ok of 0 counts as accepted; any other value sends the slice
                        // around again.
                        if (message.getOk() == 0)
                        {
                            try
                            {
                                // The ".dat" path is store path + "/" + task id + ".dat", e.g.
                                // store path "/data" and task "t1" give "/data/t1.dat".
                                LocalPersistenceFile.writeNIO(new java.lang.StringBuilder(java.lang.String.valueOf(LfasrClientImp.SERV_STORE_PATH_VAL)).append("/").append(this.handler.upParams.getTaskId()).append(".dat").toString(), sliceID);
                                // The slice is marked sent only after its id was written, so a
                                // failed write leaves its flag unchanged.
                                this.handler.modifySliceHM(sliceID, true);
                            }
                            catch (LfasrException)
                            {
                                // A failed write is only logged: the slice is neither queued again
                                // nor marked sent, and the success message below is still logged.
                                EventHandler.LOGGER.error(java.lang.String.format("write meta info to %s error,", new object[]
                                {
                                    new java.lang.StringBuilder(java.lang.String.valueOf(LfasrClientImp.SERV_STORE_PATH_VAL)).append("/").append(this.handler.upParams.getTaskId()).append(".dat").toString()
                                }));
                            }
                            EventHandler.LOGGER.debug(java.lang.String.format("upload slice send success. task_id:%s, file:%s, slice_id:%s,", new object[]
                            {
                                this.handler.upParams.getTaskId(),
                                this.handler.upParams.getFile().getAbsolutePath(),
                                sliceID
                            }));
                        }
                        else
                        {
                            // The event goes back before the warning is logged, so another worker
                            // may already be resending it.
                            retry = this.handler.requeueEvent(@event);
                            EventHandler.LOGGER.warn(java.lang.String.format("task_id:%s, slice_id:%s send fail...try again...", new object[]
                            {
                                @event.getParams().getTaskId(),
                                sliceID
                            }));
                        }
                    }
                    else
                    {
                        try
                        {
                            // Every merge attempt, retries included, waits one second first; an
                            // interrupt during the pause is swallowed.
                            java.lang.Thread.sleep(1000L);
                        }
                        catch (InterruptedException)
                        {
                        }
                        HttpWorker httpWorker = new HttpWorker();
                        string reply = httpWorker.meger(@event);
                        Message message;
                        try
                        {
                            message = (Message)JSON.parseObject(reply, ClassLiteral<Message>.Value);
                        }
                        catch (System.Exception ex)
                        {
                            if (ByteCodeHelper.MapException<java.lang.Exception>(ex, ByteCodeHelper.MapFlags.Unused) == null)
                            {
                                throw;
                            }
                            retry = this.handler.requeueEvent(@event);
                            EventHandler.LOGGER.warn(java.lang.String.format("task_id:%s send meger fail...try again....", new object[]
                            {
                                @event.getParams().getTaskId()
                            }));
                            continue;
                        }
                        if (message.getOk() == 0)
                        {
                            // Once the merge succeeds the task's list of sent slices is no longer
                            // needed, so its ".dat" file is removed.
                            LocalPersistenceFile.deleteFile(new java.io.File(new java.lang.StringBuilder(java.lang.String.valueOf(LfasrClientImp.SERV_STORE_PATH_VAL)).append("/").append(this.handler.upParams.getTaskId()).append(".dat").toString()));
                            EventHandler.LOGGER.info(java.lang.String.format("task_id:%s send meger success, ", new object[]
                            {
                                @event.getParams().getTaskId()
                            }));
                            this.handler.latch.countDown();
                            // Only this worker stops here; the others keep waiting in take until
                            // shutdownNow interrupts them.
                            break;
                        }
                        // A rejected merge is queued again and retried by whichever worker takes
                        // it next, or by this worker when the queue is full.
                        retry = this.handler.requeueEvent(@event);
                        EventHandler.LOGGER.warn(java.lang.String.format("task_id:%s send meger fail...try again....", new object[]
                        {
                            @event.getParams().getTaskId()
                        }));
                    }
                }
            }
        }
    }

    [Implements(new string[]
    {
        "java.util.concurrent.BlockingQueue"
    })]
    [Signature("<E:Ljava/lang/Object;>Ljava/lang/Object;Ljava/util/concurrent/BlockingQueue<TE;>;")]
    public class EventQueue : java.lang.Object, BlockingQueue, Queue, Collection, Iterable, System.Collections.IEnumerable
    {
        // The capacity used by the no-argument constructor, which EventHandler uses; it bounds how
        // many events can wait at once.
        private const int DEFAULT_MAX_SIZE = 1024;

        [Modifiers(Modifiers.Private | Modifiers.Final)]
        [Signature("Ljava/util/concurrent/BlockingQueue<TE;>;")]
        private BlockingQueue queue;

        [Modifiers(Modifiers.Private | Modifiers.Final)]
        private int max_size;

        [Throws(new string[]
        {
            "java.lang.InterruptedException"
        })]
        [Signature("()TE;")]
        [LineNumberTable(new byte[]
        {
            68,
            108
        })]
        public virtual object take()
        {
            // Blocks until an event is available and throws InterruptedException if the waiting
            // thread is interrupted.
            return this.queue.take();
        }

        [LineNumberTable(new byte[]
        {
            159,
            159,
            109
        })]
        public EventQueue() : this(DEFAULT_MAX_SIZE)
        {
        }

        [Throws(new string[]
        {
            "java.lang.InterruptedException"
        })]
        [Signature("(TE;)V")]
        [LineNumberTable(new byte[]
        {
            57,
            110
        })]
        public virtual void put(object e)
        {
            // Blocks while the queue is full, which is why requeueEvent uses offer instead.
            this.queue.put(e);
        }

        [LineNumberTable(new byte[]
        {
            159,
            162,
            104,
            103,
            113
        })]
        public EventQueue(int max_size)
        {
            this.max_size = max_size;
            // ArrayBlockingQueue has a fixed capacity and rejects a max_size below 1 with
            // IllegalArgumentException.
            this.queue = new ArrayBlockingQueue(this.max_size);
        }

        [Signature("()TE;")]
        [LineNumberTable(27)]
        public virtual object remove()
        {
            return this.queue.remove();
        }

        [Signature("()TE;")]
        [LineNumberTable(32)]
        public virtual object poll()
        {
            return this.queue.poll();
        }

        [Signature("()TE;")]
        [LineNumberTable(37)]
        public virtual object element()
        {
            return this.queue.element();
        }

        [Signature("()TE;")]
        [LineNumberTable(42)]
        public virtual object peek()
        {
            return this.queue.peek();
        }

        [LineNumberTable(47)]
        public virtual int size()
        {
            return this.queue.size();
        }

        [LineNumberTable(52)]
        public virtual bool isEmpty()
        {
            return this.queue.isEmpty();
        }

        [Signature("()Ljava/util/Iterator<TE;>;")]
        [LineNumberTable(57)]
        public virtual java.util.Iterator iterator()
        {
            return this.queue.iterator();
        }

        [LineNumberTable(62)]
        public virtual object[] toArray()
        {
            return this.queue.toArray();
        }

        [Signature("<T:Ljava/lang/Object;>([TT;)[TT;")]
        [LineNumberTable(67)]
        public virtual object[] toArray(object[] a)
        {
            return this.queue.toArray(a);
        }

        [Signature("(Ljava/util/Collection<*>;)Z")]
        [LineNumberTable(72)]
        public virtual bool containsAll(Collection c)
        {
            return this.queue.containsAll(c);
        }

        [Signature("(Ljava/util/Collection<+TE;>;)Z")]
        [LineNumberTable(77)]
        public virtual bool addAll(Collection c)
        {
            return this.queue.addAll(c);
        }

        [Signature("(Ljava/util/Collection<*>;)Z")]
        [LineNumberTable(82)]
        public virtual bool removeAll(Collection c)
        {
            return this.queue.removeAll(c);
        }

        [Signature("(Ljava/util/Collection<*>;)Z")]
        [LineNumberTable(87)]
        public virtual bool retainAll(Collection c)
        {
            return this.queue.retainAll(c);
        }

        [LineNumberTable(new byte[]
        {
            42,
            109
        })]
        public virtual void clear()
        {
            this.queue.clear();
        }

        [Signature("(TE;)Z")]
        [LineNumberTable(97)]
        public virtual bool add(object e)
        {
            return this.queue.add(e);
        }

        [Signature("(TE;)Z")]
        [LineNumberTable(102)]
        public virtual bool offer(object e)
        {
            // Returns false instead of waiting when the queue is full; requeueEvent depends on
            // this.
            return this.queue.offer(e);
        }

        [Throws(new string[]
        {
            "java.lang.InterruptedException"
        })]
        [Signature("(TE;JLjava/util/concurrent/TimeUnit;)Z")]
        [LineNumberTable(112)]
        public virtual bool offer(object e, long timeout, TimeUnit unit)
        {
            return this.queue.offer(e, timeout, unit);
        }

        [Throws(new string[]
        {
            "java.lang.InterruptedException"
        })]
        [Signature("(JLjava/util/concurrent/TimeUnit;)TE;")]
        [LineNumberTable(124)]
        public virtual object poll(long timeout, TimeUnit unit)
        {
            return this.queue.poll(timeout, unit);
        }

        [LineNumberTable(129)]
        public virtual int remainingCapacity()
        {
            return this.queue.remainingCapacity();
        }

        [LineNumberTable(134)]
        public virtual bool remove(object o)
        {
            return this.queue.remove(o);
        }

        [LineNumberTable(139)]
        public virtual bool contains(object o)
        {
            return this.queue.contains(o);
        }

        [Signature("(Ljava/util/Collection<-TE;>;)I")]
        [LineNumberTable(144)]
        public virtual int drainTo(Collection c)
        {
            return this.queue.drainTo(c);
        }

        [Signature("(Ljava/util/Collection<-TE;>;I)I")]
        [LineNumberTable(149)]
        public virtual int drainTo(Collection c, int maxElements)
        {
            return this.queue.drainTo(c, maxElements);
        }

        [System.Runtime.CompilerServices.SpecialName]
        [HideFromJava]
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            // Lets C# foreach walk the queue through its Java iterator.
            return new ikvm.lang.IterableEnumerator(this);
        }

        [HideFromJava]
        bool Collection.equals(object obj)
        {
            // Equality is object identity, not a comparison of the queued elements.
            return java.lang.Object.instancehelper_equals(this, obj);
        }

        [HideFromJava]
        int Collection.hashCode()
        {
            return java.lang.Object.instancehelper_hashCode(this);
        }
    }
}
