/*
 * Stores typed player settings in PlayerPrefs, one key per enum member named by its ToString. Each
 * type has a getter that returns the stored value or a default when the key is missing, and an
 * IsSettingStored check. Its setter raises the matching change event when the new value differs
 * from what the getter returns, then writes. Strings are stored as-is, ints directly, bools as 1
 * or 0 and DateTimes as round-trip "O" strings. Change handlers run before the write, so a handler
 * that reads the setting still sees the old value.
 */
using System;
using UnityEngine;

namespace MazeGame.Managers
{
    public class PlayerSettingsManager : Manager<PlayerSettingsManager>
    {
        public enum StrSetting
        {
            LevelOptions_DefaultWorld,
            LevelEditor_lastLevelEditted,
            Test_lastWorldTested
        }

        public enum IntSetting
        {
            Coins,
            Lifes
        }

        public enum BoolSetting
        {
            Monetization_PurchasedNoAds
        }
        

        public enum DateTimeSetting
        {
            Lifes_RegenerationStartTime,
        }

        public delegate void OnDateTimeSettingChange(DateTimeSetting dateTimeSetting,DateTime value);
        
        public delegate void OnStrSettingChange(StrSetting strSetting, string value);

        public delegate void OnIntSettingChange(IntSetting intSetting, int value);

        public delegate void OnBoolSettingChange(BoolSetting boolSetting, bool value);

        public event OnStrSettingChange      OnChangeStrSetting;
        
        public event OnIntSettingChange      OnChangeIntSetting;
        
        public event OnBoolSettingChange  OnChangeBoolSetting;
        
        public event OnDateTimeSettingChange OnChangeDateTimeSetting;
        /// <summary>
        /// Used when the key is absent: the default world is "1" and the other string settings
        /// default to empty.
        /// </summary>
        public string GetDefaultValue(StrSetting strSetting)
        {
            switch (strSetting)
            {
                case StrSetting.LevelOptions_DefaultWorld:
                    return "1";
                case StrSetting.LevelEditor_lastLevelEditted:
                    return "";
                case StrSetting.Test_lastWorldTested:
                    return "";
                default:
                    return null;
            }
        }

        public void SetString(StrSetting strSetting, string value)
        {
            // Compares with the effective value, so writing the default while nothing is stored
            // raises no event but still creates the key.
            if (value != GetSetting(strSetting))
            {
                if (OnChangeStrSetting != null)
                    OnChangeStrSetting(strSetting, value);
            }
            
            PlayerPrefs.SetString(strSetting.ToString(), value);
        }
        
        public string GetSetting(StrSetting strSetting)
        {
            if (IsSettingStored(strSetting))
            {
                   return  PlayerPrefs.GetString(strSetting.ToString());
            }
            return GetDefaultValue(strSetting);

        }

        public bool IsSettingStored(StrSetting strSetting)
        {
            return PlayerPrefs.HasKey(strSetting.ToString());
        }

        /// <summary>
        /// Every int setting defaults to -1 when not stored.
        /// </summary>
        public int GetDefaultValue(IntSetting intSetting)
        {
            return -1;
        }
        
        public void SetInt(IntSetting intSetting, int value)
        {
            if (value != GetSetting(intSetting))
            {
                if (OnChangeIntSetting != null)
                    OnChangeIntSetting(intSetting, value);
            }
            
            PlayerPrefs.SetInt(intSetting.ToString(), value);
        }


        /// <summary>
        /// Read-modify-write through SetInt, so the change event fires once; with Coins unset the
        /// base is -1, so subtracting 5 stores -6.
        /// </summary>
        public int SubtractFromInt(IntSetting intSetting, int value)
        {
            SetInt(intSetting, GetSetting(intSetting)-value);

            // Returns the value read back after the write.
            return GetSetting(intSetting);
        }

        public int AddToInt(IntSetting intSetting, int value)
        {
            // With the key unset the base is -1, so adding 5 stores 4.
            SetInt(intSetting, GetSetting(intSetting)+value);

            return GetSetting(intSetting);
        }

        public int GetSetting(IntSetting intSetting)
        {
            if (IsSettingStored(intSetting))
            {
                return PlayerPrefs.GetInt(intSetting.ToString());
            }
            
            return GetDefaultValue(intSetting);

        }

        public bool IsSettingStored(IntSetting intSetting)
        {
            return PlayerPrefs.HasKey(intSetting.ToString());
        }

        public bool GetDefaultValue(BoolSetting boolSetting)
        {
            return false;
        }
        public void SetBool(BoolSetting boolSetting, bool value)
        {
            if (value != GetSetting(boolSetting))
            {
                if (OnChangeBoolSetting != null)
                    OnChangeBoolSetting(boolSetting, value);
            }
            
            // Bools are stored as ints, 1 for true and 0 for false.
            PlayerPrefs.SetInt(boolSetting.ToString(), value==true ? 1 : 0);
        }
        
        public bool GetSetting(BoolSetting boolSetting)
        {
            if (IsSettingStored(boolSetting))
            {
                // Any stored int other than 1 reads as false.
                if (PlayerPrefs.GetInt(boolSetting.ToString()) == 1)
                    return true;
                else
                    return false;
            }
            return GetDefaultValue(boolSetting);

        }

        public bool IsSettingStored(BoolSetting boolSetting)
        {
            return PlayerPrefs.HasKey(boolSetting.ToString());
        }
        
        
        /* - - - - - - - - - - - - - - - - - - - 
         *
         * Time
         * 
         * - - - - - - - - - - - - - - - - - - -*/
        
        
        DateTime defaultTime = new DateTime(1900,1,1);
        
        /// <summary>
        /// Only used for lives right now.
        /// </summary>
        public DateTime GetDefaultValue()
        {

            return defaultTime;
        }
        
        public void SetDateTime(DateTimeSetting dateTimeSetting, DateTime value)
        {
            
            // Compared with the effective value, so setting 1900-01-01 while nothing is stored
            // raises no event.
            if (value != GetSetting(dateTimeSetting))
            {
                if (OnChangeDateTimeSetting != null)
                    OnChangeDateTimeSetting(dateTimeSetting, value);
            }
                        
            // "O" writes the round-trip ISO 8601 format, which GetSetting parses back with the
            // same format and invariant culture.
            PlayerPrefs.SetString(dateTimeSetting.ToString(), value.ToString("O"));
        }
        public DateTime GetSetting(DateTimeSetting dateTimeSetting)
        {
            DateTime result = new DateTime();

            
            // A missing key or a string that does not parse exactly in the "O" format both fall
            // back to the 1900-01-01 default.
            if (IsSettingStored(dateTimeSetting)  
                && DateTime.TryParseExact(PlayerPrefs.GetString(dateTimeSetting.ToString()),
                    "O",
                    System.Globalization.CultureInfo.InvariantCulture,
                    System.Globalization.DateTimeStyles.None,
                    out result))
            {
                return result;
            }
            else
            {
                return GetDefaultValue();
            }

        }
        
        public bool IsDateTimeDefaultValue(DateTime time)
        {
            // Lets callers detect the fallback GetSetting returns when no valid time is stored.
            return time == defaultTime;
        }

        public bool IsSettingStored(DateTimeSetting dateTimeSetting)
        {
            return UnityEngine.PlayerPrefs.HasKey(dateTimeSetting.ToString());
        }

    }
}
