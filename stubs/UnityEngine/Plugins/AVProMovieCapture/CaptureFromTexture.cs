// Stand-in for RenderHeads AVPro Movie Capture's CaptureFromTexture (a Unity plug-in, not available here): while
// capturing, each frame's LateUpdate (after every Update has drawn into the source texture) encodes the source
// texture's current pixels as one JPEG image and appends it to the output file (a plain motion-JPEG stream, see
// CaptureBase).
using System.IO;
using StbImageWriteSharp;
using UnityEngine;

namespace RenderHeads.Media.AVProMovieCapture
{
    public class CaptureFromTexture : CaptureBase
    {
        private const int JpegQuality = 90;

        private Texture _sourceTexture;

        public void SetSourceTexture(Texture texture)
        {
            _sourceTexture = texture;
        }

        private void LateUpdate()
        {
            if (!IsCapturing() || _sourceTexture == null) return;
            WriteFrame(EncodeJpeg(_sourceTexture));
        }

        // Texture pixels are RGBA32 with row 0 at the bottom; JPEG rows run from the top.
        private static byte[] EncodeJpeg(Texture texture)
        {
            int width = texture.width;
            int height = texture.height;
            int stride = width * 4;
            byte[] source = texture.pixels;
            var rows = new byte[stride * height];
            if (source != null && source.Length >= rows.Length)
            {
                for (int y = 0; y < height; y++)
                {
                    System.Buffer.BlockCopy(source, (height - 1 - y) * stride, rows, y * stride, stride);
                }
            }
            using (var stream = new MemoryStream())
            {
                new ImageWriter().WriteJpg(rows, width, height, ColorComponents.RedGreenBlueAlpha, stream, JpegQuality);
                return stream.ToArray();
            }
        }
    }
}
