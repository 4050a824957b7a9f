/*
 * Detects duplicate action dialogs: IsSame compares a queued task with another, and DoesHaveTask
 * scans the shared taskQueue for an ActionDialogTask whose path and dialog delegate both match.
 */
using System;

namespace Belretec.Network.API
{
    public partial class DialogTaskSystem
    {
        private partial class ActionDialogTask
        {
            public override bool IsSame(DialogTask task)
            {
                var t = task as ActionDialogTask;
                // Two action tasks merge only when both the path and the dialog function match.
                return t != null && t.path == path && t.dialog == dialog;
            }
        }

        /// <summary>
        /// 任意のダイアログを出す際に、同じダイアログが既に出ているかどうか。
        /// </summary>
        /// <returns></returns>
        private bool DoesHaveTask(string path, Action<Action> dialog)
        {
            // The whole scan holds the queue's lock, so any writer that also locks taskQueue
            // cannot change Count or the entries partway through.
            lock (taskQueue)
            {
                for (var i = 0; i < taskQueue.Count; i++)
                {
                    // Queued tasks of other kinds cast to null and are skipped.
                    var task = taskQueue[i] as ActionDialogTask;
                    if (task == null)
                    {
                        continue;
                    }

                    if (task.dialog == dialog && task.path == path)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
