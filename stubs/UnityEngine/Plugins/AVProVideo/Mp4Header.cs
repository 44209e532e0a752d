// Part of the stand-in for RenderHeads AVPro Video (a Unity plug-in, not available here): reads a video's size, frame
// rate and duration from the header of an MP4 or QuickTime MOV file by walking its atoms (ISO/IEC 14496-12 boxes):
// moov > mvhd, and for the first track whose hdlr is 'vide': tkhd (width, height), mdhd (timescale, duration) and
// minf > stbl > stts (sample counts and deltas). No frame is decoded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace RenderHeads.Media.AVProVideo
{
    internal sealed class Mp4Header
    {
        public int Width;
        public int Height;
        public float FrameRate;
        public int DurationFrames;
        public double DurationSeconds;

        /// <summary>Reads the header of the file at path; throws InvalidDataException when it holds no video track.</summary>
        public static Mp4Header Read(string path)
        {
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                byte[] moov = FindMoov(stream);
                if (moov == null) throw new InvalidDataException("No 'moov' atom in " + path);
                var header = new Mp4Header();
                if (!header.ParseMoov(moov)) throw new InvalidDataException("No video track in " + path);
                return header;
            }
        }

        // Walks the top-level atoms, skipping 'mdat' and the rest without reading them, and returns the body of 'moov'.
        private static byte[] FindMoov(Stream stream)
        {
            var head = new byte[16];
            long position = 0;
            long length = stream.Length;
            while (position + 8 <= length)
            {
                stream.Position = position;
                ReadExactly(stream, head, 8);
                long size = ReadUInt32(head, 0);
                string type = Encoding.ASCII.GetString(head, 4, 4);
                int headerSize = 8;
                if (size == 1)
                {
                    ReadExactly(stream, head, 8);
                    size = (long)ReadUInt64(head, 0);
                    headerSize = 16;
                }
                else if (size == 0)
                {
                    size = length - position;
                }
                if (size < headerSize || position + size > length) throw new InvalidDataException("Broken atom '" + type + "'");

                if (type == "moov")
                {
                    long bodySize = size - headerSize;
                    var body = new byte[bodySize];
                    ReadExactly(stream, body, body.Length);
                    return body;
                }
                position += size;
            }
            return null;
        }

        private bool ParseMoov(byte[] data)
        {
            long movieTimescale = 0;
            long movieDuration = 0;
            bool found = false;
            foreach (Atom atom in Children(data, 0, data.Length))
            {
                if (atom.Type == "mvhd")
                {
                    ReadTimescaleAndDuration(data, atom.Start, out movieTimescale, out movieDuration);
                }
                else if (atom.Type == "trak" && !found)
                {
                    found = ParseTrack(data, atom);
                }
            }
            if (!found) return false;
            if (DurationSeconds <= 0 && movieTimescale > 0) DurationSeconds = (double)movieDuration / movieTimescale;
            return true;
        }

        // mvhd and mdhd share this layout: version, flags, creation and modification times (32 or 64 bits), then
        // the timescale and the duration (32 or 64 bits).
        private static void ReadTimescaleAndDuration(byte[] data, int start, out long timescale, out long duration)
        {
            int p = start + 4;
            if (data[start] == 1)
            {
                timescale = ReadUInt32(data, p + 16);
                duration = (long)ReadUInt64(data, p + 20);
            }
            else
            {
                timescale = ReadUInt32(data, p + 8);
                duration = ReadUInt32(data, p + 12);
            }
        }

        private bool ParseTrack(byte[] data, Atom trak)
        {
            int width = 0;
            int height = 0;
            bool isVideo = false;
            long timescale = 0;
            long duration = 0;
            long totalSamples = 0;
            long dominantCount = 0;
            long dominantDelta = 0;

            foreach (Atom atom in Children(data, trak.Start, trak.End))
            {
                if (atom.Type == "tkhd")
                {
                    int version = data[atom.Start];
                    int p = atom.Start + 4 + (version == 1 ? 32 : 20) + 52;
                    width = (int)(ReadUInt32(data, p) >> 16);
                    height = (int)(ReadUInt32(data, p + 4) >> 16);
                }
                else if (atom.Type == "mdia")
                {
                    foreach (Atom media in Children(data, atom.Start, atom.End))
                    {
                        if (media.Type == "hdlr")
                        {
                            isVideo = Encoding.ASCII.GetString(data, media.Start + 8, 4) == "vide";
                        }
                        else if (media.Type == "mdhd")
                        {
                            ReadTimescaleAndDuration(data, media.Start, out timescale, out duration);
                        }
                        else if (media.Type == "minf")
                        {
                            Atom stts = FindPath(data, media, "stbl", "stts");
                            if (stts.Type == null) continue;
                            long entries = ReadUInt32(data, stts.Start + 4);
                            for (long i = 0; i < entries; i++)
                            {
                                long at = stts.Start + 8 + i * 8;
                                if (at + 8 > stts.End) break;
                                int p = (int)at;
                                long count = ReadUInt32(data, p);
                                long delta = ReadUInt32(data, p + 4);
                                totalSamples += count;
                                if (count > dominantCount)
                                {
                                    dominantCount = count;
                                    dominantDelta = delta;
                                }
                            }
                        }
                    }
                }
            }

            if (!isVideo) return false;
            Width = width;
            Height = height;
            FrameRate = dominantDelta > 0 && timescale > 0 ? (float)((double)timescale / dominantDelta) : 0f;
            DurationFrames = (int)Math.Min(int.MaxValue, totalSamples);
            DurationSeconds = timescale > 0 ? (double)duration / timescale : 0;
            return true;
        }

        private static Atom FindPath(byte[] data, Atom parent, params string[] path)
        {
            Atom current = parent;
            foreach (string type in path)
            {
                Atom next = default(Atom);
                foreach (Atom child in Children(data, current.Start, current.End))
                {
                    if (child.Type == type)
                    {
                        next = child;
                        break;
                    }
                }
                if (next.Type == null) return next;
                current = next;
            }
            return current;
        }

        // The atoms laid one after another in data[start..end): each is a 32-bit size (1: a 64-bit size follows,
        // 0: up to the end), a four-character type and its body.
        private static IEnumerable<Atom> Children(byte[] data, int start, int end)
        {
            int position = start;
            while (position + 8 <= end)
            {
                long size = ReadUInt32(data, position);
                string type = Encoding.ASCII.GetString(data, position + 4, 4);
                int headerSize = 8;
                if (size == 1)
                {
                    if (position + 16 > end) yield break;
                    size = (long)ReadUInt64(data, position + 8);
                    headerSize = 16;
                }
                else if (size == 0)
                {
                    size = end - position;
                }
                if (size < headerSize || position + size > end) yield break;
                yield return new Atom { Type = type, Start = position + headerSize, End = position + (int)size };
                position += (int)size;
            }
        }

        private static void ReadExactly(Stream stream, byte[] buffer, int count)
        {
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0) throw new EndOfStreamException();
                read += n;
            }
        }

        private static long ReadUInt32(byte[] data, int offset)
        {
            if (offset < 0 || offset + 4 > data.Length) throw new InvalidDataException("Atom too short");
            return ((long)data[offset] << 24) | ((long)data[offset + 1] << 16) | ((long)data[offset + 2] << 8) | data[offset + 3];
        }

        private static ulong ReadUInt64(byte[] data, int offset)
        {
            return ((ulong)ReadUInt32(data, offset) << 32) | (ulong)ReadUInt32(data, offset + 4);
        }

        private struct Atom
        {
            public string Type;
            public int Start;
            public int End;
        }
    }
}
