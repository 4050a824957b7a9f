/*
 * Reads and writes the single tutorial status record in local storage through BaseLocalStorage,
 * keyed by TutorialStatusData.StatusId. Each getter loads the record, or a new default one when
 * none is stored. It then converts the stored ints to enums, falling back to Preload or Augustus
 * when an int is not a defined value. The update methods load, change and save the record.
 */
using System;
using Elrezo;
using Elrezo.Extensions;

namespace Belretec.Common.Storage.Local
{
	public class TutorialStatusStorage : BaseLocalStorage<TutorialStatusStorage,TutorialStatusData>
	{
        public TutorialStatusStorage()
        {

        }

				public TutorialStatusData GetTutorialStatusData()
				{
            // When no row exists, a fresh TutorialStatusData is returned without being saved, so
            // it is written only by a later Save.
            return GetDataById(TutorialStatusData.StatusId).Map((data) => {
                    return data;
                }).GetOrElse(() => {
                    return new TutorialStatusData();
                });
				}

				/// <summary>
        /// 現在のチュートリアルの進捗を取得する
        /// </summary>
        /// <returns>現在のチュートリアル進捗</returns>
        public Belretec.Tutorial.TutorialState GetCurrentState()
        {
        		// TutorialStateのインデックス分のIntが格納されている
						var data = GetTutorialStatusData();
						// An int that is not a defined TutorialState value yields Preload rather
						// than an undefined enum.
						if (System.Enum.IsDefined(typeof(Belretec.Tutorial.TutorialState), data.currentState))
						{
								return (Belretec.Tutorial.TutorialState) data.currentState;	
						}else{
								return Belretec.Tutorial.TutorialState.Preload;
						}
        }

				/// <summary>
        /// 最初に配布される艦長の種類を取得する
        /// </summary>
        /// <returns>最初に配布される艦長の種類</returns>
        public Belretec.Common.Enum.FirstCaptain GetFirstCaptain()
        {
						var data = GetTutorialStatusData();
						// Same check for the captain kind; undefined values give Augustus.
						if (System.Enum.IsDefined(typeof(Belretec.Common.Enum.FirstCaptain), data.firstCaptain))
						{
								return (Belretec.Common.Enum.FirstCaptain)data.firstCaptain;
						}else{
						return Belretec.Common.Enum.FirstCaptain.Augustus;
				}   
        }

        /// <summary>
        /// チュートリアルの進捗を更新する(Preload以外)
        /// </summary>
        public void UpdateState(Belretec.Tutorial.TutorialState state)
        {
						var data = GetTutorialStatusData();
            // Stores the enum's integer value; isCompleted is left as it was.
            data.currentState = (int) state;
            Save(data);
        }

				public void UpdateStateCompleted()
				{
            var data = GetTutorialStatusData();
            data.currentState = (int) Belretec.Tutorial.TutorialState.Completed;
            // Unlike UpdateState, this also sets the completion flag.
            data.isCompleted = true;
            Save(data);
				}
	}
}
