// Stand-in for UnityEngine.Graphics and UnityEngine.ScreenCapture (Unity engine, not available here): no shader runs,
// so Blit copies the source's pixels into the destination (nearest-neighbour when the sizes differ) and ignores the
// material; a screenshot is a blank texture of the screen's size, since nothing is drawn on a screen.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
            Blit(source, dest, null);
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            if (Object.IsNull(source) || Object.IsNull(dest)) return;
            // As in Unity, the destination is the active render target afterwards.
            RenderTexture.active = dest;
            if (ReferenceEquals(source, dest)) return;

            if (!source.hasPixels)
            {
                // Never drawn into: the source is blank, and so the destination becomes.
                if (dest.hasPixels) dest.pixels = Texture.Blank(dest.width, dest.height);
                return;
            }

            byte[] from = source.pixels;
            byte[] to = dest.pixels;
            if (source.width == dest.width && source.height == dest.height)
            {
                Buffer.BlockCopy(from, 0, to, 0, Math.Min(from.Length, to.Length));
                return;
            }
            if (source.width <= 0 || source.height <= 0) return;

            ReadOnlySpan<uint> fromPixels = MemoryMarshal.Cast<byte, uint>(from);
            Span<uint> toPixels = MemoryMarshal.Cast<byte, uint>(to.AsSpan());
            var fromXs = new int[dest.width];
            for (int x = 0; x < dest.width; x++)
            {
                fromXs[x] = Math.Min(source.width - 1, (int)((x + 0.5) * source.width / dest.width));
            }
            for (int y = 0; y < dest.height; y++)
            {
                int fromRow = Math.Min(source.height - 1, (int)((y + 0.5) * source.height / dest.height)) * source.width;
                int toRow = y * dest.width;
                for (int x = 0; x < dest.width; x++) toPixels[toRow + x] = fromPixels[fromRow + fromXs[x]];
            }
        }
    }

    public static class ScreenCapture
    {
        public static Texture2D CaptureScreenshotAsTexture()
        {
            return new Texture2D(Screen.width, Screen.height);
        }
    }
}
