/*
 * Tracks read news through AlreadyReadNewsSqlite behind a lazily created singleton. A news ID
 * counts as read whenever a row for it exists, whatever that row's IsAlreadRead field holds.
 */
using UnityEngine;
using Belretec.Common.Storage.Local;

namespace Belretec.Operation.Data {
    public class AlreadReadNewsRepository {
        private static AlreadReadNewsRepository instance;

        
        public AlreadReadNewsRepository() {
        }

        public static AlreadReadNewsRepository Instance {
            // Created on first access and reused after that.
            get { //singleton
                if (instance != null) {
                    return instance;
                }
                instance = new AlreadReadNewsRepository();

                return instance;
            }
        }

        public bool IsAlreadyRead(long newsId) {
            var valueOpt = AlreadyReadNewsSqlite.Instance.GetDataById(newsId);

            return valueOpt.IsDefined;
        }

        /// <summary>
        /// Saves a row with the ID and IsAlreadRead set to true; IsAlreadyRead then finds it by ID.
        /// </summary>
        public void SetIsAlreadRead(long newsId) {
            var alreadyReadNews = new AlreadyReadNewsData();
            alreadyReadNews.id = newsId;
            alreadyReadNews.IsAlreadRead = true;
            AlreadyReadNewsSqlite.Instance.Save(alreadyReadNews);
        }
    }
}
