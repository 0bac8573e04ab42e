using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Saved values, kept through PlayerPrefs so Save() makes them survive a restart. Slot -1 is the
/// one shared save. Missing keys read 0 or false. Every key written is listed, so DeleteAllSaves
/// can remove them all.
/// </summary>
public static class SaveSystem
{
	private const string keyListName = "SaveSystem.keys";
	
	private static string SlotKey(string key, int slot)
	{
		return "SaveSystem." + slot + "." + key;
	}
	
	private static string WriteKey(string key, int slot)
	{
		string fullKey = SlotKey(key, slot);
		string keyList = PlayerPrefs.GetString(keyListName, "");
		if (Array.IndexOf(keyList.Split('\n'), fullKey) < 0) {
			PlayerPrefs.SetString(keyListName, keyList + fullKey + "\n");
		}
		return fullKey;
	}
	
	public static int GetInt(string key, int slot = -1)
	{
		return PlayerPrefs.GetInt(SlotKey(key, slot), 0);
	}
	
	public static void SetInt(string key, int value, int slot = -1)
	{
		PlayerPrefs.SetInt(WriteKey(key, slot), value);
	}
	
	public static float GetFloat(string key, int slot = -1)
	{
		return PlayerPrefs.GetFloat(SlotKey(key, slot), 0f);
	}
	
	public static void SetFloat(string key, float value, int slot = -1)
	{
		PlayerPrefs.SetFloat(WriteKey(key, slot), value);
	}
	
	/// <summary>
	/// Doubles are kept as round-trip text, since PlayerPrefs holds only floats.
	/// </summary>
	public static double GetDouble(string key, int slot = -1)
	{
		string text = PlayerPrefs.GetString(SlotKey(key, slot), "");
		return text == "" ? 0.0 : double.Parse(text, CultureInfo.InvariantCulture);
	}
	
	public static void SetDouble(string key, double value, int slot = -1)
	{
		PlayerPrefs.SetString(WriteKey(key, slot), value.ToString("R", CultureInfo.InvariantCulture));
	}
	
	public static bool GetBool(string key, int slot = -1)
	{
		return GetInt(key, slot) != 0;
	}
	
	public static void SetBool(string key, bool value, int slot = -1)
	{
		SetInt(key, value ? 1 : 0, slot);
	}
	
	public static void Save()
	{
		PlayerPrefs.Save();
	}
	
	public static void DeleteAllSaves()
	{
		foreach (string fullKey in PlayerPrefs.GetString(keyListName, "").Split('\n')) {
			if (fullKey != "") {
				PlayerPrefs.DeleteKey(fullKey);
			}
		}
		PlayerPrefs.DeleteKey(keyListName);
	}
}
