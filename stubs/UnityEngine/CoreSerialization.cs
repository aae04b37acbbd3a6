// Stand-in for Unity's serialization rules (which fields an inspector, Instantiate and JsonUtility keep) and for JsonUtility, handed on to Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	internal static class CoreSerialization
	{
		private const BindingFlags DECLARED = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		/// <summary>
		/// The fields that Unity serializes, base classes first: instance fields that are public or [SerializeField], not readonly nor
		/// [NonSerialized], of a serializable type. The engine's own Object, Component, Behaviour and MonoBehaviour fields are left out.
		/// </summary>
		internal static FieldInfo[] SerializedFields(Type type)
		{
			if (s_Fields.TryGetValue(type, out FieldInfo[] cached))
			{
				return cached;
			}
			var chain = new List<Type>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
			{
				chain.Insert(0, t);
			}
			var fields = new List<FieldInfo>();
			foreach (Type t in chain)
			{
				foreach (FieldInfo field in t.GetFields(DECLARED))
				{
					if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false))
					{
						continue;
					}
					if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), false))
					{
						continue;
					}
					if (IsSerializableType(field.FieldType))
					{
						fields.Add(field);
					}
				}
			}
			cached = fields.ToArray();
			s_Fields[type] = cached;
			return cached;
		}

		/// <summary>Primitives, enums, strings, Unity objects, the engine's value types, [Serializable] types and arrays or lists of these.</summary>
		internal static bool IsSerializableType(Type type)
		{
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
			{
				return true;
			}
			if (type.IsArray)
			{
				return type.GetArrayRank() == 1 && !type.GetElementType().IsArray && IsSerializableType(type.GetElementType());
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type element = type.GetGenericArguments()[0];
				return !element.IsArray && !(element.IsGenericType && element.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializableType(element);
			}
			if (typeof(Delegate).IsAssignableFrom(type))
			{
				// The engine's UnityAction stands for the persistent calls of a UnityEvent.
				return type.Assembly == typeof(Object).Assembly;
			}
			if (type.IsAbstract || type.IsInterface || type.IsGenericTypeDefinition)
			{
				return false;
			}
			if (type.Assembly == typeof(Object).Assembly && type.IsValueType)
			{
				return true;
			}
			return type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly && !typeof(IDictionary).IsAssignableFrom(type);
		}

		/// <summary>
		/// A copy of a serialized value as Instantiate makes it: references to Unity objects in <paramref name="map"/> are
		/// re-pointed to their copies, arrays and lists are new, serializable classes and structs are copied field by field.
		/// </summary>
		internal static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			switch (value)
			{
				case null:
					return null;
				case Object reference:
					return map != null && map.TryGetValue(reference, out Object copy) ? copy : reference;
				case string _:
					return value;
				case Array array:
				{
					Array result = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
					for (int i = 0; i < array.Length; i++)
					{
						result.SetValue(CopyValue(array.GetValue(i), map, depth), i);
					}
					return result;
				}
				case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
				{
					var result = (IList)Activator.CreateInstance(value.GetType());
					foreach (object item in list)
					{
						result.Add(CopyValue(item, map, depth));
					}
					return result;
				}
			}
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || depth > 10)
			{
				return value;
			}
			if (type.IsValueType)
			{
				// The boxed value is already a copy; only its reference fields need copies of their own.
				object boxed = value;
				foreach (FieldInfo field in SerializedFields(type))
				{
					if (!field.FieldType.IsPrimitive)
					{
						field.SetValue(boxed, CopyValue(field.GetValue(boxed), map, depth + 1));
					}
				}
				return boxed;
			}
			if (!type.IsDefined(typeof(SerializableAttribute), false))
			{
				// An engine class that is not marked serializable (a curve, a gradient) is shared.
				return value;
			}
			object instance = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true)
				: System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
			CopyFields(value, instance, map, depth + 1);
			return instance;
		}

		/// <summary>Copies every serialized field of <paramref name="from"/> to <paramref name="to"/> (of the same type).</summary>
		internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo field in SerializedFields(from.GetType()))
			{
				field.SetValue(to, CopyValue(field.GetValue(from), map, depth));
			}
		}
	}

	/// <summary>Newtonsoft contracts that follow Unity's rules: serialized fields only, no properties, no Unity object references.</summary>
	internal sealed class UnityContractResolver : DefaultContractResolver
	{
		internal static readonly UnityContractResolver Instance = new UnityContractResolver();

		protected override JsonContract CreateContract(Type objectType)
		{
			if (!objectType.IsPrimitive && !objectType.IsEnum && objectType != typeof(string) && !objectType.IsArray
				&& !(objectType.IsGenericType && objectType.GetGenericTypeDefinition() == typeof(List<>))
				&& Nullable.GetUnderlyingType(objectType) == null && !typeof(IDictionary).IsAssignableFrom(objectType))
			{
				return CreateObjectContract(objectType);
			}
			return base.CreateContract(objectType);
		}

		protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
		{
			var properties = new List<JsonProperty>();
			foreach (FieldInfo field in CoreSerialization.SerializedFields(type))
			{
				if (IsReference(field.FieldType))
				{
					continue;
				}
				JsonProperty property = CreateProperty(field, MemberSerialization.Fields);
				property.Readable = true;
				property.Writable = true;
				properties.Add(property);
			}
			return properties;
		}

		// Unity objects and calls are not written (Unity writes an instance id, which means nothing here).
		private static bool IsReference(Type type)
		{
			if (type.IsArray)
			{
				type = type.GetElementType();
			}
			else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				type = type.GetGenericArguments()[0];
			}
			return typeof(Object).IsAssignableFrom(type) || typeof(Delegate).IsAssignableFrom(type);
		}
	}

	public static class JsonUtility
	{
		private static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
		{
			ContractResolver = UnityContractResolver.Instance,
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
			FloatParseHandling = FloatParseHandling.Double,
			MissingMemberHandling = MissingMemberHandling.Ignore
		};

		public static string ToJson(object obj) => ToJson(obj, false);

		/// <summary>The object's public and [SerializeField] fields (of [Serializable] types) as JSON.</summary>
		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null)
			{
				return "";
			}
			return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, s_Settings);
		}

		/// <summary>A new object of the type with the fields that the JSON names; the others keep their defaults.</summary>
		public static T FromJson<T>(string json)
		{
			if (string.IsNullOrEmpty(json))
			{
				return default;
			}
			return JsonConvert.DeserializeObject<T>(json, s_Settings);
		}
	}
}
