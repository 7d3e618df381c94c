// Stand-in for the iOS binding surface (Foundation value types, files, defaults, process facts),
// written from the project's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Foundation
{
	public class NSString : NSObject
	{
		readonly string value;
		public NSString (string value) { this.value = value ?? ""; }
		public static implicit operator NSString (string s) => s == null ? null : new NSString (s);
		public static implicit operator string (NSString s) => s?.value;
		public override string ToString () => value;
		public override bool Equals (object obj) => obj is NSString s && s.value == value || obj is string t && t == value;
		public override int GetHashCode () => value.GetHashCode ();
	}

	// A dictionary that is also a plain IDictionary, as the callers pass it where one is expected.
	public class NSDictionary : NSObject, IDictionary
	{
		readonly Hashtable items = new Hashtable ();
		public NSDictionary () { }
		/// <summary>
		/// Unlike Xamarin.iOS, where an NSDictionary cannot be changed after it is made, this
		/// stub's indexer, Add, Remove and Clear all change it, and its keys may be any object.
		/// </summary>
		public NSDictionary (object key, object value) { items [key] = value; }
		public object this [object key] { get => items [key]; set => items [key] = value; }
		public nuint Count => (nuint) items.Count;
		int ICollection.Count => items.Count;
		public bool ContainsKey (object key) => items.ContainsKey (key);
		public ICollection Keys => items.Keys;
		public ICollection Values => items.Values;
		public bool IsFixedSize => false;
		public bool IsReadOnly => false;
		public bool IsSynchronized => false;
		public object SyncRoot => items.SyncRoot;
		public void Add (object key, object value) => items.Add (key, value);
		public void Clear () => items.Clear ();
		public bool Contains (object key) => items.Contains (key);
		public void Remove (object key) => items.Remove (key);
		public void CopyTo (Array array, int index) => items.CopyTo (array, index);
		public IDictionaryEnumerator GetEnumerator () => items.GetEnumerator ();
		IEnumerator IEnumerable.GetEnumerator () => items.GetEnumerator ();
	}

	public class NSError : NSObject
	{
		/// <summary>
		/// userInfo is dropped in this stub, whereas the iOS NSError keeps it as UserInfo.
		/// </summary>
		public NSError (NSString domain, nint code, NSDictionary userInfo = null) { Domain = domain; Code = code; }
		public string Domain { get; }
		public nint Code { get; }
		public override string ToString () => Domain + " error " + Code;
	}

	public class NSData : NSObject
	{
		readonly byte [] bytes;
		public NSData (byte [] bytes) { this.bytes = bytes ?? new byte [0]; }
		public static NSData FromArray (byte [] bytes) => new NSData ((byte []) bytes.Clone ());
		public static NSData FromFile (string path) => File.Exists (path) ? new NSData (File.ReadAllBytes (path)) : null;
		public nuint Length => (nuint) bytes.Length;
		public byte [] ToArray () => (byte []) bytes.Clone ();
	}

	public class NSUrl : NSObject
	{
		public NSUrl (string url) { AbsoluteString = url; }
		public string AbsoluteString { get; }
		public string Scheme => AbsoluteString.Contains (":") ? AbsoluteString.Substring (0, AbsoluteString.IndexOf (':')) : "";
		public override string ToString () => AbsoluteString;
	}

	public class NSBundle : NSObject
	{
		public static NSBundle MainBundle { get; } = new NSBundle ();
		// The app's folder: where its executable, storyboards and images are.
		public string BundlePath => AppContext.BaseDirectory.TrimEnd (Path.DirectorySeparatorChar);
	}

	public class NSFileSystemAttributes
	{
		public ulong Size { get; set; }
		public ulong FreeSize { get; set; }
	}

	public class NSFileManager : NSObject
	{
		public static NSFileManager DefaultManager { get; } = new NSFileManager ();
		public bool FileExists (string path) => File.Exists (path) || Directory.Exists (path);
		public NSFileSystemAttributes GetFileSystemAttributes (string path)
		{
			var drive = new DriveInfo (Path.GetFullPath (path));
			return new NSFileSystemAttributes { Size = (ulong) drive.TotalSize, FreeSize = (ulong) drive.AvailableFreeSpace };
		}
	}

	public class NSProcessInfo : NSObject
	{
		public static NSProcessInfo ProcessInfo { get; } = new NSProcessInfo ();
		/// <summary>
		/// This is the memory the .NET runtime reports as available to it, not the device's
		/// physical memory that iOS reports.
		/// </summary>
		public ulong PhysicalMemory => (ulong) GC.GetGCMemoryInfo ().TotalAvailableMemoryBytes;
		/// <summary>
		/// This is the host system's version text from Environment.OSVersion, not the iOS version
		/// string.
		/// </summary>
		public string OperatingSystemVersionString => Environment.OSVersion.VersionString;
	}

	// Keeps its values in a file in the app's data folder, written on every change.
	public class NSUserDefaults : NSObject
	{
		public static NSUserDefaults StandardUserDefaults { get; } = new NSUserDefaults ();
		readonly Dictionary<string, string> values;
		readonly string file;

		NSUserDefaults ()
		{
			file = Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "NSUserDefaults.json");
			values = File.Exists (file)
				? System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>> (File.ReadAllText (file))
				: new Dictionary<string, string> ();
		}

		public string StringForKey (string key) { lock (values) return values.TryGetValue (key, out var v) ? v : null; }
		public void SetString (string value, string key) { lock (values) values [key] = value; Synchronize (); }
		public void RemoveObject (string key) { lock (values) values.Remove (key); Synchronize (); }

		public bool Synchronize ()
		{
			lock (values) {
				Directory.CreateDirectory (Path.GetDirectoryName (file));
				File.WriteAllText (file, System.Text.Json.JsonSerializer.Serialize (values));
			}
			return true;
		}
	}

	public class NSIndexPath : NSObject
	{
		public int Row { get; private set; }
		public int Section { get; private set; }
		public int Item => Row;
		public static NSIndexPath FromRowSection (nint row, nint section) => new NSIndexPath { Row = (int) row, Section = (int) section };
		public static NSIndexPath FromItemSection (nint item, nint section) => FromRowSection (item, section);
		public override bool Equals (object obj) => obj is NSIndexPath p && p.Row == Row && p.Section == Section;
		public override int GetHashCode () => Row * 1000 + Section;
		public override string ToString () => Section + "-" + Row;
	}

	public class NSSet : NSObject, IEnumerable
	{
		readonly object [] items;
		public NSSet (params object [] items) { this.items = items.Distinct ().ToArray (); }
		public static NSSet MakeNSObjectSet<T> (T [] values) where T : NSObject => new NSSet (values);
		public nuint Count => (nuint) items.Length;
		public NSObject AnyObject => items.FirstOrDefault () as NSObject;
		public bool Contains (object item) => items.Contains (item);
		public IEnumerator GetEnumerator () => items.GetEnumerator ();
	}

	/// <summary>
	/// This formatter has no members here, so none of the iOS number formatting is available.
	/// </summary>
	public class NSNumberFormatter : NSObject { }

	public enum NSTextAlignment { Left, Center, Right, Justified, Natural }

	public class NSNotification : NSObject
	{
		public NSNotification (string name, NSObject obj) { Name = name; Object = obj; }
		public string Name { get; }
		public NSObject Object { get; }
	}

	public class NSNotificationEventArgs : EventArgs
	{
		public NSNotificationEventArgs (NSNotification notification) { Notification = notification; }
		public NSNotification Notification { get; }
	}
}
