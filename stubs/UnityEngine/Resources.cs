// Stand-in for UnityEngine.Resources and TextAsset (Unity engine): loads the plain view files (the format LoadView describes)
// under Engine.ResourcesPath as prefab GameObjects, any other file as a TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		string m_Text;
		byte[] m_Bytes;
		internal TextAsset(byte[] bytes) { m_Bytes = bytes; m_Text = System.Text.Encoding.UTF8.GetString(bytes); }
		public string text { get { return m_Text; } }
		public override string ToString() { return m_Text; }
	}

	public static class Resources
	{
		static Dictionary<string, List<GameObject>> views = new Dictionary<string, List<GameObject>>();
		static Dictionary<string, Type> types = new Dictionary<string, Type>();

		internal static void Clear() { views.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		/// <summary>
		/// Only TextAsset paths reach files other than view files. Any other type is looked for in
		/// a view file's first root. So a path for a Texture2D or Sprite gives null here, where
		/// Unity would load the asset.
		/// </summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			Type t = systemTypeInstance;
			string name = Path.GetFileName(path);
			if (t == typeof(TextAsset))
			{
				string dir = Path.GetDirectoryName(Path.Combine(Engine.ResourcesPath, path));
				// Any file whose name is name.* counts here, whatever its extension. Unity makes
				// TextAssets only from its text-like file types.
				string file = Directory.Exists(dir) ? Directory.GetFiles(dir, name + ".*").FirstOrDefault() : null;
				return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = name };
			}
			List<GameObject> roots = LoadView(path);
			if (roots == null || roots.Count == 0) return null;
			if (typeof(Component).IsAssignableFrom(t)) return roots[0].GetComponent(t);
			return t.IsInstanceOfType(roots[0]) ? roots[0] : null;
		}


		// Parses <ResourcesPath>/<path>.txt: one object a line, two spaces per level, "Name: Component, Component";
		// ".Field = path" sets that field of the enclosing object's component (a view path for GameObject fields; a list
		// of them, split by commas, for an array); ".tag = t" its tag.
		internal static List<GameObject> LoadView(string path)
		{
			List<GameObject> roots;
			if (views.TryGetValue(path, out roots)) return roots;
			string file = Path.Combine(Engine.ResourcesPath, path + ".txt");
			if (!File.Exists(file)) return null;
			roots = new List<GameObject>();
			views[path] = roots;
			List<KeyValuePair<int, GameObject>> stack = new List<KeyValuePair<int, GameObject>>();
			List<string[]> fields = new List<string[]>();
			List<GameObject> owners = new List<GameObject>();
			foreach (string raw in File.ReadAllLines(file))
			{
				string line = raw.TrimEnd();
				string content = line.Trim();
				if (content.Length == 0 || content.StartsWith("#")) continue;
				int level = (line.Length - line.TrimStart(' ').Length) / 2;
				while (stack.Count > 0 && stack[stack.Count - 1].Key >= level) stack.RemoveAt(stack.Count - 1);
				GameObject parent = stack.Count > 0 ? stack[stack.Count - 1].Value : null;
				if (content.StartsWith("."))
				{
					int eq = content.IndexOf('=');
					fields.Add(new[] { content.Substring(1, eq - 1).Trim(), content.Substring(eq + 1).Trim() });
					owners.Add(parent);
					continue;
				}
				int colon = content.IndexOf(':');
				GameObject go = new GameObject(colon < 0 ? content : content.Substring(0, colon).Trim(), false);
				if (parent == null) roots.Add(go); else go.transform.SetParent(parent.transform, false);
				if (colon >= 0)
					foreach (string comp in content.Substring(colon + 1).Split(',').Select(s => s.Trim()).Where(s => s.Length > 0))
					{
						Type type = FindType(comp);
						if (type == null) Debug.LogError("The referenced script (" + comp + ") on this Behaviour is missing! (" + path + ")");
						else go.AddComponent(type);
					}
				stack.Add(new KeyValuePair<int, GameObject>(level, go));
			}
			for (int i = 0; i < fields.Count; i++) SetField(owners[i], fields[i][0], fields[i][1], path);
			return roots;
		}

		static void SetField(GameObject owner, string field, string value, string path)
		{
			if (field == "tag") { owner.tag = value; return; }
			foreach (Component c in owner == null ? new List<Component>() : owner.components)
				for (Type t = c.GetType(); t != null; t = t.BaseType)
				{
					FieldInfo f = t.GetField(field, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
					if (f == null) continue;
					Type ft = f.FieldType;
					object v = ft.IsArray ? null : Value(owner, ft, value);
					if (ft.IsArray)
					{
						string[] items = value.Split(',');
						Array array = Array.CreateInstance(ft.GetElementType(), items.Length);
						for (int i = 0; i < items.Length; i++) array.SetValue(Value(owner, ft.GetElementType(), items[i].Trim()), i);
						v = array;
					}
					f.SetValue(c, v);
					return;
				}
			Debug.LogError("No field '" + field + "' on the components of " + (owner == null ? "?" : owner.name) + " (" + path + ")");
		}

		// A field's value from its text: "./Child" is an object of the view, a path another view
		static object Value(GameObject owner, Type ft, string value)
		{
			Transform child = value.StartsWith("./") ? owner.transform.Find(value.Substring(2)) : null;
			if (child != null) return ft == typeof(GameObject) ? (object)child.gameObject : child.GetComponent(ft);
			if (ft == typeof(GameObject)) return Load<GameObject>(value);
			if (typeof(Object).IsAssignableFrom(ft)) return Load(value, ft);
			if (ft.IsEnum) return Enum.Parse(ft, value);
			return Convert.ChangeType(value, ft, System.Globalization.CultureInfo.InvariantCulture);
		}

		// Component types by class name (or full name) across the loaded assemblies; the game's own win over stand-ins.
		internal static Type FindType(string name)
		{
			Type found;
			if (types.TryGetValue(name, out found)) return found;
			for (int pass = 0; pass < 2 && found == null; pass++)
			{
				if (pass == 1) LoadReferences();
				List<Type> all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(Types)
					.Where(t => (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t)).ToList();
				found = all.FirstOrDefault(t => t.Assembly != typeof(Object).Assembly) ?? all.FirstOrDefault();
			}
			if (found != null) types[name] = found;
			return found;
		}

		static IEnumerable<Type> Types(Assembly a)
		{
			try { return a.GetTypes(); }
			catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
		}

		static void LoadReferences()
		{
			HashSet<string> loaded = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
			foreach (string dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
			{
				string n = Path.GetFileNameWithoutExtension(dll);
				if (loaded.Contains(n) || n.StartsWith("System") || n.StartsWith("Microsoft") || n.StartsWith("xunit") || n.StartsWith("Newtonsoft")) continue;
				try { Assembly.Load(new AssemblyName(n)); } catch (Exception) { }
			}
		}
	}
}
