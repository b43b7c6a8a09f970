/*
 * Turns an object graph into a JSON tree and back, with Write and Read testing the same cases in
 * the same order: null, string, scalar, collection, plain object. Plain objects carry "$type" so
 * that Read can rebuild their concrete class, while everything else is read by its declared type.
 * Save and Load add the file I/O, logging any exception and returning false or null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using UnityEngine;

/// <summary>
/// Writes a whole object graph to a file and reads it back, as binary serialization does: every
/// instance field, public or private, except [NonSerialized] ones and engine objects; lists, arrays
/// and dictionaries inside. The file holds JSON, each object tagged with its type.
/// </summary>
public static class SaveLoadSerializableFile
{
	/// <summary>
	/// DeclaredOnly makes each GetFields call return one class's own fields, so the base-type loops
	/// visit every inherited field once.
	/// </summary>
	const BindingFlags kFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	public static bool Save(object data, string filePath)
	{
		try
		{
			File.WriteAllText(filePath, Write(data).ToJsonString());
			return true;
		}
		catch (Exception e)
		{
			Debug.LogException(e);
			return false;
		}
	}

	/// <summary>
	/// Null when there is no file or it cannot be read.
	/// </summary>
	public static object Load(string filePath)
	{
		if (!File.Exists(filePath))
		{
			return null;
		}
		try
		{
			return Read(JsonNode.Parse(File.ReadAllText(filePath)), typeof(object));
		}
		catch (Exception e)
		{
			Debug.LogException(e);
			return null;
		}
	}

	static bool IsValue(Type t)
	{
		return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal);
	}

	static JsonNode Write(object o)
	{
		if (o == null || o is UnityEngine.Object)
		{
			return null;
		}
		Type t = o.GetType();
		if (t == typeof(string))
		{
			return JsonValue.Create((string)o);
		}
		if (IsValue(t))
		{
			// Enums are stored as their underlying integer, so ProductType.Coin is written as "1",
			// and the invariant culture keeps 1.5 from becoming "1,5".
			return JsonValue.Create(Convert.ToString(t.IsEnum ? Convert.ChangeType(o, Enum.GetUnderlyingType(t)) : o, CultureInfo.InvariantCulture));
		}
		JsonArray items = new JsonArray();
		if (o is IDictionary)
		{
			foreach (DictionaryEntry e in (IDictionary)o)
			{
				// Each entry becomes a two-item array of key and value, so keys need not be
				// strings.
				items.Add(new JsonArray(Write(e.Key), Write(e.Value)));
			}
			return items;
		}
		if (o is IList)
		{
			foreach (object x in (IList)o)
			{
				items.Add(Write(x));
			}
			return items;
		}
		JsonObject obj = new JsonObject();
		obj["$type"] = t.AssemblyQualifiedName;
		for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
		{
			foreach (FieldInfo f in b.GetFields(kFields))
			{
				if (!f.IsNotSerialized)
				{
					// Keys carry the declaring class name, so a private field x in both a base
					// class A and its subclass B is kept apart as "A.x" and "B.x".
					obj[b.Name + "." + f.Name] = Write(f.GetValue(o));
				}
			}
		}
		return obj;
	}

	static object Read(JsonNode n, Type type)
	{
		if (n == null)
		{
			return null;
		}
		if (type == typeof(string))
		{
			return (string)n;
		}
		if (IsValue(type))
		{
			string s = (string)n;
			return type.IsEnum ? Enum.ToObject(type, long.Parse(s, CultureInfo.InvariantCulture)) : Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
		}
		if (n is JsonArray)
		{
			JsonArray items = (JsonArray)n;
			if (type.IsArray)
			{
				Array a = Array.CreateInstance(type.GetElementType(), items.Count);
				for (int i = 0; i < items.Count; i++)
				{
					a.SetValue(Read(items[i], type.GetElementType()), i);
				}
				return a;
			}
			// The collection is built with its parameterless constructor and filled using its
			// generic arguments: key and value for a dictionary, element for a list.
			object c = Activator.CreateInstance(type);
			Type[] args = type.GetGenericArguments();
			foreach (JsonNode x in items)
			{
				if (c is IDictionary)
				{
					((IDictionary)c)[Read(x[0], args[0])] = Read(x[1], args[1]);
				}
				else
				{
					((IList)c).Add(Read(x, args[0]));
				}
			}
			return c;
		}
		Type real = Type.GetType((string)n["$type"], true);
		// No constructor or field initializer runs, so fields absent from the JSON keep default
		// values, not those declared in the class.
		object o = RuntimeHelpers.GetUninitializedObject(real);
		for (Type b = real; b != null && b != typeof(object); b = b.BaseType)
		{
			foreach (FieldInfo f in b.GetFields(kFields))
			{
				JsonNode v;
				if (!f.IsNotSerialized && ((JsonObject)n).TryGetPropertyValue(b.Name + "." + f.Name, out v))
				{
					f.SetValue(o, Read(v, f.FieldType));
				}
			}
		}
		return o;
	}
}
