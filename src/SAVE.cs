using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text.Json;

/// <summary>
/// The key/value store behind Client. Its string form is the pairs as JSON, GZip-compressed and
/// Base64-encoded; the file under Application.persistentDataPath holds that same string.
/// </summary>
public class SAVE
{
	public Hashtable hashTable = new Hashtable();

	string path;

	/// <summary>
	/// Loads the local file; a missing file is an empty save.
	/// </summary>
	public SAVE(string fileName)
	{
		path = Path.Combine(Application.persistentDataPath, fileName);
		if (File.Exists(path))
		{
			Read(File.ReadAllText(path));
		}
	}

	/// <summary>
	/// Loads from a data string (as SaveAndGetData gives); Save then writes it under fileName.
	/// </summary>
	public SAVE(string fileName, string encryptedCompressed)
	{
		path = Path.Combine(Application.persistentDataPath, fileName);
		Read(encryptedCompressed);
	}

	public string GetString(string key)
	{
		return (string)hashTable[key];
	}

	public void SetString(string key, string value)
	{
		hashTable[key] = value;
	}

	public void DeleteAll()
	{
		hashTable.Clear();
	}

	public void Save()
	{
		SaveAndGetData();
	}

	public string SaveAndGetData()
	{
		string data = GetData();
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, data);
		return data;
	}

	public string GetSavedData()
	{
		return File.Exists(path) ? File.ReadAllText(path) : null;
	}

	string GetData()
	{
		Dictionary<string, string> pairs = new Dictionary<string, string>();
		foreach (DictionaryEntry entry in hashTable)
		{
			pairs[(string)entry.Key] = (string)entry.Value;
		}
		MemoryStream output = new MemoryStream();
		using (GZipStream zip = new GZipStream(output, CompressionMode.Compress))
		{
			JsonSerializer.Serialize(zip, pairs);
		}
		return Convert.ToBase64String(output.ToArray());
	}

	void Read(string data)
	{
		using (GZipStream zip = new GZipStream(new MemoryStream(Convert.FromBase64String(data)), CompressionMode.Decompress))
		{
			foreach (KeyValuePair<string, string> pair in JsonSerializer.Deserialize<Dictionary<string, string>>(zip))
			{
				hashTable[pair.Key] = pair.Value;
			}
		}
	}
}
