/*
 * In-process publish/subscribe. Register stores the message type, token and action, and Send finds
 * the entries whose type and token both match. Tokens are compared with object.Equals, so two
 * equal strings match. Send copies the matches under the lock and invokes them outside it, so a
 * handler can call Register without blocking on the lock.
 */
using System;
using System.Collections.Generic;

namespace sing_broadcast
{
    /// <summary>
    /// 按消息类型和令牌广播消息：Send 调用以同一类型、同一令牌 Register 的每个动作（注册几次调用几次）。
    /// </summary>
    public class Messenger
    {
        public static Messenger Default { get; } = new Messenger();

        private readonly List<Tuple<Type, object, object, Delegate>> _actions = new List<Tuple<Type, object, object, Delegate>>();

        public void Register<T>(object recipient, Action<T> action, object token)
        {
            lock (_actions)
            {
                _actions.Add(Tuple.Create(typeof(T), token, recipient, (Delegate)action));
            }
        }

        public void Send<T>(T message, object token)
        {
            List<Tuple<Type, object, object, Delegate>> actions;
            lock (_actions)
            {
                actions = _actions.FindAll(a => a.Item1 == typeof(T) && Equals(a.Item2, token));
            }
            // Handlers run in registration order; an exception from one propagates and the
            // remaining handlers are skipped.
            foreach (var a in actions)
            {
                ((Action<T>)a.Item4)(message);
            }
        }
    }
}
