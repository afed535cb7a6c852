/*
 * Draws the text held in the session under CaptchaImageText in bold dark blue on a 180 by 50 light
 * background and sends it as the JPEG response body. A session with no code gives an empty string,
 * so the image is blank.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Web.UI;
using LORVETRO;

/// <summary>
/// Draws the session's captcha code as a JPEG image
/// </summary>
public partial class JpegImage : Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        using (Bitmap bitmap = new Bitmap(180, 50))
        using (Graphics graphics = Graphics.FromImage(bitmap))
        using (Font font = new Font(FontFamily.GenericSansSerif, 24, FontStyle.Bold))
        {
            graphics.Clear(Color.WhiteSmoke);
            graphics.DrawString(SessionManager.GetSessionValue("CaptchaImageText"), font, Brushes.DarkBlue, 10, 8);
            // Discards anything already buffered, so the body holds only the image bytes.
            Response.Clear();
            Response.ContentType = "image/jpeg";
            bitmap.Save(Response.OutputStream, ImageFormat.Jpeg);
        }
    }
}
