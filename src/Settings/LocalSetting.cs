/*
 * Exposes each user setting as a static property backed by one row of the SettingSqlite store,
 * keyed by a SettingDataId. Each getter reads the row fresh and casts its stored value to the
 * property type. Each setter reads the row, updates its value and saves it straight away, so
 * nothing is cached in memory. The three volume getters return 0 while the matching mute flag is
 * set, and the stored volume is left untouched so unmuting brings it back. FrameRate is stored as
 * an int and checked against the enum when read.
 */
using Belretec.Common.Storage.Local;
using UnityEngine;


namespace Belretec.Settings
{
    public class LocalSetting
    {
        /// <summary>
        /// The static properties below do not use this instance; they go straight to Sqlite.
        /// </summary>
        private static LocalSetting instance;
        
        public static LocalSetting Instance => 
            instance ?? (instance = new LocalSetting());

        /// <summary>
        /// Resolved on each access, so every property call goes through whatever
        /// SettingSqlite.Instance returns at that moment.
        /// </summary>
        private static SettingSqlite Sqlite => SettingSqlite.Instance;
        

        // BGMの音量
        public static float BGMVolume
        {
            get
            {
                // Mute wins over volume. With BGMIsMuting true and a stored volume of 0.8, the
                // getter returns 0 and never reads the volume row.
                var data = Sqlite.GetDataBySettingId(SettingDataId.BGMIsMuting);
                if ((bool)data.GetValue()) return 0f;
                data = Sqlite.GetDataBySettingId(SettingDataId.BGMVolume);
                return (float)data.GetValue();
            }
            set
            {
                // The setter writes only the volume row. Setting a volume while muted stores it,
                // but the getter still returns 0 until mute is cleared.
                var data = Sqlite.GetDataBySettingId(SettingDataId.BGMVolume);
                data.SetValue(value);
                Sqlite.Save(data);
            }
        }

        // BGMのミュート
        public static bool BGMIsMuting
        {
            get
            {
                var data = Sqlite.GetDataBySettingId(SettingDataId.BGMIsMuting);

                return (bool)data.GetValue();
            }
            set
            {
                var data = Sqlite.GetDataBySettingId(SettingDataId.BGMIsMuting);
                data.SetValue(value);
                Sqlite.Save(data);
            }
        }

        // SEの音量
        public static float SEVolume
        {
            get
            {
                // Uses the same mute-over-volume rule as BGMVolume, with the SE rows.
                var data = Sqlite.GetDataBySettingId(SettingDataId.SEIsMuting);
                if ((bool)data.GetValue()) return 0f;
                data = Sqlite.GetDataBySettingId(SettingDataId.SEVolume);
                return (float)data.GetValue();
            }
            set
            {
                var data = Sqlite.GetDataBySettingId(SettingDataId.SEVolume);
                data.SetValue(value);
                Sqlite.Save(data);
            }
        }
        
        // SEのミュート
        public static bool SEIsMuting
        {
            get
            {
                var data = Sqlite.GetDataBySettingId(SettingDataId.SEIsMuting);
                return (bool)data.GetValue();
            }
            set
            {
                var data = Sqlite.GetDataBySettingId(SettingDataId.SEIsMuting);
                data.SetValue(value);
                Sqlite.Save(data);
            }
        }

        // Voiceの音量
        public static float VoiceVolume
        {
            get
            {
                // Uses the same mute-over-volume rule, with the Voice rows.
                var data = Sqlite.GetDataBySettingId(SettingDataId.VoiceIsMuting);
                if ((bool)data.GetValue()) return 0f;
                data = Sqlite.GetDataBySettingId(SettingDataId.VoiceVolume);
                return (float)data.GetValue();
            }
            set
            {
                var data = Sqlite.GetDataBySettingId(SettingDataId.VoiceVolume);
                data.SetValue(value);
                Sqlite.Save(data);
            }
        }

        // Voiceのミュート
        public static bool VoiceIsMuting
        {
            get
            {
                var data = Sqlite.GetDataBySettingId(SettingDataId.VoiceIsMuting);
                return (bool)data.GetValue();
            }
            set
            {
                var data = Sqlite.GetDataBySettingId(SettingDataId.VoiceIsMuting);
                data.SetValue(value);
                Sqlite.Save(data);
            }
        }


        public static FrameRate FrameRate
        {
            get
            {
                var data = Sqlite.GetDataBySettingId(SettingDataId.FrameRate);
                // The stored int is used only when it names a defined FrameRate member. Any other
                // value logs a warning and returns BattleOnly60, but the stored row is left as it
                // was, so the warning repeats on every read.
                var value = (int)data.GetValue();
                if (System.Enum.IsDefined(typeof(FrameRate), value))
                {
                    return (FrameRate)value;
                }
                var moderateValue = FrameRate.BattleOnly60;
                Debug.LogWarning("Unexpected LocalSetting {0} as FrameRate. Fall back into {1}".Fmt(value, moderateValue));
                return moderateValue;


            }
            set
            {
                var data = Sqlite.GetDataBySettingId(SettingDataId.FrameRate);
                // Stored as the enum's underlying int, which the getter validates on the way back.
                data.SetValue((int)value);
                Sqlite.Save(data);
            }
        }

        public static bool NotifyOperationMessage
        {
            get
            {
                var data = Sqlite.GetDataBySettingId(SettingDataId.NotifyOperationMessage);
                return (bool)data.GetValue();
            }
            set
            {
                var data = Sqlite.GetDataBySettingId(SettingDataId.NotifyOperationMessage);
                data.SetValue(value);
                Sqlite.Save(data);
            }
        }
        
        public static bool NotifyRationFull
        {
            get
            {
                var data = Sqlite.GetDataBySettingId(SettingDataId.NotifyRationFull);
                return (bool)data.GetValue();
            }
            set
            {
                var data = Sqlite.GetDataBySettingId(SettingDataId.NotifyRationFull);
                data.SetValue(value);
                Sqlite.Save(data);
            }
        }
        
        public static bool NotifyAllTileFull
        {
            get
            {
                var data = Sqlite.GetDataBySettingId(SettingDataId.NotifyAllTileFull);
                return (bool)data.GetValue();
            }
            set
            {
                var data = Sqlite.GetDataBySettingId(SettingDataId.NotifyAllTileFull);
                data.SetValue(value);
                Sqlite.Save(data);
            }
        }

        public static bool AbbreviateSummonEffect
        {
            get
            {
                var data = Sqlite.GetDataBySettingId(SettingDataId.AbbreviateSummonEffect);
                return (bool)data.GetValue();
            }
            set
            {
                var data = Sqlite.GetDataBySettingId(SettingDataId.AbbreviateSummonEffect);
                data.SetValue(value);
                Sqlite.Save(data);
            }
        }
        public static bool CompositionWithRPCards
        {
            get
            {
                var data = Sqlite.GetDataBySettingId(SettingDataId.CompositionWithRPCards);
                return (bool)data.GetValue();
            }
            set
            {
                var data = Sqlite.GetDataBySettingId(SettingDataId.CompositionWithRPCards);
                data.SetValue(value);
                Sqlite.Save(data);
            }
        }

        /// <summary>
        /// Holds the last sign-in result written by GooglePlayGamesWrapper. It can differ from the
        /// live Social.localUser state, because an already-authenticated SignIn does not rewrite
        /// it.
        /// </summary>
        public static bool IsAuthenticatedGooglePlayGames
        {
            get
            {
                var data = Sqlite.GetDataBySettingId(SettingDataId.GooglePlayGamesAuthenticated);
                return (bool)data.GetValue();
            }
            set
            {
                var data = Sqlite.GetDataBySettingId(SettingDataId.GooglePlayGamesAuthenticated);
                data.SetValue(value);
                Sqlite.Save(data);
            }
        }
    }
}
