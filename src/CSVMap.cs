using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

/// <summary>
/// Maps the lines of a csv file in Resources to objects of a type: the first line holds the field names,
/// every following line (the last empty one too) gives one object.
/// </summary>
public class CSVMap
{
    Type m_type;

    public CSVMap(Type type)
    {
        m_type = type;
    }

    public ArrayList loadCsvFromFile(string name)
    {
        string text = Resources.Load<TextAsset>(name).text;
        string[] lines = text.Replace("\r\n", "\n").Split('\n');
        string[] fieldNames = SplitLine(lines[0]);

        ArrayList objects = new ArrayList();
        for (int i = 1; i < lines.Length; i++)
        {
            string[] cells = SplitLine(lines[i]);
            object obj = Activator.CreateInstance(m_type);
            for (int f = 0; f < fieldNames.Length; f++)
            {
                SetField(obj, m_type.GetField(fieldNames[f]), f < cells.Length ? cells[f] : string.Empty);
            }
            objects.Add(obj);
        }
        return objects;
    }

    void SetField(object obj, FieldInfo field, string cell)
    {
        if (field.FieldType == typeof(int))
            field.SetValue(obj, cell == string.Empty ? 0 : int.Parse(cell, CultureInfo.InvariantCulture));
        else if (field.FieldType == typeof(float))
            field.SetValue(obj, cell == string.Empty ? 0f : float.Parse(cell, CultureInfo.InvariantCulture));
        else if (field.FieldType == typeof(string[]))
            field.SetValue(obj, cell == string.Empty ? new string[0] : cell.Split('|'));
        else
            field.SetValue(obj, cell);
    }

    /// <summary>
    /// Splits a line on commas; a cell in double quotes may hold commas, and "" inside it is a quote.
    /// </summary>
    static string[] SplitLine(string line)
    {
        List<string> cells = new List<string>();
        StringBuilder cell = new StringBuilder();
        bool quoted = false;

        for (int i = 0; i < line.Length; i++)
        {
            char c = line[i];
            if (quoted)
            {
                if (c == '"' && i + 1 < line.Length && line[i + 1] == '"')
                {
                    cell.Append('"');
                    i++;
                }
                else if (c == '"')
                    quoted = false;
                else
                    cell.Append(c);
            }
            else if (c == '"')
                quoted = true;
            else if (c == ',')
            {
                cells.Add(cell.ToString());
                cell.Length = 0;
            }
            else
                cell.Append(c);
        }
        cells.Add(cell.ToString());

        return cells.ToArray();
    }
}
