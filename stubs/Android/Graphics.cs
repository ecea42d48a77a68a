// Stand-in for Mono.Android's Android.Graphics and Android.Graphics.Drawables: colors, bitmaps that keep
// their pixels, and drawables that remember the resource (or color, or bitmap) they show.
using System;
using System.Globalization;

namespace Android.Graphics
{
	public struct Color
	{
		readonly int argb;

		public Color(int r, int g, int b) : this(r, g, b, 255) { }
		public Color(int r, int g, int b, int a) { argb = a << 24 | r << 16 | g << 8 | b; }

		public static Color ParseColor(string colorString)
		{
			// Only #RRGGBB and #AARRGGBB parse here; Android's ParseColor also accepts names such
			// as "red".
			var value = uint.Parse(colorString.Substring(1), NumberStyles.HexNumber);
			var argb = colorString.Length == 7 ? value | 0xFF000000 : value;
			return new Color((int)(argb >> 16 & 255), (int)(argb >> 8 & 255), (int)(argb & 255), (int)(argb >> 24));
		}

		public static Color Transparent => new Color(0, 0, 0, 0);
		public static Color LightGray => new Color(204, 204, 204);
		public static Color White => new Color(255, 255, 255);

		public static implicit operator int(Color color) => color.argb;
	}

	public enum Format { Translucent = -3 }

	public sealed class Bitmap : Java.Lang.Object
	{
		readonly int[] pixels;

		Bitmap(int[] pixels, int width, int height) { this.pixels = pixels; Width = width; Height = height; }

		public int Width { get; }
		public int Height { get; }
		public int GetPixel(int x, int y) => pixels[y * Width + x];

		public static Bitmap CreateBitmap(Bitmap src) => new Bitmap((int[])src.pixels.Clone(), src.Width, src.Height);
		public static Bitmap CreateBitmap(int[] colors, int width, int height, Config config) => new Bitmap((int[])colors.Clone(), width, height);

		public sealed class Config : Java.Lang.Object
		{
			public static Config Argb8888 { get; } = new Config();
		}
	}
}

namespace Android.Graphics.Drawables
{
	public class Drawable : Java.Lang.Object
	{
		internal readonly int Resource;
		internal Drawable(int resource) { Resource = resource; }
	}

	public class ColorDrawable : Drawable
	{
		/// <summary>
		/// The color is dropped here, unlike Android's ColorDrawable, whose Color property returns
		/// it.
		/// </summary>
		public ColorDrawable(Color color) : base(0) { }
	}

	public class BitmapDrawable : Drawable
	{
		internal BitmapDrawable(Bitmap bitmap) : base(0) { Bitmap = bitmap; }
		public Bitmap Bitmap { get; }
	}
}
