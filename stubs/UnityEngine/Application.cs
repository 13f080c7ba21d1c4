// Plain stand-in for the Unity engine: Application and SystemInfo (from this machine).
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    /// <summary>The running application.</summary>
    public static class Application
    {
        /// <summary>The folder named by PERSISTENT_DATA_PATH, else ~/.local/share/game; created on first use.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>Asks the host to stop (Engine.QuitRequested); OnApplicationQuit is sent at the end of the frame.</summary>
        public static void Quit()
        {
            Engine.QuitRequested = true;
        }
    }

    /// <summary>What the machine is.</summary>
    public static class SystemInfo
    {
        public static string deviceModel
        {
            get
            {
                const string dmi = "/sys/class/dmi/id/product_name";
                string model = File.Exists(dmi) ? File.ReadAllText(dmi).Trim() : "";
                return model.Length > 0 ? model : RuntimeInformation.OSArchitecture + " " + Environment.MachineName;
            }
        }

        /// <summary>A stable id of this machine (a hash of its machine id, or of its name and user).</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                const string machineId = "/etc/machine-id";
                string id = File.Exists(machineId) ? File.ReadAllText(machineId).Trim() : Environment.MachineName + "/" + Environment.UserName;
                using (SHA1 sha = SHA1.Create())
                    return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(id))).Replace("-", "").ToLowerInvariant();
            }
        }

        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }

        /// <summary>The memory the process may use, in megabytes.</summary>
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
    }
}
