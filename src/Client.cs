/*
 * A sorted string key/value store that is persisted through a SAVE object, with one shared
 * instance held on a ClientScript object that survives scene loads. The first access to Ref
 * creates that holder and loads either the "Save" file or one of three alternate files built from
 * in-memory data, depending on the reload state of RG_AsyncMenu. Save and SaveAndGetData stamp
 * SaveVersion, wipe the SAVE and copy every entry into it. The static Get, Set and Has helpers all
 * go through Ref, so their first use triggers loading; changes stay in memory until a save method
 * runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Client : SerializableSortedStrings
{
  public Client() : base() { }

  #region Do not use below this
  public static string friendLevelData = string.Empty;
  public static string willieLevelData = string.Empty;
  public static string philLevelData = string.Empty;

  public const string BuildVersion = "1.0";

  private static ClientScript clientMono;

  internal string file;
  SAVE save = null;

  /// <summary>
  /// The client is built only when clientMono is null, which is also the case after its GameObject
  /// has been destroyed; in that case a fresh client is created and reloaded.
  /// </summary>
  public static Client Ref
  {
    get
    {
      if (clientMono == null)
      {
        clientMono = (new GameObject("_Client")).AddComponent<ClientScript>();
        clientMono.client = new Client();
        clientMono.client.Items = new List<SerializableStringEntry>();

        // An alternate file is used only when the menu exists, is not its own scene and a reload
        // is in progress; the level type picks the file name and its matching static data string,
        // and any other level type falls to the friend file.
        if (RG_AsyncMenu.Instance != null && !RG_AsyncMenu.Instance.IsOwnScene && RG_AsyncMenu.IsInReload)
        {
          switch (RG_AsyncMenu.Instance.LevelType)
          {
            case RG_AsyncMenu.eLevelType.MavisLevel:
              clientMono.client.Load("Save_Mavis", Client.willieLevelData);
              break;

            case RG_AsyncMenu.eLevelType.DracLevel:
              clientMono.client.Load("Save_Drac", Client.philLevelData);
              break;

            default:
              clientMono.client.Load("Save_Friend", Client.friendLevelData);
              break;
          }
        }
        else
        {
          clientMono.client.Load("Save");
        }

        UnityEngine.Object.DontDestroyOnLoad(clientMono.gameObject);
      }

      return clientMono.client;
    }
  }

  public void Save()
  {
    // Saving requires an earlier Load to have created the SAVE; otherwise it logs the file name
    // and contents and writes nothing.
    if (save == null)
    {
      Debug.LogError("Save is null, file name = " + file + "\n" + ToString());
      return;
    }

    this["SaveVersion"] = BuildVersion;

    // The SAVE is wiped before copying, so keys removed from memory also disappear from the saved
    // data.
    save.DeleteAll();

    foreach (var item in Items)
    {
      save.SetString(item.Key, item.Value);
    }

    save.Save();
  }

  public void Load(string fileName)
  {
    // Any in-memory entries that have not been saved are discarded here.
    Clear();

    file = fileName;

    save = new SAVE(fileName);

    foreach (string key in save.hashTable.Keys)
    {
      // Entries are added one by one, and the list is sorted once after all keys are in.
      AddFastSequential(key, save.GetString(key));
    }

    Sort();
  }

  public void Load(string fileName, string encryptedCompressed)
  {
    Clear();

    file = fileName;

    save = new SAVE(fileName, encryptedCompressed);

    foreach (string key in save.hashTable.Keys)
    {
      AddFastSequential(key, save.GetString(key));
    }

    Sort();
  }

  public void LoadAndSave(string fileName, string encryptedCompressed)
  {
    // Null or empty data leaves the store untouched; otherwise the data is loaded under fileName
    // and written out at once.
    if (!string.IsNullOrEmpty(encryptedCompressed))
    {
      this["SaveVersion"] = BuildVersion;
      Load(fileName, encryptedCompressed);

      if (save != null)
      {
        save.Save();
      }
    }
  }

  /// <summary>
  /// Works like Save but returns the data string produced by the SAVE, or null if nothing has been
  /// loaded.
  /// </summary>
  public string SaveAndGetData()
  {
    if (save == null)
    {
      Debug.LogError("Save is null, file name = " + file + "\n" + ToString());
      return null;
    }

    this["SaveVersion"] = BuildVersion;

    save.DeleteAll();

    foreach (var item in Items)
    {
      save.SetString(item.Key, item.Value);
    }

    return save.SaveAndGetData();
  }

  public string GetSavedData()
  {
    return save != null ? save.GetSavedData() : null;
  }

  #region Overloads Helpers

  /// <summary>
  /// A missing key gets its default stored as text and returned, e.g. GetInt("Coins", 5) on an
  /// empty store adds "5". That entry exists only in memory until the next save.
  /// </summary>
  public static int GetInt(string key, int defaultValue)
  {
    if (!Ref.Exists(key))
    {
      Ref.Add(key, defaultValue.ToString());
      return defaultValue;
    }

    return GetInt(key);
  }

  public static int GetInt(string key)
  {
    return Ref[key].Int();
  }

  public static void SetInt(string key, int value)
  {
    Ref[key] = value.ToString();
  }

  public static float GetFloat(string key, float defaultValue)
  {
    if (!Ref.Exists(key))
    {
      Ref.Add(key, defaultValue.ToString());
      return defaultValue;
    }

    return GetFloat(key);
  }

  public static float GetFloat(string key)
  {
    return Ref[key].Float();
  }

  public static void SetFloat(string key, float value)
  {
    Ref[key] = value.ToString();
  }

  public static bool GetBool(string key, bool defaultValue)
  {
    if (!Ref.Exists(key))
    {
      Ref.Add(key, defaultValue.ToString());
      return defaultValue;
    }

    return GetBool(key);
  }

  public static bool GetBool(string key)
  {
    return Ref[key].Bool();
  }

  public static void SetBool(string key, bool value)
  {
    Ref[key] = value.ToString();
  }

  public static string GetString(string key, string defaultValue)
  {
    if (!Ref.Exists(key))
    {
      Ref.Add(key, defaultValue);
      return defaultValue;
    }

    return GetString(key);
  }

  public static string GetString(string key)
  {
    return Ref[key];
  }

  public static void SetString(string key, string value)
  {
    Ref[key] = value;
  }

  /// <summary>
  /// Only memory is cleared; the file changes at the next Save, which wipes it and writes just
  /// SaveVersion.
  /// </summary>
  public static void DeleteAll()
  {
    Ref.Clear();
  }

  public static bool HasKey(string key)
  {
    return Ref.Exists(key);
  }

  public static bool DeleteKey(string key)
  {
    return Ref.Remove(key);
  }

  #endregion Overloads Helpers

  #endregion Do not use below this
}

public class ClientScript : MonoBehaviour
{
  public Client client;
}
