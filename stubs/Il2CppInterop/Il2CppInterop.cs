// Stand-in for Il2CppInterop and the Il2CppSystem delegate types (not served): in this managed
// build an Il2Cpp delegate is an ordinary delegate, and registering a type needs no runtime work.
using System;

namespace Il2CppSystem
{
	public delegate void Action();
	public delegate void Action<T>(T obj);
}

namespace Il2CppInterop.Runtime
{
	public static class DelegateSupport
	{
		public static T ConvertDelegate<T>(Delegate @delegate) where T : Delegate
			=> (T)Delegate.CreateDelegate(typeof(T), @delegate.Target, @delegate.Method);
	}
}

namespace Il2CppInterop.Runtime.Injection
{
	public static class ClassInjector
	{
		public static readonly System.Collections.Generic.HashSet<System.Type> Registered = new System.Collections.Generic.HashSet<System.Type>();
		public static void RegisterTypeInIl2Cpp<T>() where T : class => Registered.Add(typeof(T));
	}
}

namespace Il2CppInterop.Runtime.InteropTypes
{
	public partial class Il2CppObjectBase
	{
		private static long _lastPointer;
		// Each object gets its own address, as a native object would.
		public IntPtr Pointer { get; } = new IntPtr(System.Threading.Interlocked.Increment(ref _lastPointer));
		public T Cast<T>() where T : class => (T)(object)this;
		public T TryCast<T>() where T : class => this as T;
	}
}

namespace Il2CppInterop.Runtime.Runtime { }

namespace Il2CppInterop.Runtime.InteropTypes.Arrays
{
	public class Il2CppReferenceArray<T> : System.Collections.Generic.List<T> where T : class
	{
		public Il2CppReferenceArray() { }
		public Il2CppReferenceArray(T[] items) : base(items) { }
		public static implicit operator Il2CppReferenceArray<T>(T[] items) => new Il2CppReferenceArray<T>(items);
	}
}
