// Stand-in for Unity's Resources (UnityEngine): loads the output's Resources/ folder case-insensitively;
// <path>.prefab is a prefab in the text format of DESIGN.md, <path>.json/.txt a TextAsset,
// and a path with no file is missing art: a blank placeholder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public static class Resources
    {
        static Dictionary<string, string> files;
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static Dictionary<string, Type> types;

        /// <summary>
        /// Unity's untyped Load returns whatever asset is at the path, but this one asks for a
        /// GameObject, so a path that holds only a .json or .txt file gives a placeholder
        /// GameObject instead of its TextAsset.
        /// </summary>
        public static Object Load(string path) { return Load(path, typeof(GameObject)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        static Object Load(string path, Type type)
        {
            string key = path.ToLowerInvariant();
            Object o;
            if (cache.TryGetValue(key + "|" + type.Name, out o)) return o;
            if (files == null)
            {
                string root = Path.Combine(AppContext.BaseDirectory, "Resources");
                files = Directory.Exists(root) ? Directory.GetFiles(root, "*", SearchOption.AllDirectories)
                    .ToDictionary(f => Path.ChangeExtension(Path.GetRelativePath(root, f), null).Replace('\\', '/').ToLowerInvariant() + Path.GetExtension(f).ToLowerInvariant())
                    : new Dictionary<string, string>();
            }
            string name = path.Substring(path.LastIndexOf('/') + 1), file;
            if (files.TryGetValue(key + ".prefab", out file))
                o = ParsePrefab(File.ReadAllLines(file), Path.GetFileNameWithoutExtension(file));
            else if (files.TryGetValue(key + ".json", out file) || files.TryGetValue(key + ".txt", out file))
                o = new TextAsset { name = name, text = File.ReadAllText(file) };
            if (!type.IsInstanceOfType(o))
            {
                if (type == typeof(TextAsset)) return null;
                // Unity returns null when the path has no asset of the requested type; this stub
                // does that only for TextAsset. Any other type gets a new object with the last
                // path segment as its name, which is cached for later calls: a GameObject when
                // Object or GameObject was asked for, otherwise a fresh instance of the requested
                // type.
                o = type == typeof(Object) || type == typeof(GameObject) ? new GameObject(name, true) : (Object)Activator.CreateInstance(type);
                o.name = name;
            }
            cache[key + "|" + type.Name] = o;
            return o;
        }

        static Type FindType(string name)
        {
            if (types == null)
            {
                types = new Dictionary<string, Type>();
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                    foreach (Type t in a.GetTypes().Where(t => typeof(Component).IsAssignableFrom(t)))
                        types[t.Name] = t;
            }
            Type r;
            if (!types.TryGetValue(name, out r)) throw new Exception("prefab: no component type " + name);
            return r;
        }

        // One line per object: its path from the root ('.' is the root), two or more spaces, then what it holds.
        internal static GameObject ParsePrefab(string[] lines, string rootName)
        {
            List<KeyValuePair<string, string[]>> rows = new List<KeyValuePair<string, string[]>>();
            foreach (string raw in lines)
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                string[] cols = Regex.Split(line, @"\s{2,}|\t");
                string[] tokens = cols.Length > 1 ? string.Join(" ", cols.Skip(1)).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries) : new string[0];
                rows.Add(new KeyValuePair<string, string[]>(cols[0], tokens));
            }
            Dictionary<string, GameObject> objs = new Dictionary<string, GameObject>();
            GameObject root = new GameObject(rootName, true, rows.Any(r => r.Key.TrimStart('-') == "." && r.Value.Contains("RectTransform")));
            objs["."] = root;
            Func<string, GameObject> get = null;
            get = p =>
            {
                GameObject go;
                if (objs.TryGetValue(p, out go)) return go;
                int i = p.LastIndexOf('/');
                GameObject parent = i < 0 ? root : get(p.Substring(0, i));
                go = new GameObject(p.Substring(i + 1), true, rows.Any(r => r.Key.TrimStart('-') == p && r.Value.Contains("RectTransform")));
                go.transform.parentTr = parent.transform;
                parent.transform.children.Add(go.transform);
                return objs[p] = go;
            };
            foreach (KeyValuePair<string, string[]> r in rows)
            {
                GameObject go = get(r.Key.TrimStart('-'));
                if (r.Key.StartsWith("-")) go.active = false;
                foreach (string t in r.Value.Where(t => !t.Contains("=") && t != "RectTransform"))
                    go.AddComponent(FindType(t), false);
            }
            foreach (KeyValuePair<string, string[]> r in rows)
            {
                GameObject go = get(r.Key.TrimStart('-'));
                foreach (string t in r.Value.Where(t => t.Contains("=")))
                {
                    string k = t.Substring(0, t.IndexOf('=')), v = t.Substring(t.IndexOf('=') + 1);
                    if (k == "pos") go.transform.lpos = Vec(v);
                    else if (k == "rot") go.transform.lrot = Quaternion.Euler(Vec(v));
                    else if (k == "onClick") Bind(go, v);
                    else SetField(go, k, v, get);
                }
            }
            return root;
        }

        static Vector3 Vec(string v)
        {
            float[] f = v.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            return new Vector3(f[0], f[1], f[2]);
        }

        static void Bind(GameObject go, string v)
        {
            Match m = Regex.Match(v, @"^(\w+)\.(\w+)(?:\((.*)\))?$");
            Type type = FindType(m.Groups[1].Value);
            Component target = null;
            for (Transform t = go.transform; target == null && t != null; t = t.parent)
                target = t.gameObject.components.FirstOrDefault(c => type.IsInstanceOfType(c));
            if (target == null) throw new Exception("prefab: no " + type.Name + " above " + go.name);
            UI.Button.PersistentCall call = new UI.Button.PersistentCall { target = target, method = m.Groups[2].Value };
            if (m.Groups[3].Success) call.arg = m.Groups[3].Value;
            go.GetComponent<UI.Button>().onClick.persistent.Add(call);
        }

        static void SetField(GameObject go, string k, string v, Func<string, GameObject> get)
        {
            string typeName = k.Contains(".") ? k.Substring(0, k.IndexOf('.')) : null;
            string field = k.Substring(k.IndexOf('.') + 1);
            foreach (Component c in go.components)
            {
                if (typeName != null && c.GetType().Name != typeName) continue;
                FieldInfo f = c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f == null) continue;
                Type ft = f.FieldType;
                if (ft.IsArray)
                {
                    string[] parts = v.Split(',');
                    Array a = Array.CreateInstance(ft.GetElementType(), parts.Length);
                    for (int i = 0; i < parts.Length; i++) a.SetValue(Ref(get(parts[i]), ft.GetElementType()), i);
                    f.SetValue(c, a);
                }
                else if (typeof(Object).IsAssignableFrom(ft)) f.SetValue(c, Ref(get(v), ft));
                else f.SetValue(c, Convert.ChangeType(v, ft, CultureInfo.InvariantCulture));
                return;
            }
            throw new Exception("prefab: no field " + k + " on " + go.name);
        }

        static Object Ref(GameObject go, Type t)
        {
            if (t == typeof(GameObject)) return go;
            return go.components.FirstOrDefault(c => t.IsInstanceOfType(c));
        }
    }
}
