// Stand-in for ZXing.Net.Mobile (ZXing.Mobile) on Android: BarcodeWriter renders ZXing.Net's BitMatrix into
// an Android.Graphics.Bitmap; MobileBarcodeScanner reads the code held in front of the phone's camera.
using System.Threading.Tasks;
using Android;
using Android.Graphics;
using ZXing.Common;
using ZXing.Rendering;

namespace ZXing.Mobile
{
	public class BarcodeWriter : BarcodeWriter<Bitmap>
	{
		public BarcodeWriter()
		{
			Renderer = new BitmapRenderer();
		}
	}

	class BitmapRenderer : IBarcodeRenderer<Bitmap>
	{
		public Bitmap Render(BitMatrix matrix, BarcodeFormat format, string content) => Render(matrix, format, content, null);

		public Bitmap Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
		{
			var pixels = new int[matrix.Width * matrix.Height];
			for (int y = 0; y < matrix.Height; y++)
				for (int x = 0; x < matrix.Width; x++)
					pixels[y * matrix.Width + x] = matrix[x, y] ? new Color(0, 0, 0) : new Color(255, 255, 255);
			return Bitmap.CreateBitmap(pixels, matrix.Width, matrix.Height, Bitmap.Config.Argb8888);
		}
	}

	public class MobileBarcodeScanner
	{
		// Completes with the code the camera sees (`scan TEXT` on the phone), or null when the user goes back.
		public async Task<Result> Scan()
		{
			var text = await Device.Current.Scan();
			// Always reported as QR_CODE here, whatever code was shown.
			return text == null ? null : new Result(text, null, null, BarcodeFormat.QR_CODE);
		}
	}
}
