using System.Linq;
using System.Text;

namespace VirtualStudio3.Tests
{
    /// <summary>
    /// Small media files that the tests make themselves.
    /// </summary>
    public static class TestMedia
    {
        /// <summary>
        /// An MP4 of only its header: ftyp, then moov with one video track of the given size, frames and frame rate.
        /// </summary>
        public static byte[] Mp4(int width, int height, int frames, int fps)
        {
            byte[] mvhd = Atom("mvhd", U32(0, 0, 0, (uint)fps, (uint)frames, 0x10000, 0x1000000), new byte[10], Matrix(), new byte[24], U32(2));
            byte[] tkhd = Atom("tkhd", U32(3, 0, 0, 1, 0, (uint)frames, 0, 0, 0, 0), Matrix(), U32((uint)width << 16, (uint)height << 16));
            byte[] mdia = Atom("mdia", Atom("mdhd", U32(0, 0, 0, (uint)fps, (uint)frames, 0)),
                Atom("hdlr", U32(0, 0), Encoding.ASCII.GetBytes("vide"), new byte[13]),
                Atom("minf", Atom("stbl", Atom("stts", U32(0, 1, (uint)frames, 1)))));
            return Atom("ftyp", Encoding.ASCII.GetBytes("isom"), U32(0)).Concat(Atom("moov", mvhd, Atom("trak", tkhd, mdia))).ToArray();
        }

        private static byte[] Atom(string type, params byte[][] parts)
        {
            byte[] body = parts.SelectMany(part => part).ToArray();
            return U32((uint)body.Length + 8).Concat(Encoding.ASCII.GetBytes(type)).Concat(body).ToArray();
        }

        private static byte[] U32(params uint[] values)
        {
            return values.SelectMany(value => new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value }).ToArray();
        }

        private static byte[] Matrix()
        {
            return U32(0x10000, 0, 0, 0, 0x10000, 0, 0, 0, 0x40000000);
        }
    }
}
