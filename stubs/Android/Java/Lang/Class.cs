// Stand-in for the Android platform (Mono.Android): java.lang.Class and java.lang.reflect over .NET types.
// A type's Java name is its [Register] name, else its .NET full name.
using System;
using System.Linq;
using System.Reflection;
using Android.Runtime;

namespace Java.Lang
{
    public sealed class Class : Object
    {
        private Class(Type type) { Type = type; }

        /// <summary>The .NET type this class stands for.</summary>
        public Type Type { get; }

        public string TypeName => JavaName(Type);

        public static Class FromType(Type type) => type == null ? null : new Class(type);

        public Java.Lang.Reflect.Method[] GetMethods() =>
            Type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                .Select(m => new Java.Lang.Reflect.Method(m))
                .ToArray();

        internal static string JavaName(Type type)
        {
            var register = type.GetCustomAttribute<RegisterAttribute>(false);
            return register != null ? register.Name.Replace('/', '.') : type.FullName;
        }

        public override bool Equals(object obj) => obj is Class c && c.Type == Type;

        public override int GetHashCode() => Type.GetHashCode();
    }
}

namespace Java.Lang.Reflect
{
    public sealed class Method : Java.Lang.Object
    {
        private readonly MethodInfo info;

        internal Method(MethodInfo info) { this.info = info; }

        public string Name => info.GetCustomAttribute<RegisterAttribute>(false)?.Name ?? char.ToLowerInvariant(info.Name[0]) + info.Name.Substring(1);

        public int ParameterCount => info.GetParameters().Length;

        public Class[] GetParameterTypes() => info.GetParameters().Select(p => Class.FromType(p.ParameterType)).ToArray();

        /// <summary>
        /// A result that is not a Java.Lang.Object, such as a bool or a .NET string, comes back
        /// null here, while the platform's Method.invoke returns it boxed.
        /// </summary>
        public Java.Lang.Object Invoke(Java.Lang.Object obj, params Java.Lang.Object[] args) =>
            info.Invoke(info.IsStatic ? null : obj, args) as Java.Lang.Object;
    }
}
