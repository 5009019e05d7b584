/*
 * Holds a user's named properties and inventory items and saves them as JSON under the persistent
 * data path. PropertyContainer stores values as objects and converts them when they are read. Its
 * Properties view turns them into name, type and value strings for the file, and back again, which
 * is how Load restores them. SetSaveFile writes save bytes obtained elsewhere and loads them;
 * GetSaveFile returns the raw file bytes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

/// <summary>
/// Named values (int, float, bool or string) kept by a user or an inventory item.
/// </summary>
public class PropertyContainer
{
    Dictionary<string, object> m_properties = new Dictionary<string, object>();

    /// <summary>
    /// Adding an existing name overwrites it, and the value's stored type can change with it.
    /// </summary>
    public void AddProperty(string name, int value) { m_properties[name] = value; }
    public void AddProperty(string name, float value) { m_properties[name] = value; }
    public void AddProperty(string name, bool value) { m_properties[name] = value; }
    public void AddProperty(string name, string value) { m_properties[name] = value; }

    public bool ContainsProperty(string name)
    {
        return m_properties.ContainsKey(name);
    }

    public void GetProperty(string name, out int value) { value = ReadProperty(name, 0); }
    public void GetProperty(string name, out float value) { value = ReadProperty(name, 0f); }
    public void GetProperty(string name, out bool value) { value = ReadProperty(name, false); }
    public void GetProperty(string name, out string value) { value = ReadProperty(name, string.Empty); }

    T ReadProperty<T>(string name, T defaultValue)
    {
        object stored;
        if (!m_properties.TryGetValue(name, out stored))
            return defaultValue;

        // A missing name gives the default. A stored value is converted on read: a stored int 1
        // read as bool gives true, and a stored string "2.5" read as float gives 2.5.
        return (T)Convert.ChangeType(stored, typeof(T), CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The properties as they are written in the save file: name, type and value.
    /// </summary>
    public List<SavedProperty> Properties
    {
        get
        {
            List<SavedProperty> saved = new List<SavedProperty>();
            foreach (KeyValuePair<string, object> property in m_properties)
            {
                // The type is written as its full CLR name, such as System.Int32, so the setter's
                // Type.GetType can resolve it. Values are written in invariant form: 2.5f becomes
                // "2.5" and true becomes "True".
                saved.Add(new SavedProperty { Name = property.Key, Type = property.Value.GetType().FullName, Value = Convert.ToString(property.Value, CultureInfo.InvariantCulture) });
            }
            return saved;
        }
        set
        {
            // Assigning replaces every property; it does not merge with the existing ones.
            m_properties.Clear();
            foreach (SavedProperty property in value)
            {
                m_properties[property.Name] = Convert.ChangeType(property.Value, Type.GetType(property.Type), CultureInfo.InvariantCulture);
            }
        }
    }
}

public class SavedProperty
{
    public string Name { get; set; }
    public string Type { get; set; }
    public string Value { get; set; }
}

public class Inventory : PropertyContainer
{
    public int ID;
    public string Name;
    public int Quantity;
}

public class User : PropertyContainer
{
    /// <summary>
    /// IncludeFields makes the serializer read and write public fields such as InventoryList, ID,
    /// Name and Quantity, which it skips by default.
    /// </summary>
    static JsonSerializerOptions m_jsonOptions = new JsonSerializerOptions { IncludeFields = true };

    public List<Inventory> InventoryList = new List<Inventory>();

    /// <summary>
    /// Adds an inventory item; an item with the same ID is replaced.
    /// </summary>
    public void AddInventory(Inventory inventory)
    {
        // Items match by ID alone; a replaced item keeps its position in the list.
        int index = InventoryList.FindIndex(item => item.ID == inventory.ID);
        if (index >= 0)
            InventoryList[index] = inventory;
        else
            InventoryList.Add(inventory);
    }

    public void RemoveInventory(Inventory inventory)
    {
        // Inventory has no Equals of its own, so only this exact object is removed; another item
        // with the same ID stays.
        InventoryList.Remove(inventory);
    }

    string SavePath(string name)
    {
        return Path.Combine(Application.persistentDataPath, name);
    }

    public bool isSaveFileExists(string name)
    {
        return File.Exists(SavePath(name));
    }

    public void Save(string name)
    {
        File.WriteAllText(SavePath(name), JsonSerializer.Serialize(this, m_jsonOptions));
    }

    public void Load(string name)
    {
        User saved = JsonSerializer.Deserialize<User>(File.ReadAllText(SavePath(name)), m_jsonOptions);
        // Copies the loaded data into this object instead of swapping the object itself, so
        // existing references to the user see the loaded save.
        Properties = saved.Properties;
        InventoryList = saved.InventoryList;
    }

    public byte[] GetSaveFile(string name)
    {
        return File.ReadAllBytes(SavePath(name));
    }

    /// <summary>
    /// Writes the given save file, loads it and then calls onFinish.
    /// </summary>
    public void SetSaveFile(string name, byte[] data, Action onFinish)
    {
        File.WriteAllBytes(SavePath(name), data);
        // The file is written before loading so that Load reads the new data; onFinish runs only
        // after the load.
        Load(name);
        onFinish();
    }
}
