// Stand-in for the BarcodeLib package (not served): draws a barcode image, handing on to ZXing.Net.
using System;
using System.Drawing;
using ZXing;
using ZXing.Common;
using ZXing.Rendering;

namespace BarcodeLib
{
    /// <summary>
    /// The symbologies that can be drawn.
    /// </summary>
    public enum TYPE
    {
        CODE128
    }

    public class Barcode
    {
        /// <summary>
        /// Draws the data as a barcode of the given type, in the fore colour on the back colour, width by height pixels.
        /// </summary>
        public Image Encode(TYPE type, string data, Color foreColor, Color backColor, int width, int height)
        {
            if (string.IsNullOrEmpty(data))
            {
                throw new ArgumentException("There is no data to encode.", "data");
            }
            var writer = new BarcodeWriter
            {
                Format = Format(type),
                Options = new EncodingOptions { Width = width, Height = height, PureBarcode = true, Margin = 0 },
                Renderer = new BitmapRenderer { Foreground = foreColor, Background = backColor }
            };
            return writer.Write(data);
        }

        private static BarcodeFormat Format(TYPE type)
        {
            switch (type)
            {
                case TYPE.CODE128:
                    return BarcodeFormat.CODE_128;
                default:
                    throw new NotSupportedException("Barcode type " + type + " is not supported.");
            }
        }
    }
}
