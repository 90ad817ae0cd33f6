/*
 * Fills a static word list from UTF-8 JSON bytes, gzipped or plain. Setup clears the list first,
 * so null, empty or unparsable input leaves it empty. GetWord finds a word by id with a linear
 * scan and returns null when none matches, and GetInstalledWords hands out the list itself.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using SimpleJSON;

public static class GameChat
{
	public enum RoomTypes
	{
		RESOURCE,
		CLAN
	}

	public class Word
	{
		public int id;
		public string key;
		public string translation;
	}

	public static List<Word> words = new List<Word>();

	// data: UTF-8 JSON array of {id, key, translation}, gzip-compressed
	public static void Setup(byte[] data)
	{
		words.Clear();
		if (data == null || data.Length == 0)
			return;

		// The standard gzip header bytes mark compressed input. The unzipped bytes replace data,
		// and any other input is parsed as it is.
		if (data.Length > 2 && data[0] == 0x1f && data[1] == 0x8b)
		{
			using (GZipStream zip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
			using (MemoryStream plain = new MemoryStream())
			{
				zip.CopyTo(plain);
				data = plain.ToArray();
			}
		}

		JSONNode list = JSON.Parse(Encoding.UTF8.GetString(data));
		// If parsing fails, the list stays empty.
		if (list == null)
			return;

		for (int i = 0; i < list.Count; i++)
		{
			Word w = new Word();
			w.id = list[i]["id"].AsInt;
			w.key = list[i]["key"].Value;
			w.translation = list[i]["translation"].Value;
			words.Add(w);
		}
	}

	public static List<Word> GetInstalledWords()
	{
		return words;
	}

	public static Word GetWord(int id)
	{
		foreach (Word w in words)
		{
			if (w.id == id)
				return w;
		}
		return null;
	}
}
