// Stand-in for the maker's servers (not available here): a small HTTP server on 127.0.0.1 that serves a data folder.
// - POST /app/index_dev.php with form field option: "getConfig" answers "valid_json_" + data/config.json, with
//   "version" set to this server's version setting and "login" pointing at this server's /login; another option
//   answers "valid_json_" + data/lists/<option>.json (a list of project bundles, whose icon and bundle paths become
//   URLs of this server); an unknown option answers
//   "invalid_option", a missing config "invalid_file", a request without an option "invalid_request".
//   A GET of that URL answers 200 (the reachability check).
// - POST /login always refuses: HTTP 403 with {"message": "..."}. It holds no key and accepts none.
// - Any other GET serves the file at that path under the data folder (bundle zips, icons, /vs1/templates/...).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace VirtualStudio3.ServerStandIn
{
    public sealed class StandInServer : IDisposable
    {
        private const string ConfigPath = "/app/index_dev.php";
        private const string LoginPath = "/login";

        private readonly HttpListener _listener = new HttpListener();
        private readonly string _dataFolder;
        private readonly string _version;

        public StandInServer(string dataFolder, int port, string version)
        {
            _dataFolder = Path.GetFullPath(dataFolder);
            _version = version;
            Address = "http://127.0.0.1:" + port;
            _listener.Prefixes.Add(Address + "/");
        }

        public string Address { get; }

        public void Start()
        {
            _listener.Start();
            Task.Run(Listen);
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Answer(context);
                }
                catch (Exception e)
                {
                    Write(context.Response, 500, "text/plain", e.Message);
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = "/" + string.Join("/", request.Url.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries));

            if (path == ConfigPath && request.HttpMethod == "POST")
            {
                Write(context.Response, 200, "text/plain", AnswerConfigRequest(ReadForm(request)));
            }
            else if (path == LoginPath && request.HttpMethod == "POST")
            {
                var refusal = new JsonObject { ["message"] = "This activation key could not be verified." };
                Write(context.Response, 403, "application/json", refusal.ToJsonString());
            }
            else if (path == ConfigPath && request.HttpMethod == "GET")
            {
                Write(context.Response, 200, "text/plain", "ok");
            }
            else if (request.HttpMethod == "GET" && TryGetDataFile(path, out string file))
            {
                context.Response.StatusCode = 200;
                byte[] bytes = File.ReadAllBytes(file);
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            else
            {
                Write(context.Response, 404, "text/plain", "not found");
            }
        }

        private string AnswerConfigRequest(Dictionary<string, string> form)
        {
            if (!form.TryGetValue("option", out string option) || option.Length == 0) return "invalid_request";

            if (option == "getConfig")
            {
                string configFile = Path.Combine(_dataFolder, "config.json");
                if (!File.Exists(configFile)) return "invalid_file";
                JsonNode config = JsonNode.Parse(File.ReadAllText(configFile));
                config["version"] = _version;
                config["login"] = Address + LoginPath;
                return "valid_json_" + config.ToJsonString();
            }

            string listFile = Path.Combine(_dataFolder, "lists", option + ".json");
            if (option.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || !File.Exists(listFile)) return "invalid_option";
            JsonNode bundles = JsonNode.Parse(File.ReadAllText(listFile));
            foreach (JsonNode bundle in bundles.AsArray())
            {
                bundle["iconUrl"] = Address + bundle["iconUrl"];
                bundle["bundleUrl"] = Address + bundle["bundleUrl"];
            }
            return "valid_json_" + bundles.ToJsonString();
        }

        private bool TryGetDataFile(string path, out string file)
        {
            file = Path.GetFullPath(Path.Combine(_dataFolder, path.TrimStart('/')));
            return file.StartsWith(_dataFolder + Path.DirectorySeparatorChar) && File.Exists(file);
        }

        private static Dictionary<string, string> ReadForm(HttpListenerRequest request)
        {
            var form = new Dictionary<string, string>();
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = pair.Split('=', 2);
                form[WebUtility.UrlDecode(parts[0])] = parts.Length > 1 ? WebUtility.UrlDecode(parts[1]) : "";
            }
            return form;
        }

        private static void Write(HttpListenerResponse response, int status, string contentType, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }
    }
}
