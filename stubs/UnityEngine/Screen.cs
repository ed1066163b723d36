// Stand-in for UnityEngine's Screen and SystemInfo (Unity 4 API): sizes from UNITY_SCREEN_WIDTH/HEIGHT, a stable device id, the device model from UNITY_DEVICE_MODEL.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get { return Read("UNITY_SCREEN_WIDTH", 1024); } }
        public static int height { get { return Read("UNITY_SCREEN_HEIGHT", 768); } }

        static int Read(string name, int fallback)
        {
            int v;
            return int.TryParse(Environment.GetEnvironmentVariable(name), out v) && v > 0 ? v : fallback;
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get { return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant(); }
        }

        public static string deviceModel { get { return Environment.GetEnvironmentVariable("UNITY_DEVICE_MODEL") ?? "PC (" + Environment.OSVersion.Platform + ")"; } }
    }
}
