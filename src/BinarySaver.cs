using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/// <summary>
/// Writes an object graph to a file with BinaryFormatter and reads it back.
/// </summary>
public static class BinarySaver
{
	public static void Save(object data, string fileName)
	{
		using (FileStream stream = File.Create(fileName))
		{
			new BinaryFormatter().Serialize(stream, data);
		}
	}

	/// <summary>
	/// Null when the file is missing or cannot be read.
	/// </summary>
	public static object Load(string fileName)
	{
		if (!File.Exists(fileName))
		{
			return null;
		}
		try
		{
			using (FileStream stream = File.OpenRead(fileName))
			{
				return new BinaryFormatter().Deserialize(stream);
			}
		}
		catch (Exception e)
		{
			Debug.LogWarning("BinarySaver: cannot read " + fileName + ": " + e.Message);
			return null;
		}
	}
}
