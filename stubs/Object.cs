// Stand-in for UnityEngine.Object, written from what the game calls: destroyed objects compare
// equal to null, Destroy takes effect at the end of the frame, and Instantiate copies a hierarchy
// with its serialized fields, pointing references into the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;

		public virtual string name { get; set; }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);

		public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

		/// <summary>
		/// Gives just the name here, unlike Unity, whose ToString also appends the object's type in
		/// parentheses.
		/// </summary>
		public override string ToString() => name;

		public static void Destroy(Object obj, float t = 0) => Engine.Destroy(obj, t);

		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj is Component c ? c.gameObject : obj as GameObject;
			if (go) go.transform.root.gameObject.keep = true;
		}

		public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, null, null);

		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, null, null);

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, position, rotation);

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, position, rotation);

		static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
		{
			// A ScriptableObject is copied shallowly here: it keeps its name and shares its arrays
			// and lists with the original. Unity instead copies serialized fields and appends
			// "(Clone)" to the name.
			if (original is ScriptableObject so) return (Object)so.MemberwiseCloneObject();
			GameObject source = original is Component comp ? comp.gameObject : (GameObject)original;
			var map = new Dictionary<object, object>();
			bool wasBuilding = Engine.building;
			Engine.building = true;
			GameObject copy;
			try
			{
				copy = CopyObjects(source, map);
				copy.name = source.name + "(Clone)";
				foreach (var pair in new List<KeyValuePair<object, object>>(map))
					if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, from.GetType(), map);
				if (position.HasValue)
				{
					copy.transform.SetParent(parent, true);
					copy.transform.position = position.Value;
					copy.transform.rotation = rotation.Value;
				}
				else copy.transform.SetParent(parent, false);
			}
			finally { Engine.building = wasBuilding; }
			Engine.Activated(copy);
			return (Object)map[original];
		}

		static GameObject CopyObjects(GameObject source, Dictionary<object, object> map)
		{
			var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.activeSelfField = source.activeSelfField;
			copy.layer = source.layer;
			copy.isStatic = source.isStatic;
			copy.tag = source.tag;
			Transform t = copy.transform, s = source.transform;
			t.localPosition = s.localPosition;
			t.localRotation = s.localRotation;
			t.localScale = s.localScale;
			if (s is RectTransform rs) ((RectTransform)t).sizeDelta = rs.sizeDelta;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				map[c] = copy.AddComponent(c.GetType());
			}
			foreach (Transform child in s.children)
			{
				GameObject childCopy = CopyObjects(child.gameObject, map);
				childCopy.transform.SetParent(t, false);
			}
			return copy;
		}

		static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
		{
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized) continue;
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					f.SetValue(to, CopyValue(f.GetValue(from), map));
				}
			}
		}

		static object CopyValue(object value, Dictionary<object, object> map)
		{
			switch (value)
			{
				case null: return null;
				case string _: return value;
				case Object o: return map.TryGetValue(o, out object mapped) ? mapped : o;
				// Unity does not serialize delegate fields, so its Instantiate does not carry them
				// over, while this stub copies them and rebinds those whose target was cloned.
				case Delegate d:
					if (d.Target != null && map.TryGetValue(d.Target, out object target))
						return Delegate.CreateDelegate(d.GetType(), target, d.Method);
					return d;
				case Array a:
					Array arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map), i);
					return arr;
				case IList list when value.GetType().IsGenericType:
					var newList = (IList)Activator.CreateInstance(value.GetType());
					foreach (object item in list) newList.Add(CopyValue(item, map));
					return newList;
			}
			Type type = value.GetType();
			if (type.IsValueType || type.GetCustomAttribute<SerializableAttribute>() == null) return value;
			object copy = Activator.CreateInstance(type, true);
			CopyFields(value, copy, type, map);
			return copy;
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();

		internal object MemberwiseCloneObject() => MemberwiseClone();
	}
}
