// Part of the UnityEngine stand-in: what Object.Instantiate does in Unity. Clones a GameObject tree with its
// components and their serialized fields (public or [SerializeField]); references into the tree go to the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	static class Cloner
	{
		static readonly object Skip = new object();

		internal static Object Instantiate(Object original, Transform parent, bool cloneSuffix)
		{
			GameObject source = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (source == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, new Dictionary<Object, Object>(), typeof(Object), 0);
				copy.name = original.name + (cloneSuffix ? "(Clone)" : "");
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject root = CloneTree(source, map);
			foreach (KeyValuePair<Object, Object> pair in map.ToList())
				if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map, typeof(Component), 0);
			if (cloneSuffix) root.name = source.name + "(Clone)";
			if (parent != null) root.transform.SetParent(parent, false);
			if (parent == null || parent.gameObject.inScene) Engine.Spawn(root);
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name, false);
			go.tag = source.tag;
			go.layer = source.layer;
			if (!source.activeSelf) go.SetActive(false);
			map[source] = go;
			foreach (Component c in source.components)
			{
				Component copy;
				if (c is Transform)
				{
					if (c.GetType() != typeof(Transform)) go.ReplaceTransform((Transform)Activator.CreateInstance(c.GetType(), true));
					copy = go.transform;
				}
				else
				{
					copy = (Component)Activator.CreateInstance(c.GetType(), true);
					go.Attach(copy);
				}
				map[c] = copy;
			}
			foreach (Transform child in source.transform.children)
			{
				Transform t = CloneTree(child.gameObject, map).transform;
				t.m_Parent = go.transform;
				go.transform.children.Add(t);
			}
			return go;
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, Type stop, int depth)
		{
			Assembly stubs = typeof(Object).Assembly;
			for (Type t = src.GetType(); t != null && t != stop && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || f.IsLiteral) continue;
					// Private fields of the stubs' own types are copied even without
					// [SerializeField]; Unity copies only serialized fields.
					if (!f.IsPublic && t.Assembly != stubs && !f.IsDefined(typeof(SerializeField), false)) continue;
					object v = Copy(f.GetValue(src), f.FieldType, map, depth);
					if (v != Skip) f.SetValue(dst, v);
				}
		}

		static object Copy(object v, Type type, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			if (type.IsValueType || v is string) return v;
			Object o = v as Object;
			if (o != null) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			if (v is Delegate || depth > 7) return Skip;
			Type t = v.GetType();
			if (t.IsArray)
			{
				Array a = (Array)v, c = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					object e = Copy(a.GetValue(i), t.GetElementType(), map, depth + 1);
					if (e != Skip) c.SetValue(e, i);
				}
				return c;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList l = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v)
				{
					object x = Copy(e, t.GetGenericArguments()[0], map, depth + 1);
					l.Add(x == Skip ? null : x);
				}
				return l;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System"))
			{
				object c = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
				CopyFields(v, c, map, typeof(object), depth + 1);
				return c;
			}
			return Skip;
		}
	}
}
