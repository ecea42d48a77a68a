// Stand-in for Mono.Android's Java.* namespaces: Java.Lang.Object/Class, Java.Util.Locale/IEnumeration,
// Java.IO.IOException, Java.Net.NetworkInterface/InetAddress (over System.Net.NetworkInformation).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;

namespace Java.Lang
{
	public class Object
	{
		object boxed;

		public Object() { }
		/// <summary>
		/// The handle and ownership are ignored here; Mono.Android's constructor wraps that Java
		/// object.
		/// </summary>
		public Object(IntPtr handle, JniHandleOwnership transfer) { }

		public Class Class => new Class(GetType());

		public static implicit operator Object(int value) => Box(value);
		internal static Object Box(object value) => new Object { boxed = value };
		public override string ToString() => boxed?.ToString() ?? GetType().FullName;
	}

	public sealed class Class : Object
	{
		readonly Type type;
		internal Class(Type type) { this.type = type; }
		internal Type Type => type;
		public string SimpleName => type.Name;
	}
}

namespace Java.Util
{
	public sealed class Locale : Java.Lang.Object
	{
		public static Locale Default { get; } = new Locale();
	}

	public interface IEnumeration
	{
		bool HasMoreElements { get; }
		Java.Lang.Object NextElement();
	}

	class Enumeration : Java.Lang.Object, IEnumeration
	{
		readonly Queue<Java.Lang.Object> items;
		internal Enumeration(IEnumerable<Java.Lang.Object> items) { this.items = new Queue<Java.Lang.Object>(items); }
		public bool HasMoreElements => items.Count > 0;
		public Java.Lang.Object NextElement() => items.Dequeue();
	}
}

namespace Java.IO
{
	public class IOException : Exception
	{
		public IOException(string message) : base(message) { }
	}
}

namespace Java.Net
{
	public sealed class NetworkInterface : Java.Lang.Object
	{
		readonly System.Net.NetworkInformation.NetworkInterface nic;
		NetworkInterface(System.Net.NetworkInformation.NetworkInterface nic) { this.nic = nic; }

		public static Java.Util.IEnumeration NetworkInterfaces =>
			new Java.Util.Enumeration(System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces().Select(n => new NetworkInterface(n)));

		public Java.Util.IEnumeration InetAddresses =>
			new Java.Util.Enumeration(nic.GetIPProperties().UnicastAddresses.Select(a => new InetAddress(a.Address)));
	}

	public class InetAddress : Java.Lang.Object
	{
		readonly System.Net.IPAddress address;
		internal InetAddress(System.Net.IPAddress address) { this.address = address; }
		public string HostAddress => address.ToString();
		/// <summary>
		/// No reverse lookup here: loopback gives "localhost" and any other address its own text,
		/// while Java's getHostName asks the name service.
		/// </summary>
		public string HostName => System.Net.IPAddress.IsLoopback(address) ? "localhost" : address.ToString();
	}
}
