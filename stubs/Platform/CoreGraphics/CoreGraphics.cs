// Stand-in for the iOS binding surface (CoreGraphics geometry), written from the project's calls.
namespace CoreGraphics
{
	public class CGColor
	{
		public CGColor (nfloat red, nfloat green, nfloat blue, nfloat alpha) { Components = new [] { red, green, blue, alpha }; }
		public nfloat [] Components { get; }
	}

	public struct CGPoint
	{
		public CGPoint (nfloat x, nfloat y) { X = x; Y = y; }
		public CGPoint (double x, double y) { X = (nfloat) x; Y = (nfloat) y; }
		public nfloat X { get; set; }
		public nfloat Y { get; set; }
		public static readonly CGPoint Empty;
		public override string ToString () => "{" + X + ", " + Y + "}";
	}

	public struct CGSize
	{
		public CGSize (nfloat width, nfloat height) { Width = width; Height = height; }
		public CGSize (double width, double height) { Width = (nfloat) width; Height = (nfloat) height; }
		public nfloat Width { get; set; }
		public nfloat Height { get; set; }
		public static readonly CGSize Empty;
		public override string ToString () => "{" + Width + ", " + Height + "}";
	}

	public struct CGRect
	{
		public CGRect (nfloat x, nfloat y, nfloat width, nfloat height) { Location = new CGPoint (x, y); Size = new CGSize (width, height); }
		public CGRect (double x, double y, double width, double height) : this ((nfloat) x, (nfloat) y, (nfloat) width, (nfloat) height) { }
		public CGRect (CGPoint location, CGSize size) { Location = location; Size = size; }
		public CGPoint Location { get; set; }
		public CGSize Size { get; set; }
		/// <summary>
		/// These four are read-only here, unlike Xamarin.iOS, where X, Y, Width and Height can be
		/// set; change Location or Size instead.
		/// </summary>
		public nfloat X => Location.X;
		public nfloat Y => Location.Y;
		public nfloat Width => Size.Width;
		public nfloat Height => Size.Height;
		public static readonly CGRect Empty;
		public override string ToString () => "{" + Location + ", " + Size + "}";
	}
}
