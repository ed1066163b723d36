// Stand-in for UnityEngine's Resources and TextAsset (Unity 4 API): text files under Engine.ResourcesPath, else prefab placeholders.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public sealed class TextAsset : Object
    {
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public byte[] bytes { get; internal set; }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            string dir = Path.Combine(Engine.ResourcesPath, Path.GetDirectoryName(path) ?? "");
            string name = Path.GetFileName(path);
            string file = Directory.Exists(dir)
                ? Directory.GetFiles(dir).OrderBy(f => f).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name)
                : null;
            // A path with no matching file gives an Engine prefab placeholder instead of null,
            // while Unity's Resources.Load returns null for a missing asset.
            return file != null ? Read(file) : Engine.Prefab(name);
        }

        public static Object[] LoadAll(string path)
        {
            string dir = Path.Combine(Engine.ResourcesPath, path);
            if (!Directory.Exists(dir)) return new Object[0];
            // Every file is read as a TextAsset here, while Unity loads each asset as its own
            // type.
            return Directory.GetFiles(dir).OrderBy(f => f).Select(f => (Object)Read(f)).ToArray();
        }

        static TextAsset Read(string file)
        {
            return new TextAsset { name = Path.GetFileNameWithoutExtension(file), bytes = File.ReadAllBytes(file) };
        }
    }
}
