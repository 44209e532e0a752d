// Stand-in for RenderHeads AVPro Movie Capture's CaptureBase (a Unity plug-in, not available here): the capture
// state shared by the capture components. There is no video encoder: PrepareCapture picks an output file under
// persistentDataPath/Captures, each captured frame is appended to it as one JPEG image (a plain motion-JPEG stream, a
// series of concatenated JPEG files, even though the file is named .mov), and StopCapture closes it and records its
// path in LastFileSaved.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;

namespace RenderHeads.Media.AVProMovieCapture
{
    public class CaptureBase : MonoBehaviour
    {
        [SerializeField] private float _frameRate = 30f;
        [SerializeField] private bool _isRealTime = true;

        private readonly CaptureStats _stats = new CaptureStats();
        private string _outputPath;
        private bool _capturing;
        private long _fileSize;

        static CaptureBase()
        {
            Engine.OnReset(() => LastFileSaved = null);
        }

        /// <summary>The path of the file that the last StopCapture closed.</summary>
        public static string LastFileSaved { get; private set; }

        public float FrameRate
        {
            get { return _frameRate; }
            set { _frameRate = value; }
        }

        public bool IsRealTime
        {
            get { return _isRealTime; }
            set { _isRealTime = value; }
        }

        public CaptureStats CaptureStats
        {
            get { return _stats; }
        }

        /// <summary>Chooses a new output file, Captures/Movie_yyyy-MM-dd_HH-mm-ss.mov under persistentDataPath.</summary>
        public bool PrepareCapture()
        {
            if (_capturing) return false;
            string folder = Path.Combine(Application.persistentDataPath, "Captures");
            Directory.CreateDirectory(folder);
            string stamp = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
            string path = Path.Combine(folder, "Movie_" + stamp + ".mov");
            File.WriteAllBytes(path, new byte[0]);
            _outputPath = path;
            _fileSize = 0;
            return true;
        }

        public bool StartCapture()
        {
            if (_capturing) return true;
            if (_outputPath == null && !PrepareCapture()) return false;
            _capturing = true;
            return true;
        }

        public bool IsCapturing()
        {
            return _capturing;
        }

        /// <summary>Bytes written to the output file by the current (or last) capture.</summary>
        public long GetCaptureFileSize()
        {
            return _fileSize;
        }

        public void StopCapture(bool skipPendingFrames, bool ignorePendingFileWrites, bool invokeFinishedEvent)
        {
            if (_outputPath == null) return;
            _capturing = false;
            LastFileSaved = _outputPath;
            _outputPath = null;
        }

        /// <summary>Appends one encoded frame to the output file.</summary>
        protected void WriteFrame(byte[] frame)
        {
            using (var stream = new FileStream(_outputPath, FileMode.Append, FileAccess.Write, FileShare.Read))
            {
                stream.Write(frame, 0, frame.Length);
            }
            _fileSize += frame.Length;
        }
    }
}
