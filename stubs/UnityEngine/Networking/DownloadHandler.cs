// Stand-in for UnityEngine.Networking.DownloadHandler, DownloadHandlerTexture and UnityWebRequestTexture (Unity engine,
// not available here): the handler keeps the response body (text decoded as UTF-8). The texture handler decodes the
// image on the request's thread into plain pixels and makes the Texture2D on the main thread when it is first read.
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        private readonly object _lock = new object();
        private byte[] _data;
        private string _error;

        internal DownloadHandler()
        {
        }

        /// <summary>The body received; null before the response arrives or when none did.</summary>
        public byte[] data
        {
            get
            {
                lock (_lock)
                {
                    return _data;
                }
            }
        }

        public string text
        {
            get
            {
                byte[] body = data;
                return body == null ? null : Encoding.UTF8.GetString(body);
            }
        }

        /// <summary>What went wrong while processing the body (a texture that could not be decoded), else null.</summary>
        public string error
        {
            get
            {
                lock (_lock)
                {
                    return _error;
                }
            }
        }

        // Called on the request's thread with the whole body; returns an error when the body cannot be processed.
        internal string Complete(byte[] body, bool success)
        {
            string processError = success ? Process(body) : null;
            lock (_lock)
            {
                _data = body;
                _error = processError;
            }
            return processError;
        }

        internal virtual string Process(byte[] body)
        {
            return null;
        }
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        private readonly object _imageLock = new object();
        private int _width;
        private int _height;
        private byte[] _pixels;
        private Texture2D _texture;

        internal DownloadHandlerTexture()
        {
        }

        /// <summary>The downloaded image; null when nothing was decoded.</summary>
        public Texture2D texture
        {
            get
            {
                lock (_imageLock)
                {
                    if (_texture == null && _pixels != null)
                    {
                        _texture = new Texture2D(_width, _height);
                        _texture.SetImage(_width, _height, _pixels);
                        _pixels = null;
                    }
                    return _texture;
                }
            }
        }

        public static Texture2D GetContent(UnityWebRequest www)
        {
            return ((DownloadHandlerTexture)www.downloadHandler).texture;
        }

        internal override string Process(byte[] body)
        {
            if (!ImageConversion.TryDecode(body, out int width, out int height, out byte[] pixels))
            {
                return "Failed to decode the downloaded data as a texture";
            }
            lock (_imageLock)
            {
                _width = width;
                _height = height;
                _pixels = pixels;
            }
            return null;
        }
    }

    public static class UnityWebRequestTexture
    {
        /// <summary>A GET whose body is decoded as an image (PNG or JPG).</summary>
        public static UnityWebRequest GetTexture(string uri)
        {
            return new UnityWebRequest(uri, "GET", null, null, new DownloadHandlerTexture());
        }
    }
}
