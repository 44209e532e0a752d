// Stand-in for the AudioImporter scene script (a third-party Unity script, not available here): Import decodes a
// WAV or AIFF file with NAudio.Core, or an MP3 file with NLayer, into an AudioClip holding interleaved float samples,
// and raises Loaded with it before returning (the project subscribes in Awake and clears its old samples before it
// calls Import). A file that cannot be read or decoded is logged as an error and raises nothing.
using System;
using System.Collections.Generic;
using System.IO;
using NAudio.Wave;
using NLayer;
using UnityEngine;

public class AudioImporter : MonoBehaviour
{
    public event Action<AudioClip> Loaded;

    public void Import(string path)
    {
        AudioClip clip;
        try
        {
            clip = Decode(path);
        }
        catch (Exception e)
        {
            Debug.LogError("AudioImporter: could not import '" + path + "': " + e.Message);
            return;
        }
        Loaded?.Invoke(clip);
    }

    private static AudioClip Decode(string path)
    {
        string name = Path.GetFileNameWithoutExtension(path);
        string extension = Path.GetExtension(path).ToLowerInvariant();
        switch (extension)
        {
            case ".wav":
            case ".wave":
                using (var reader = new WaveFileReader(path))
                {
                    return FromWaveProvider(name, reader);
                }
            case ".aif":
            case ".aiff":
            case ".aifc":
                using (var reader = new AiffFileReader(path))
                {
                    return FromWaveProvider(name, reader);
                }
            case ".mp3":
                using (var mpeg = new MpegFile(path))
                {
                    return FromMpeg(name, mpeg);
                }
            default:
                throw new NotSupportedException("Unsupported audio format '" + extension + "'");
        }
    }

    private static AudioClip FromWaveProvider(string name, IWaveProvider reader)
    {
        ISampleProvider samples = reader.ToSampleProvider();
        WaveFormat format = samples.WaveFormat;
        return new AudioClip(name, ReadAll(buffer => samples.Read(buffer)), format.Channels, format.SampleRate);
    }

    private static AudioClip FromMpeg(string name, MpegFile mpeg)
    {
        return new AudioClip(name, ReadAll(buffer => mpeg.ReadSamples(buffer)), mpeg.Channels, mpeg.SampleRate);
    }

    private delegate int SampleReader(Span<float> buffer);

    private static float[] ReadAll(SampleReader read)
    {
        var all = new List<float>();
        var buffer = new float[16384];
        while (true)
        {
            int count = read(buffer);
            if (count <= 0) break;
            for (int i = 0; i < count; i++) all.Add(buffer[i]);
        }
        return all.ToArray();
    }
}
