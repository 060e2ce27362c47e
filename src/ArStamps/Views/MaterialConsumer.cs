/*
 * Adapts a .NET Action<T> to Java's Consumer interface: each Accept call casts the incoming Java
 * object to T with JavaCast and passes it to the stored action.
 */
using System;
using Android.Runtime;
using Java.Lang;
using Java.Util.Functions;

namespace SelveTor.Droid.ArStamps.Views
{
    public class MaterialConsumer<T> : Java.Lang.Object, IConsumer where T : Java.Lang.Object
    {
        System.Action<T> _completed;

        public MaterialConsumer(Action<T> action)
        {
            _completed = action;
        }

        public void Accept(Java.Lang.Object t)
        {
            _completed(t.JavaCast<T>());
        }
    }
}
