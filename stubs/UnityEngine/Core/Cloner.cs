// Stand-in for Unity's object copying (Unity is not available here): Instantiate copies a GameObject tree with every
// component and its serialized fields (public or [SerializeField]; every field of the engine's own types), and points
// references to objects inside the copied tree at their copies, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) return CloneAsset(original);
			GameObject copy = null;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			EngineLoop.Build(() =>
			{
				copy = CopyTree(source, map);
				foreach (var pair in map.ToList())
					if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
				copy.name = source.name + "(Clone)";
				if (parent != null) copy.transform.SetParent(parent, worldStays);
				if (position.HasValue) copy.transform.position = position.Value;
				if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			});
			if (original is Component) return (Object)map[original];
			return copy;
		}

		static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
		{
			var go = new GameObject(source.name);
			go.layer = source.layer; go.tag = source.tag;
			go.SetActive(source.activeSelf);
			map[source] = go;
			if (source.transform is RectTransform) go.AddComponent<RectTransform>();
			map[source.transform] = go.transform;
			foreach (Component c in source.components.Skip(1))
			{
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(nc);
				EngineLoop.ComponentAdded(nc);
				map[c] = nc;
			}
			foreach (Transform child in source.transform.children)
				CopyTree(child.gameObject, map).transform.SetParent(go.transform, false);
			return go;
		}

		// As Unity's serializer does for a new component: null strings, lists, arrays and serializable classes get a value.
		internal static void FillSerializedDefaults(object target)
		{
			if (EngineType(target.GetType())) return;
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				if (f.GetValue(target) != null) continue;
				Type t = f.FieldType;
				if (t == typeof(string)) f.SetValue(target, "");
				else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
				else if (typeof(IList).IsAssignableFrom(t) && t.IsGenericType && !t.IsAbstract) f.SetValue(target, Activator.CreateInstance(t));
				else if (t.IsClass && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
				{
					object value = Activator.CreateInstance(t);
					f.SetValue(target, value);
					FillSerializedDefaults(value);
				}
			}
		}

		static bool EngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

		static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized || f.IsDefined(typeof(CompilerGeneratedAttribute)) && !EngineType(t)) continue;
					if (EngineType(t) || f.IsPublic || f.IsDefined(typeof(SerializeField))) yield return f;
				}
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in SerializedFields(from.GetType()))
			{
				f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map));
			}
		}

		internal static object CopyValue(object value, Type declared, Dictionary<object, object> map)
		{
			if (value == null) return null;
			Type type = value.GetType();
			if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
			if (type.IsPrimitive || type.IsEnum || value is string) return value;
			// Delegates are copied here, and each part whose target is in the copied tree is
			// rebound to that target's copy; Unity does not serialize delegate fields, so in its
			// copy they keep what the constructor gave.
			if (value is Delegate d) return RebindDelegate(d, map);
			if (value is Array array)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), type.GetElementType(), map), i);
				return copy;
			}
			if (value is IList list && type.IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance(type);
				foreach (object item in list) copy.Add(CopyValue(item, type.GetGenericArguments()[0], map));
				return copy;
			}
			if (type.IsValueType && !SerializedFields(type).Any(f => !f.FieldType.IsPrimitive && !f.FieldType.IsEnum)) return value;
			// Here a field holding a class not marked Serializable becomes null in the copy, as
			// does a dictionary below; Unity skips such fields, so its copy keeps the value from
			// the field initializer or constructor.
			if (!type.IsValueType && !type.IsSerializable && !EngineType(type)) return null;
			if (type.IsValueType && type.Namespace == "UnityEngine") return value;
			if (value is IDictionary) return null;
			object clone = RuntimeHelpers.GetUninitializedObject(type);
			ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (ctor != null) clone = ctor.Invoke(null);
			CopyFields(value, clone, map);
			return clone;
		}

		static Delegate RebindDelegate(Delegate d, Dictionary<object, object> map)
		{
			Delegate result = null;
			foreach (Delegate part in d.GetInvocationList())
			{
				Delegate next = part;
				if (part.Target != null && map.TryGetValue(part.Target, out object target))
					next = Delegate.CreateDelegate(part.GetType(), target, part.Method);
				result = Delegate.Combine(result, next);
			}
			return result;
		}

		static Object CloneAsset(Object original)
		{
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var clone = (Object)Activator.CreateInstance(original.GetType(), true);
			map[original] = clone;
			CopyFields(original, clone, map);
			clone.name = original.name + "(Clone)";
			return clone;
		}
	}
}
