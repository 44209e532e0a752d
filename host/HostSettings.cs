using System;
using System.IO;
using UnityEngine.StandIn;
using VirtualStudio3.Base3;

namespace VirtualStudio3.Host
{
    /// <summary>
    /// Where the program keeps its data (Application.persistentDataPath, PlayerPrefs), which server stands in for the
    /// maker's (the hosts that the code names are mapped to it), the application version, and the user's home folder,
    /// whose Documents folder holds the projects (Documents/VirtualStudio1).
    /// </summary>
    public sealed class HostSettings
    {
        public string DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VirtualStudio3");
        public string ServerAddress = "http://127.0.0.1:5080";
        public string Version = "1.0.0";
        public string HomeFolder = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

        public static HostSettings Parse(string[] args)
        {
            var settings = new HostSettings();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--data": settings.DataFolder = Path.GetFullPath(args[i + 1]); break;
                    case "--server": settings.ServerAddress = args[i + 1].TrimEnd('/'); break;
                    case "--version": settings.Version = args[i + 1]; break;
                    case "--home": settings.HomeFolder = Path.GetFullPath(args[i + 1]); break;
                    default: throw new ArgumentException("Unknown option " + args[i]);
                }
            }
            return settings;
        }

        public void Apply()
        {
            Directory.CreateDirectory(DataFolder);
            Directory.CreateDirectory(Path.Combine(HomeFolder, "Documents"));
            Environment.SetEnvironmentVariable("HOME", HomeFolder);
            Engine.PersistentDataPath = DataFolder;
            Engine.Version = Version;
            AppConfiguration.configUrl = ServerAddress + "/app/index_dev.php";
            Network.HostMap["config.example"] = ServerAddress;
            Network.HostMap["templates.example"] = ServerAddress;
        }
    }
}
