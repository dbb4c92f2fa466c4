/*
 * An in-memory byte queue shaped as a Stream. Write appends under a lock and wakes readers; Read
 * blocks under the same lock until at least count bytes are queued, then removes exactly that many
 * from the front. Bytes come out in the order they were written, and seeking and positioning are
 * not supported.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace s2t_expert.model
{
    /// <summary>
    /// 录音线程写入、发送线程读取的缓冲流：Read 等到凑够 count 个字节才返回。
    /// </summary>
    public class ProducerConsumerStream : Stream
    {
        private readonly List<byte> data = new List<byte>();

        public override int Read(byte[] buffer, int offset, int count)
        {
            lock (data)
            {
                // This is a loop, not a single wait, because PulseAll wakes every reader and
                // another reader may take the bytes first. Read never returns fewer than count
                // bytes and waits with no timeout.
                while (data.Count < count)
                {
                    Monitor.Wait(data);
                }
                data.CopyTo(0, buffer, offset, count);
                // For example, with 3000 bytes queued and count 1280, the call returns 1280 and
                // leaves 1720 queued.
                data.RemoveRange(0, count);
                return count;
            }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            lock (data)
            {
                data.AddRange(new ArraySegment<byte>(buffer, offset, count));
                // PulseAll rather than Pulse, so every waiting reader rechecks its own count
                // against the new total.
                Monitor.PulseAll(data);
            }
        }

        public override bool CanRead { get { return true; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return true; } }
        /// <summary>
        /// Reports the bytes queued now, not the total ever written.
        /// </summary>
        public override long Length { get { lock (data) return data.Count; } }
        public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public override void Flush() { }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }
    }
}
