using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace AVVID.XML
{
	/// <summary>
	/// Draws a picture for a phone's service screen (e.g. a contact card): title, text, photo,
	/// logo and footer, laid out by an ImageTemplate at the phone's screen size.
	/// </summary>
	public class CiscoImage
	{
		#region Public Methods

		/// <summary>
		/// The photo is imageData when it holds bytes, else the file imageFile. File names that
		/// are not rooted are taken from basePath; missing files are left out. Returns the image
		/// encoded in format.
		/// </summary>
		public static byte[] createImage(string title, string text, string imageFile, ImageTemplate template,
			PhoneType phoneType, bool showTitle, bool grayScale, ImageFormat format, string backgroundFile,
			string logoFile, string footer, string basePath, byte[] imageData)
		{
			PhoneCapabilities caps = new PhoneCapabilities(phoneType);
			int width = caps.screenWidth;
			int height = caps.screenHeight;
			ImageAttributes attributes = grayScale ? grayAttributes() : null;

			using (Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb))
			{
				using (Graphics g = Graphics.FromImage(bitmap))
				using (Font font = new Font(FontFamily.GenericSansSerif, Math.Max(8, height / 14), GraphicsUnit.Pixel))
				using (Font titleFont = new Font(FontFamily.GenericSansSerif, Math.Max(9, height / 11), FontStyle.Bold, GraphicsUnit.Pixel))
				{
					g.Clear(Color.White);
					drawImage(g, loadImage(basePath, backgroundFile, null), new Rectangle(0, 0, width, height), attributes);

					Rectangle body = new Rectangle(0, 0, width, height);
					if (showTitle && !string.IsNullOrEmpty(title))
					{
						g.DrawString(title, titleFont, Brushes.Black, 2, 2);
						body.Y = titleFont.Height + 4;
						body.Height -= body.Y;
					}
					if (!string.IsNullOrEmpty(footer))
					{
						body.Height -= font.Height + 2;
						g.DrawString(footer, font, Brushes.Black, 2, body.Bottom);
					}

					// The photo takes a third of the width beside the text, or the whole body.
					int third = body.Width / 3;
					Rectangle photoArea = Rectangle.Empty;
					Rectangle textArea = body;
					switch (template)
					{
						case ImageTemplate.ImageOnly:
							photoArea = body;
							textArea = Rectangle.Empty;
							break;
						case ImageTemplate.Watermark:
							photoArea = body;
							break;
						case ImageTemplate.TextOnly:
							break;
						case ImageTemplate.ImageLeft:
						case ImageTemplate.ImageUpperLeft:
							photoArea = new Rectangle(body.X, body.Y, third, body.Height);
							textArea = new Rectangle(body.X + third + 2, body.Y, body.Width - third - 2, body.Height);
							break;
						default:
							photoArea = new Rectangle(body.Right - third, body.Y, third, body.Height);
							textArea = new Rectangle(body.X + 2, body.Y, body.Width - third - 4, body.Height);
							break;
					}

					if (photoArea != Rectangle.Empty)
					{
						drawImage(g, loadImage(basePath, imageFile, imageData), photoArea, attributes);
					}
					if (textArea != Rectangle.Empty && !string.IsNullOrEmpty(text))
					{
						g.DrawString(text, font, Brushes.Black, textArea);
					}

					Image logo = loadImage(basePath, logoFile, null);
					if (logo != null)
					{
						drawImage(g, logo, new Rectangle(width - logo.Width - 2, height - logo.Height - 2, logo.Width, logo.Height), attributes);
					}
				}

				// Encoders need a seekable stream.
				MemoryStream stream = new MemoryStream();
				bitmap.Save(stream, format);
				return stream.ToArray();
			}
		}

		#endregion Public Methods

		#region Private Methods

		private static Image loadImage(string basePath, string file, byte[] data)
		{
			if (data != null && data.Length > 0)
			{
				return Image.FromStream(new MemoryStream(data));
			}
			if (string.IsNullOrEmpty(file))
			{
				return null;
			}
			// Combine keeps file as it is when it is rooted.
			string path = Path.Combine(basePath, file);
			if (!File.Exists(path))
			{
				return null;
			}
			return Image.FromStream(new MemoryStream(File.ReadAllBytes(path)));
		}

		/// <summary>
		/// Draws image as large as fits in area, keeping its proportions, at the area's top
		/// centre.
		/// </summary>
		private static void drawImage(Graphics g, Image image, Rectangle area, ImageAttributes attributes)
		{
			if (image == null)
			{
				return;
			}
			float scale = Math.Min((float)area.Width / image.Width, (float)area.Height / image.Height);
			int w = (int)(image.Width * scale);
			int h = (int)(image.Height * scale);
			Rectangle target = new Rectangle(area.X + (area.Width - w) / 2, area.Y, w, h);
			g.DrawImage(image, target, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
		}

		private static ImageAttributes grayAttributes()
		{
			float[] r = { 0.299f, 0.299f, 0.299f, 0, 0 };
			float[] gr = { 0.587f, 0.587f, 0.587f, 0, 0 };
			float[] b = { 0.114f, 0.114f, 0.114f, 0, 0 };
			ImageAttributes attributes = new ImageAttributes();
			attributes.SetColorMatrix(new ColorMatrix(new float[][] { r, gr, b, new float[] { 0, 0, 0, 1, 0 }, new float[] { 0, 0, 0, 0, 1 } }));
			return attributes;
		}

		#endregion Private Methods
	}
}
