/*
 * Loads a scenario's dialogue lines in scene order and gives each line helpers for its voice, its
 * speaker name and enum views of its fields. Lines come from a raw query on StorageRoot's shared
 * database and are converted row by row. Voice lookups go back through ScenarioStorage to build
 * the scenario's cue sheet name. Speaker names go through CardStorage and the card's hero data.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Belretec.Common.Enum;
using Belretec.Common.Sounds.CriWare;
using Elrezo;
using Elrezo.Sqlite;

namespace Belretec.Common.Storage
{
    public class ScenarioWordsStorage : BaseStorage<ScenarioWordsStorage, ScenarioWordsData>
    {
                DB Database
        {
            get { return StorageRoot.Instance.Database; }
        }

        /// <summary>
        /// Same query shape as the quest effect lookup: the id is a formatted long, rows come back
        /// ordered by sceneOrder ascending, and a null result gives an empty list.
        /// </summary>
        public List<ScenarioWordsData> GetByScenarioId(long scenarioId)
        {
            var builder = new StringBuilder(
                "Select ScenarioWordsData.* From ScenarioWordsData " +
                "Where ScenarioWordsData.scenarioId = " + "{0} ".Fmt(scenarioId) +
                "Order by ScenarioWordsData.sceneOrder Asc");

            var result = Database.Database.ExecuteQuery(builder.ToString());
            var storageDataList = new List<ScenarioWordsData>();

            if (result == null)
            {
                return storageDataList;
            }

            var operation = Database.GetOperation<ScenarioWordsData>();
            var converter = operation.Converter;

            using (result)
            {
                while (result.Next())
                {
                    var data = converter.FromRow(result);
                    storageDataList.Add(data);
                }
            }

            return storageDataList;
        }
    }
    
        public class ScenarioWordsData : BaseStorageData
    {
        public long scenarioId;
        public long sceneOrder;
        public long position;
        public int talkAreaType;
        public int talkAreaState;
        public long cardId;
        public int portraitState;
        public int studentFeeling;
        public int heroFeeling;
        public string overwriteName;
        public string words;
        public string file;
        /// <summary>
        /// Set only by LoadVoice on the no-sound path, and Copy leaves it out.
        /// </summary>
        private bool isLoaded;

        
        public static string voiceDir = "Download/Voice/";
        /// <summary>
        /// Null when the scenario row is missing or its cue sheet name is null or empty. Otherwise
        /// it is the sound for this line's file in that cue sheet. Each read rebuilds the cue sheet
        /// name, which takes several storage lookups.
        /// </summary>
        public ISoundPlayable Sound
        {
            get
            {
                var scenarioOption = ScenarioStorage.Instance.GetDataById(scenarioId);
                if (scenarioOption.IsEmpty)
                {
                    return null;
                }

                var scenario_data = scenarioOption.Get();
                if (scenario_data.CueSheetName.IsNullOrEmpty())
                {
                    return null;
                }
                
                return SoundInfo.Voice(scenarioOption.Get().CueSheetName,file);
            }
        }

        /// <summary>
        /// Finishes without yielding and reports the sound through the callback, which defaults to
        /// null and is invoked via SafeCall. The Sound getter can run twice per call, and isLoaded
        /// is set only on the no-sound path.
        /// </summary>
        public System.Collections.IEnumerator LoadVoice(System.Action<ISoundPlayable> callback = null)
        {
            if (isLoaded)
            {
                callback.SafeCall(Sound);
                yield break;
            }

            if (Sound == null)
            {
                isLoaded = true;
                callback.SafeCall(null);
                yield break;
            }

            callback.SafeCall(Sound);
        }   
        
        /// <summary>
        /// Empty when the card row is missing, even if overwriteName is set, because the card check
        /// comes first. A captain card gets a suffix after the hero's main name, chosen by portrait
        /// state: with hero name N and BothTalking the result is N（英雄・学生）. Other states and
        /// non-captain cards get no suffix.
        /// </summary>
        public string SpeakerName
        {
            get
            {
                var cardDataOption = CardStorage.Instance.GetDataById(cardId);
                if (cardDataOption.IsEmpty)
                {
                    return string.Empty;
                }

                if (!overwriteName.IsNullOrEmpty()) // 上書き専用のフィールドに値があれば、それで上書きする
                {

                    return overwriteName;
                }

                var cardData = cardDataOption.Get();
                var name = cardData.HeroData.Map(hero => hero.mainName).GetOrElse(string.Empty);
                var captainSubName =
                    cardData.isCaptain ?
                    (PortraitState == PortraitState.BothTalking) ? "（英雄・学生）" 
                    : (PortraitState == PortraitState.HeroTaking) ? "（英雄）" 
                    : (PortraitState == PortraitState.StudentTalking) ? "（学生）" 
                    : string.Empty
                    :string.Empty;

                return "{0}{1}".Fmt(name, captainSubName);
            }
        }

        /// <summary>
        /// These three properties cast the stored ints directly to their enums.
        /// </summary>
        public TalkAreaType TalkAreaType
        {
            get { return (TalkAreaType) talkAreaType; }
        }

        public TalkAreaState TalkAreaState
        {
            get { return (TalkAreaState) talkAreaState; }
        }

        public PortraitState PortraitState
        {
            get { return (PortraitState) portraitState; }
        }

        /// <summary>
        /// Copies every field including id; isLoaded stays false on the copy.
        /// </summary>
        public ScenarioWordsData Copy()
        {
            return new ScenarioWordsData()
            {
                id = this.id,
                scenarioId = this.scenarioId,
                sceneOrder = this.sceneOrder,
                position = this.position,
                talkAreaType = this.talkAreaType,
                talkAreaState = this.talkAreaState,
                cardId = this.cardId,
                portraitState = this.portraitState,
                studentFeeling = this.studentFeeling,
                heroFeeling = this.heroFeeling,
                overwriteName = this.overwriteName,
                words = this.words,
                file = this.file
            };
        }
    }
}
