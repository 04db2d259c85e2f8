/*
 * Draws the text, wrapped in '*', in black on white with the named font and returns the bitmap.
 * The bitmap is sized by first measuring the text on a throwaway 1×1 bitmap.
 */
using System.Drawing;

namespace Calnelia.CommonMethod
{
    public class CreateBarcodeImage
    {
        public static Bitmap createBarCodeSimple(string info)
        {
            info = "*" + info + "*";   //起始符和终止符都是"*"

            Bitmap output = new Bitmap(1, 1);

            Font f = new Font("Free 3 of 9 Extended", 28, FontStyle.Regular, GraphicsUnit.Point);

            Graphics g = Graphics.FromImage(output);

            //MeasureString:Measures the specified string when drawn with the specified Font.
            SizeF stringSize = g.MeasureString(info, f);

            //按字符串尺寸创建bitmap图
            g.Dispose();
            Bitmap measured = output;
            // Replaces the 1×1 bitmap with one scaled to the measured text size; the old bitmap is
            // disposed right after.
            output = new Bitmap(measured, stringSize.ToSize());
            measured.Dispose();
            g = Graphics.FromImage(output);
            g.Clear(Color.White);
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixel;  //不进行抗锯齿处理，使得条码更加清晰  
            g.DrawString(info, f, Brushes.Black, 2, 3);
            g.Flush();
            f.Dispose();
            g.Dispose();
            return output;
        }
    }
}
