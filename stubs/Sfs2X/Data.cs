// Stand-in for the SmartFox client library (Sfs2X.Entities.Data): SFSObject / SFSArray, typed containers (the stored value keeps the type it was put with).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using Sfs2X.Util;

namespace Sfs2X.Entities.Data;

public interface ISFSObject
{
	bool ContainsKey(string key);
	string[] GetKeys();
	bool GetBool(string key);
	int GetInt(string key);
	long GetLong(string key);
	float GetFloat(string key);
	double GetDouble(string key);
	string GetUtfString(string key);
	int[] GetIntArray(string key);
	string[] GetUtfStringArray(string key);
	ByteArray GetByteArray(string key);
	ISFSObject GetSFSObject(string key);
	ISFSArray GetSFSArray(string key);
	void PutBool(string key, bool value);
	void PutInt(string key, int value);
	void PutLong(string key, long value);
	void PutDouble(string key, double value);
	void PutUtfString(string key, string value);
}

public interface ISFSArray : ICollection
{
	int Size();
	ISFSObject GetSFSObject(int index);
	string GetUtfString(int index);
}

// Getters are lenient on numbers (the data may come from JSON); a missing key gives the type's default.
public class SFSObject : ISFSObject
{
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
	readonly Dictionary<string, object> data = new Dictionary<string, object>();

	object Get(string key) => data.TryGetValue(key, out object value) ? value : null;

	IEnumerable<object> Items(string key) => Get(key) switch
	{
		SFSArray a => a.items,
		Array a => a.Cast<object>(),
		_ => null
	};

	internal static string Str(object value) => value == null ? null : Convert.ToString(value, Inv);

	public bool ContainsKey(string key) => data.ContainsKey(key);
	public string[] GetKeys() => data.Keys.ToArray();
	public bool GetBool(string key) => Convert.ToBoolean(Get(key), Inv);
	public int GetInt(string key) => Convert.ToInt32(Get(key), Inv);
	public long GetLong(string key) => Convert.ToInt64(Get(key), Inv);
	public float GetFloat(string key) => Convert.ToSingle(Get(key), Inv);
	public double GetDouble(string key) => Convert.ToDouble(Get(key), Inv);
	public string GetUtfString(string key) => Str(Get(key));
	public int[] GetIntArray(string key) => Get(key) as int[] ?? Items(key)?.Select(v => Convert.ToInt32(v, Inv)).ToArray();
	public string[] GetUtfStringArray(string key) => Get(key) as string[] ?? Items(key)?.Select(Str).ToArray();
	public ISFSObject GetSFSObject(string key) => Get(key) as ISFSObject;
	public ISFSArray GetSFSArray(string key) => Get(key) as ISFSArray ?? (Items(key) is IEnumerable<object> items ? new SFSArray(items) : null);

	// Also takes a base64 string or an array of numbers (as JSON data holds bytes).
	public ByteArray GetByteArray(string key) => Get(key) switch
	{
		ByteArray b => b,
		string s => new ByteArray(Convert.FromBase64String(s)),
		_ => Items(key) is IEnumerable<object> items ? new ByteArray(items.Select(v => Convert.ToByte(v, Inv)).ToArray()) : null
	};

	public void PutBool(string key, bool value) => data[key] = value;
	public void PutInt(string key, int value) => data[key] = value;
	public void PutLong(string key, long value) => data[key] = value;
	public void PutDouble(string key, double value) => data[key] = value;
	public void PutUtfString(string key, string value) => data[key] = value;

	// Host side: JSON object -> SFSObject, array -> int[] / string[] when all items are, else SFSArray; integers -> int (long if larger), other numbers -> double.
	public static SFSObject NewFromJsonData(string json)
	{
		using JsonDocument doc = JsonDocument.Parse(json);
		return (SFSObject)FromJson(doc.RootElement);
	}

	static object FromJson(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				SFSObject o = new SFSObject();
				foreach (JsonProperty p in e.EnumerateObject())
					o.data[p.Name] = FromJson(p.Value);
				return o;
			case JsonValueKind.Array:
				object[] items = e.EnumerateArray().Select(FromJson).ToArray();
				if (items.All(v => v is int))
					return items.Cast<int>().ToArray();
				if (items.All(v => v is string))
					return items.Cast<string>().ToArray();
				return new SFSArray(items);
			case JsonValueKind.String:
				return e.GetString();
			case JsonValueKind.Number:
				return e.TryGetInt32(out int i) ? i : e.TryGetInt64(out long l) ? (object)l : e.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
		}
	}

	// Host side, for printing and tests.
	public string ToJson() => JsonSerializer.Serialize(Plain(this));

	static object Plain(object value) => value switch
	{
		SFSObject o => o.data.ToDictionary(p => p.Key, p => Plain(p.Value)),
		SFSArray a => a.items.Select(Plain).ToList(),
		ByteArray b => b.Bytes,
		_ => value
	};
}

public class SFSArray : ISFSArray
{
	internal readonly List<object> items;

	public SFSArray() => items = new List<object>();
	internal SFSArray(IEnumerable<object> values) => items = new List<object>(values);

	public int Count => items.Count;
	public int Size() => items.Count;
	public ISFSObject GetSFSObject(int index) => items[index] as ISFSObject;
	public string GetUtfString(int index) => SFSObject.Str(items[index]);
	public IEnumerator GetEnumerator() => items.GetEnumerator();
	public bool IsSynchronized => false;
	public object SyncRoot => items;
	public void CopyTo(Array array, int index) => ((ICollection)items).CopyTo(array, index);
}
