// Stand-in for the iOS binding surface (ObjCRuntime: selectors, blocks), written from the project's calls.
using System;

namespace ObjCRuntime
{
	public class Selector
	{
		public Selector (string name) { Name = name; }
		public string Name { get; }
		public IntPtr Handle => IntPtr.Zero;
		public override string ToString () => Name;
	}

	// The layout of a native block; only carried, never called here.
	public struct BlockLiteral
	{
		public IntPtr isa;
		public int flags;
		public int reserved;
		public IntPtr invoke;
		public IntPtr block_descriptor;
		public IntPtr local_handle;
		public IntPtr global_handle;
	}
}
