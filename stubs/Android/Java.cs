// Stand-in for the Android API (Mono.Android): the Java interop base types (Java.Lang.Object,
// Java.Nio.ByteBuffer, Java.IO.File) and Android.Runtime's JavaCast. Here every "Java" object is a
// plain .NET object, so JavaCast is an ordinary cast.
#pragma warning disable CS1591

namespace Java.Interop
{
	public interface IJavaPeerable
	{
	}
}

namespace Android.Runtime
{
	public interface IJavaObject
	{
	}

	[AttributeUsage (AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
	public sealed class GeneratedEnumAttribute : Attribute
	{
	}

	public static class Extensions
	{
		public static TResult JavaCast<TResult> (this IJavaObject? instance) where TResult : class
		{
			return (TResult) (object) instance!;
		}
	}
}

namespace Java.Lang
{
	public class Object : Android.Runtime.IJavaObject, Java.Interop.IJavaPeerable, IDisposable
	{
		public void Dispose ()
		{
		}
	}
}

namespace Java.Nio
{
	public class ByteBuffer : Java.Lang.Object
	{
		ByteBuffer (byte[] array)
		{
			Array = array;
		}

		/// <summary>The wrapped bytes (stand-in: the real API hands them out through Array() too).</summary>
		public byte[] Array { get; }

		public static ByteBuffer Wrap (byte[] array) => new ByteBuffer (array);
	}
}

namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		public File (string path)
		{
			AbsolutePath = System.IO.Path.GetFullPath (path);
		}

		public string AbsolutePath { get; }

		public override string ToString () => AbsolutePath;
	}
}
