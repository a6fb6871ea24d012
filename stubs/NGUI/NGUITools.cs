// NGUI replacement: NGUITools.AddChild, ByteReader.ReadCSV and BetterList, written from the
// game's calls.
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class NGUITools
{
	/// <summary>A new empty child at the parent's origin.</summary>
	public static GameObject AddChild(GameObject parent)
	{
		var go = new GameObject();
		Place(parent, go);
		return go;
	}

	/// <summary>A clone of the prefab under the parent, at its origin with scale one.</summary>
	public static GameObject AddChild(this GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab, parent != null ? parent.transform : null);
		Place(parent, go);
		return go;
	}

	/// <summary>A new child carrying a T.</summary>
	public static T AddChild<T>(GameObject parent) where T : Component
	{
		GameObject go = AddChild(parent);
		go.name = typeof(T).Name;
		return go.AddComponent<T>();
	}

	static void Place(GameObject parent, GameObject go)
	{
		if (parent != null && go.transform.parent != parent.transform) go.transform.SetParent(parent.transform, false);
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
	}
}

/// <summary>A growing list read through size and an indexer.</summary>
public class BetterList<T> : IEnumerable<T>
{
	readonly List<T> items = new List<T>();

	public int size => items.Count;
	public T this[int i] { get { return items[i]; } set { items[i] = value; } }
	public void Add(T item) { items.Add(item); }
	public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
	IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
}

/// <summary>Reads text (UTF-8) line by line as CSV.</summary>
public class ByteReader
{
	readonly string mText;
	int mPos;

	public ByteReader(byte[] bytes)
	{
		mText = bytes != null ? Encoding.UTF8.GetString(bytes) : "";
		if (mText.Length > 0 && mText[0] == '\uFEFF') mPos = 1;
	}

	public ByteReader(TextAsset asset) : this(asset.bytes) { }

	/// <summary>The cells of the next line, null at the end. A cell in double quotes may hold
	/// commas, line breaks and doubled quotes ("") standing for one quote.</summary>
	public BetterList<string> ReadCSV()
	{
		if (mPos >= mText.Length) return null;
		var cells = new BetterList<string>();
		var cell = new StringBuilder();
		bool quoted = false, cellStart = true;
		while (mPos < mText.Length)
		{
			char c = mText[mPos++];
			if (quoted)
			{
				if (c != '"') cell.Append(c);
				else if (mPos < mText.Length && mText[mPos] == '"') { cell.Append('"'); mPos++; }
				else quoted = false;
				continue;
			}
			if (c == '"' && cellStart) { quoted = true; cellStart = false; continue; }
			if (c == ',') { cells.Add(cell.ToString()); cell.Clear(); cellStart = true; continue; }
			if (c == '\n') break;
			if (c == '\r') { if (mPos < mText.Length && mText[mPos] == '\n') mPos++; break; }
			cell.Append(c);
			cellStart = false;
		}
		cells.Add(cell.ToString());
		return cells;
	}
}
