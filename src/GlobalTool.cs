/*
 * Helpers: prefab loading from Resources/Prefab, files and folders, the file dialog, and the map
 * from General MIDI percussion notes to the 10 drum lanes.
 */
using System;
using System.IO;
using UnityEngine;

public static class GlobalTool
{
    /// <summary>
    /// Instantiates Resources "Prefab/<T's name>" and returns its T.
    /// </summary>
    public static T LoadResource<T>() where T : Component
    {
        GameObject go = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefab/" + typeof(T).Name));
        return go.GetComponent<T>();
    }

    /// <summary>
    /// As LoadResource, placed under parent (the popup's floor).
    /// </summary>
    public static T LoadResourcePopup<T>(int floor, GameObject parent) where T : Component
    {
        T popup = LoadResource<T>();
        popup.transform.SetParent(parent.transform, false);
        return popup;
    }

    public static bool FileIsExist(string path, int type = 0)
    {
        return File.Exists(path) || Directory.Exists(path);
    }

    public static void CreateFolder(string path)
    {
        Directory.CreateDirectory(path);
    }

    public static void DeleteFolder(string path)
    {
        Directory.Delete(path, true);
    }

    public static void DeleteFile(string path)
    {
        if (File.Exists(path))
            File.Delete(path);
    }

    public static bool WriteJsonFile(string path, string text)
    {
        try
        {
            File.WriteAllText(path, text);
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
            return false;
        }
    }

    public static bool WriteJsonFile(string path, byte[] bytes)
    {
        try
        {
            File.WriteAllBytes(path, bytes);
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
            return false;
        }
    }

    /// <summary>
    /// Asks for a file; returns its path, or null when cancelled.
    /// </summary>
    public static string ShowFileForm(string title, string filter)
    {
        using (System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog())
        {
            dialog.Title = title;
            dialog.Filter = filter;
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                return dialog.FileName;
            return null;
        }
    }

    public static void TestLog(string str)
    {
        Debug.Log(str);
    }

    /// <summary>
    /// 0 crash left, 1 closed/pedal hi-hat, 2 open hi-hat, 3 snare, 4 high tom, 5 mid tom,
    /// 6 floor tom, 7 kick, 8 ride, 9 crash right; -1 for any other note.
    /// </summary>
    public static int JsonNoteIsDrum(int note)
    {
        switch (note)
        {
            case 49: case 55: return 0;
            case 42: case 44: return 1;
            case 46: return 2;
            case 37: case 38: case 40: return 3;
            case 48: case 50: return 4;
            case 45: case 47: return 5;
            case 41: case 43: return 6;
            case 35: case 36: return 7;
            case 51: case 53: case 59: return 8;
            case 52: case 57: return 9;
            default: return -1;
        }
    }
}
