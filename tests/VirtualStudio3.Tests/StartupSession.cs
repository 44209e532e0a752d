using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;
using VirtualStudio3.Base3;
using VirtualStudio3.Host;
using VirtualStudio3.Media3;
using VirtualStudio3.Project3;
using VirtualStudio3.Scenes3;
using VirtualStudio3.ServerStandIn;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace VirtualStudio3.Tests
{
    /// <summary>
    /// The program as the README starts it: the server stand-in on a free local port, the host's settings with a
    /// temporary data folder, and the start-up scene built by the host's own builder.
    /// </summary>
    public sealed class StartupSession : IDisposable
    {
        public readonly string DataFolder = Path.Combine(Path.GetTempPath(), "vs3-test-" + Guid.NewGuid().ToString("N"));
        private readonly StandInServer _server;
        private readonly string _scene;

        public string HomeFolder => Path.Combine(DataFolder, "home");
        public string ProjectsFolder => Path.Combine(HomeFolder, "Documents", "VirtualStudio1", "Projects");

        public StartupSession(string serverVersion = "1.0.0", string serverData = null, string scene = Scenes.Startup)
        {
            _scene = scene;
            Engine.Reset();
            int port = FreePort();
            _server = new StandInServer(serverData ?? Path.Combine(AppContext.BaseDirectory, "data"), port, serverVersion);
            _server.Start();
            Restart();
        }

        public void Restart()
        {
            Engine.Reset();
            typeof(ApplicationQuitHandler3).GetField("_canQuit", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            new HostSettings { DataFolder = DataFolder, ServerAddress = _server.Address, Version = "1.0.0", HomeFolder = HomeFolder }.Apply();
            Scenes.Register();
            Engine.LoadSceneNow(_scene);
        }

        /// <summary>
        /// Creates a project as the New Project tab does and opens it in the editor, as the projects manager's Open does.
        /// </summary>
        public ProjectInfo3 OpenInEditor(string name)
        {
            ProjectsFileManager3.CreateProject(name, name + " info", 900);
            ProjectInfo3 project = ProjectsFileManager3.ReadProjects().Find(info => info.name == name);
            Open(project);
            return project;
        }

        /// <summary>
        /// Opens the project in the editor, as the projects manager's Open does, and waits for its load.
        /// </summary>
        public void Open(ProjectInfo3 project)
        {
            ProjectSystem3.loadFinished = false;
            ScenesHandler3.LoadEditor(new InitInfo { command = InitCommand.OpenProject, path = project.path });
            RunUntil(() => ProjectSystem3.loadFinished, "the project load");
        }

        /// <summary>
        /// Imports the file through the menu key and its file dialog, and waits for it to reach the media pool.
        /// </summary>
        public MediaPoolItem3 Import(string keys, string file)
        {
            int count = MediaFileHandler3.GetMediaItems().Count;
            Do("key " + keys);
            Do("file " + file);
            RunUntil(() => MediaFileHandler3.GetMediaItems().Count > count, "the import of " + file);
            Frame();
            return MediaFileHandler3.GetMediaItems()[count];
        }

        public static GameObject Root(string name)
        {
            return Engine.RootObjects().Single(root => root.name == name);
        }

        public void StopServer()
        {
            _server.Dispose();
        }

        public string Show()
        {
            return Controls.Show();
        }

        public void Do(string command)
        {
            Assert(Controls.Run(command) == "", "command failed: " + command + "\n" + Show());
            Frame();
        }

        public void Frame()
        {
            Engine.Frame();
            Assert(Engine.Errors.Count == 0, "errors were logged:\n" + string.Join("\n", Engine.Errors));
        }

        public void RunUntil(Func<bool> condition, string what)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                Assert(clock.Elapsed.TotalSeconds < 60, "timed out waiting for " + what + "\n" + Show());
                Frame();
                System.Threading.Thread.Sleep(5);
            }
        }

        public void Dispose()
        {
            _server.Dispose();
            Engine.Reset();
            if (Directory.Exists(DataFolder)) Directory.Delete(DataFolder, true);
        }

        private static void Assert(bool condition, string message)
        {
            if (!condition) throw new Xunit.Sdk.XunitException(message);
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
