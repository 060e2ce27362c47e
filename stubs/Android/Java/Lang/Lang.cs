// Stand-in for the Android platform (Mono.Android): java.lang's runnables, threads, exceptions and boxed values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Java.Lang
{
    [Android.Runtime.Register("java/lang/Runnable")]
    public interface IRunnable : Android.Runtime.IJavaObject
    {
        void Run();
    }

    public sealed class Runnable : Object, IRunnable
    {
        private readonly Action action;

        public Runnable(Action handler) { action = handler; }

        public void Run() => action?.Invoke();
    }

    public class Thread : Object
    {
        private static readonly ConditionalWeakTable<System.Threading.Thread, Thread> Peers = new();

        /// <summary>
        /// Unlike the platform's Java.Lang.Thread, this one cannot be constructed or started; a
        /// peer comes only from Of, one per managed thread.
        /// </summary>
        private Thread() { }

        /// <summary>One peer per managed thread, so peers of the same thread compare equal by reference.</summary>
        internal static Thread Of(System.Threading.Thread thread) => thread == null ? null : Peers.GetValue(thread, _ => new Thread());

        public static Thread CurrentThread() => Of(System.Threading.Thread.CurrentThread);
    }

    public class Throwable : System.Exception, Android.Runtime.IJavaObject
    {
        public Throwable() { }

        public Throwable(string message) : base(message) { }

        public Throwable(string message, System.Exception inner) : base(message, inner) { }

        /// <summary>
        /// Always zero, with no JNI reference behind it, and Dispose releases nothing, whereas a
        /// platform Throwable holds the handle of a live Java object.
        /// </summary>
        public IntPtr Handle => IntPtr.Zero;

        public void Dispose() { }
    }

    public class Exception : Throwable
    {
        public Exception() { }

        public Exception(string message) : base(message) { }

        public Exception(string message, System.Exception inner) : base(message, inner) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException() { }

        public RuntimeException(string message) : base(message) { }

        public RuntimeException(string message, System.Exception inner) : base(message, inner) { }
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException() { }

        public IllegalStateException(string message) : base(message) { }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>Enumerates its characters, as the binding's ICharSequence does (LINQ works on it).</summary>
    public interface ICharSequence : Android.Runtime.IJavaObject, IEnumerable<char>
    {
        int Length();

        char CharAt(int index);

        IEnumerator<char> IEnumerable<char>.GetEnumerator() => ToString().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => ToString().GetEnumerator();
    }

    [Android.Runtime.Register("java/lang/String")]
    public sealed class String : Object, ICharSequence
    {
        private readonly string value;

        public String(string value) { this.value = value ?? string.Empty; }

        public int Length() => value.Length;

        public char CharAt(int index) => value[index];

        public override string ToString() => value;

        public override bool Equals(object obj) => obj is String s && s.value == value;

        public override int GetHashCode() => value.GetHashCode();
    }
}
