/*
 * Keeps a snapshot of the encyclopedia card IDs so that later code can tell whether a card was
 * already known when the snapshot was taken. BackupEnchyclopedia takes the snapshot,
 * ExistsInBackupedEncyclopedia checks against it, and AddToBackupedEncyclopedia extends it.
 */
using Belretec.Network.API.Models.Responses;
using System.Collections.Generic;
using Elrezo;
using Elrezo.Concurrent;

namespace Belretec.Common.Cache {
    public class NewCardDetector {

        private List<long> encyclopediaBackup = new List<long>();

        public NewCardDetector() {

        }

        public List<long> EncyclopediaBackup {
            get {
                return encyclopediaBackup;
            }
            set {
                // The given list is stored as is, not copied, so later changes made by the caller
                // show through.
                encyclopediaBackup = value;
            }
        }

        public void BackupEnchyclopedia() {
            var encyclopediaCache = EncyclopediaCache.Instance.SafeGet();
            if (encyclopediaCache.IsEmpty) {
                UnityEngine.Debug.LogWarning("cannot get Encyclopedia cache");
                // With no cache the backup is empty, so every card then looks absent from it.
                encyclopediaBackup = new List<long>();
                return;
            }
            encyclopediaBackup = new List<long>(encyclopediaCache.Get().cardIds);
        }

        public bool ExistsInBackupedEncyclopedia(long cardId) {
            return encyclopediaBackup.Exists((long id) => id == cardId);
        }

        public void AddToBackupedEncyclopedia(long cardId) {
            encyclopediaBackup.Add(cardId);
        }
    }
}
