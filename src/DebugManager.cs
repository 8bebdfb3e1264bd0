using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Static logging with per-type switches; Awake starts a fresh list, so switches set before it are
/// lost.
/// </summary>
public class DebugManager : MonoBehaviour
{
    public enum DebugPrefix
    {
        TempTest,
        InitialisationProcess
    }

    public enum LogType
    {
        Normal,
        Warning,
        Error
    }

    private static List<LogType> disabledLogTypes; 

    public static void Log(DebugPrefix prefix, string debugMessage, LogType logType = LogType.Normal)
    {
        switch (logType)
        {
            // Values outside the enum print nothing.
            default:
                return;

            case LogType.Normal:
                if (IsLogTypeActive(logType))
                {
                    Debug.Log($"-{prefix}: {debugMessage}");
                }

                break;
            case LogType.Error:
                if (IsLogTypeActive(logType))
                {
                    Debug.LogError($"ERROR: {prefix}: {debugMessage}");
                }
                break;
            case LogType.Warning:
                if (IsLogTypeActive(logType))
                {
                    Debug.LogWarning($"WARNING: {prefix}: {debugMessage}");
                }
                break;
        }
    }

    /// <summary>
    /// These overloads append the value after " :", e.g. ("Load", 3) prints "-TempTest: Load :3".
    /// </summary>
    public static void Log(DebugPrefix prefix, string debugMessage, int value, LogType logType = LogType.Normal)
    {
        Log(prefix, $"{debugMessage} :{value}", logType);
    }

    public static void Log(DebugPrefix prefix, string debugMessage, string value, LogType logType = LogType.Normal)
    {
        Log(prefix, $"{debugMessage} :{value}", logType);
    }

    public static void Log(DebugPrefix prefix, string debugMessage, float value, LogType logType = LogType.Normal)
    {
        Log(prefix, $"{debugMessage} :{value}", logType);
    }

    public static void Log(DebugPrefix prefix, string debugMessage, Vector2 value, LogType logType = LogType.Normal)
    {
        Log(prefix, $"{debugMessage} :{value}", logType);
    }

    public static void Log(DebugPrefix prefix, string debugMessage, Vector3 value, LogType logType = LogType.Normal)
    {
        Log(prefix, $"{debugMessage} :{value}", logType);
    }

    private static bool IsLogTypeActive(LogType logType)
    {
        // A null list counts as every type enabled, so logging works before Awake.
        if (disabledLogTypes != null && disabledLogTypes.Contains(logType))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// This is a horrible, and you shouldn't use this unless you know you want to keep it "forever"
    /// If this should not be enabled you need to use the editor scripting to disable (the checkbox should not normally render :3)
    /// </summary>
    public static void SetLogTypeEnabled(LogType logType, bool enable)
    {
        if(enable) {
            // Needs the list from Awake or SetAllLogTypesEnabled first; removing a type that is
            // not disabled changes nothing.
            disabledLogTypes.Remove(logType);
        }
        else
        {
            // Keeps each type in the list at most once, so a single Remove fully re-enables it.
            if (!disabledLogTypes.Contains(logType))
            {
                disabledLogTypes.Add(logType);
            }
        }
    }

    /// <summary>
    /// This is a horrible, and you shouldn't use this unless you know you want to keep it "forever"
    /// If this should not be enabled you need to use the editor scripting to disable (the checkbox should not normally render :3)
    /// </summary>
    public static void SetAllLogTypesEnabled(bool enable)
    {
        // A new list drops every earlier switch before the blanket setting is applied.
        disabledLogTypes = new List<LogType>();
        if (!enable)
        {
            foreach (LogType logType in System.Enum.GetValues(typeof(LogType)))
            {
                disabledLogTypes.Add(logType);
            }
        }
    }

    void Awake()
    {
        disabledLogTypes = new List<LogType>();
    }
}
