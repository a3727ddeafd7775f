/*
 * Renders the configured directory message and footer as a PNG sized to the requesting phone's
 * screen. The phone model in the request sets the screen dimensions. The image is split into a
 * message area over the top 72 percent and a footer below it. Each text is drawn with the largest
 * font SizeFont finds that fits its area, and the PNG bytes are written straight to the response
 * before it is ended.
 */
using System;
using System.Data.SqlClient;
using System.Drawing;
using System.Web.UI;
using AVVID.XML;
using System.IO;

namespace App_Galmetra.PhonePages
    {
    public class GetDirectoryMessage : System.Web.UI.Page
        {
        protected void Page_Load(Object sender, EventArgs e)
            {
            try
                {
                Response.ClearContent();
                Response.ContentType = "image/png";

                // A missing or non-numeric "model" value makes Convert.ToInt32 throw, which is
                // caught and passed to handlePhoneError.
                PhoneCapabilities phoneCapabilities = new PhoneCapabilities(PhoneTypeUtils.getPhoneTypeFromModelNumber(Convert.ToInt32(Request["model"]),PhoneType.PhoneTypeCisco));
                    
                float deltaHeight,deltaWidth;
                // At a screen width of 498 the image fills the whole screen; for any other width
                // it is 18 px narrower and 26 px shorter.
                if (phoneCapabilities.screenWidth == 498)
                    {
                    deltaHeight = 0; deltaWidth = 0;
                    }  
                else
                    {
                    deltaHeight = 26; deltaWidth=18;
                    }                    
                // calculate the top/bottom height of 1 line = screen/lines per screen
                float lineHeight = phoneCapabilities.screenHeight / 24f;
                // allow maximum font height
                int maxFontSize = (int)(2.5f * lineHeight);
                // Example: a 320x240 screen gives a lineHeight of 10, a maxFontSize of 25 and a
                // 302x214 bitmap.
                int width = phoneCapabilities.screenWidth - (int)deltaWidth;
                int height = phoneCapabilities.screenHeight - (int)deltaHeight;
                
                Bitmap png = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                using (Graphics g = Graphics.FromImage(png))
                    {
                    g.Clear(Color.WhiteSmoke);

                    Brush brush = new SolidBrush(Color.Black);

                    // With that example, the message area is at (10,10), 282 wide and 144.08 high;
                    // the footer starts 4 px below the 72 percent line, at y = 158.08, and is 292
                    // wide and 49.92 high.
                    RectangleF areaMessage = new RectangleF(lineHeight, lineHeight, phoneCapabilities.screenWidth - deltaWidth - 2 * lineHeight, (phoneCapabilities.screenHeight - deltaHeight) * 0.72f - lineHeight);
                    RectangleF areaFooter = new RectangleF(lineHeight, (phoneCapabilities.screenHeight - deltaHeight) * 0.72f + 4 , phoneCapabilities.screenWidth - deltaWidth - lineHeight, (phoneCapabilities.screenHeight - deltaHeight) * 0.28f - lineHeight);

                    Font font = SizeFont(Configuration.predictiveDirectoryMessage,areaMessage, g, maxFontSize);
                    Font fontR = SizeFont(Configuration.predictiveDirectoryFooterMessage,areaFooter, g, maxFontSize);
                    
                    // LineLimit draws only whole lines that fit, and the ellipsis marks text cut
                    // off at the bottom of the area.
                    using (StringFormat stringFormat = new StringFormat(StringFormatFlags.LineLimit))
                        {
                        stringFormat.Trimming = StringTrimming.EllipsisCharacter;
                        g.DrawString(Configuration.predictiveDirectoryMessage, font, brush, areaMessage, stringFormat);
                        }

                    using (StringFormat stringFormatR = new StringFormat(StringFormatFlags.LineLimit))
                        {
                        stringFormatR.Trimming = StringTrimming.EllipsisCharacter;
                        g.DrawString(Configuration.predictiveDirectoryFooterMessage, fontR, brush, areaFooter, stringFormatR);
                        }
                    font.Dispose();
                    fontR.Dispose();
                    brush.Dispose();
                    }

                MemoryStream pngstream = new MemoryStream();
                png.Save(pngstream, System.Drawing.Imaging.ImageFormat.Png);
                Response.BinaryWrite(pngstream.ToArray());
                png.Dispose();
                }
            catch (Exception ex)
                {
                Utils.handlePhoneError(ex);
                }
            finally
                {
                    // Set in finally so error output is also marked as already expired and is not
                    // cached; Response.End then stops the rest of the request.
                    Response.Expires = -1;
                Response.End();    
                }
            }

        /// <summary>
        /// Starts at maxFontSize and shrinks by 0.5 pt while the wrapped text is taller than the
        /// area. From a whole-number start of 8 or more, the steps land exactly on 8 pt and stop
        /// there even if the text still overflows. Example: starting at 25 pt, the sequence is
        /// 24.5, 24, and so on until the text fits.
        /// </summary>
        private static Font SizeFont(string text, RectangleF area, Graphics g, int maxFontSize)
            {
            Font font = new Font("Arial", maxFontSize);
            SizeF size = g.MeasureString(text, font, Convert.ToInt32(area.Width));

            // We try to get the best fitting font for the given area
            while (size.Height > area.Height)
                {
                // Make the font one size smaller
                Font larger = font;
                // The smaller font is created from the old font's size before that font is
                // disposed.
                font = new Font("Arial", Convert.ToSingle(font.SizeInPoints - .5));
                larger.Dispose();

                // But not smaller than 8
                if (font.SizeInPoints == 8)
                    break;

                // Rest the size with the new font
                size = g.MeasureString(text, font, Convert.ToInt32(area.Width));
                }
            return font;
            }
        }
    }
