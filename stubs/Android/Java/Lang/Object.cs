// Stand-in for the Android platform (Mono.Android): the base of every Java-peer type.
using System;

namespace Java.Lang
{
    public class Object : IDisposable, Android.Runtime.IJavaObject
    {
        public Object() { }

        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }

        public IntPtr Handle => IntPtr.Zero;

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing) { }

        public static implicit operator Object(string value) => value == null ? null : new String(value);

        public static implicit operator Object(string[] value) => value == null ? null : new Boxed<string[]>(value);
    }

    /// <summary>A .NET value passed where Java takes an object (an array, a map).</summary>
    internal sealed class Boxed<T> : Object
    {
        public Boxed(T value) { Value = value; }

        public T Value { get; }
    }
}
