/*
 * Stand-in for Xamarin.Android's Java interop (Java.Lang.Object, Android.Runtime): the base of every
 * bound Java type. There is no Java side here, so an object wraps no Java instance and the handle a
 * binding passes is only kept.
 */
using System;

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer
    }
}

namespace Java.Lang
{
    public class Object
    {
        public IntPtr Handle { get; }

        public Object()
        {
        }

        public Object(IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer)
        {
            Handle = handle;
        }
    }
}
