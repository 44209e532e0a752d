// Stand-in for UnityEngine.ImageConversion (Unity engine, not available here): decodes PNG and JPG into a
// Texture2D's pixels with StbImageSharp and encodes them back with StbImageWriteSharp, for real.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public static class ImageConversion
    {
        /// <summary>
        /// Decodes a PNG or JPG image into the texture, which takes the image's size. Returns false and leaves the
        /// texture as it was when the data is not such an image.
        /// </summary>
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            if (!TryDecode(data, out int width, out int height, out byte[] rgba)) return false;
            tex.SetImage(width, height, rgba);
            return true;
        }

        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            byte[] topFirst = FlipRows(tex.pixels, tex.width, tex.height);
            using (var stream = new MemoryStream())
            {
                new ImageWriter().WritePng(topFirst, tex.width, tex.height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }

        public static byte[] EncodeToJPG(this Texture2D tex, int quality)
        {
            quality = Math.Clamp(quality, 1, 100);
            byte[] topFirst = FlipRows(tex.pixels, tex.width, tex.height);
            var rgb = new byte[tex.width * tex.height * 3];
            for (int i = 0, j = 0; j < rgb.Length; i += 4, j += 3)
            {
                rgb[j] = topFirst[i];
                rgb[j + 1] = topFirst[i + 1];
                rgb[j + 2] = topFirst[i + 2];
            }
            using (var stream = new MemoryStream())
            {
                new ImageWriter().WriteJpg(rgb, tex.width, tex.height, StbImageWriteSharp.ColorComponents.RedGreenBlue, stream, quality);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Decodes PNG or JPG bytes into RGBA32 pixels, bottom row first. Touches no engine object, so a web request
        /// can call it off the main thread.
        /// </summary>
        internal static bool TryDecode(byte[] data, out int width, out int height, out byte[] rgba)
        {
            width = 0;
            height = 0;
            rgba = null;
            if (data == null || !(IsPng(data) || IsJpg(data))) return false;

            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            if (image == null || image.Data == null || image.Width <= 0 || image.Height <= 0) return false;

            width = image.Width;
            height = image.Height;
            rgba = FlipRows(image.Data, width, height);
            return true;
        }

        private static bool IsPng(byte[] data)
        {
            return data.Length >= 8 && data[0] == 0x89 && data[1] == 0x50 && data[2] == 0x4E && data[3] == 0x47;
        }

        private static bool IsJpg(byte[] data)
        {
            return data.Length >= 3 && data[0] == 0xFF && data[1] == 0xD8 && data[2] == 0xFF;
        }

        private static byte[] FlipRows(byte[] rgba, int width, int height)
        {
            int stride = width * 4;
            var flipped = new byte[rgba.Length];
            for (int row = 0; row < height; row++)
            {
                Buffer.BlockCopy(rgba, row * stride, flipped, (height - 1 - row) * stride, stride);
            }
            return flipped;
        }
    }
}
