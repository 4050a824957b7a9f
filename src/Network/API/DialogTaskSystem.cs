/*
 * Queues dialog requests from network error handling and shows them one at a time, then runs each
 * request's OK or cancel callback when the user answers. Callers enqueue through AddTask,
 * AddTaskFirst or the retry helpers, which wrap a Future that is completed, resent or failed from
 * those callbacks. A periodic DoNext picks the first non-silent task, and ProcessTask opens it
 * through the virtual Open methods into the current scene. A task stays in taskQueue while it is
 * shown; answering it removes it together with every queued task that IsSame reports as equal, so
 * duplicate requests queued as silent share one dialog. taskQueue is guarded by a lock on itself,
 * but currentTask is not.
 */
using System;
using Belretec.Common;
using Belretec.Common.UI.UICanvas;
using System.Collections.Generic;
using Belretec.Common.UI;
using System.Linq;
using Elrezo;
using Elrezo.Concurrent;
using Elrezo.Concurrent.Factory;
using Elrezo.Http;
using Elrezo.Json;
using UnityEngine.SceneManagement;

namespace Belretec.Network.API
{
    /// <summary>
    /// DialogTaskSystem
    /// </summary>
    public partial class DialogTaskSystem
    {
        /// <summary>
        /// Base for one queued dialog request: the path and payload used to detect duplicates, the
        /// callbacks to run when answered, and isSilent, which keeps the task out of DoNext's
        /// selection so it only completes alongside a visible matching task.
        /// </summary>
        protected abstract class DialogTask
        {
            /// <summary>
            /// シーン名
            /// </summary>
            public string path;

            /// <summary>
            /// ok処理
            /// </summary>
            public Action onOK;

            /// <summary>
            /// cancel処理
            /// </summary>
            public Action onCancel;

            /// <summary>
            /// 表示するかどうか
            /// </summary>
            public bool isSilent;

            /// <summary>
            /// does it success opening.
            /// </summary>
            /// <param name="taskSystem">The pointer to the task system</param>
            /// <param name="onPressOk">on press ok</param>
            /// <param name="onPressCancel">on press cancel</param>
            /// <returns>true if it succeeds in opening.</returns>
            public abstract bool Open(DialogTaskSystem taskSystem, Action onPressOk, Action onPressCancel = null);
            /// <summary>
            /// Decides whether a queued task is merged with the one whose dialog was just closed.
            /// </summary>
            public abstract bool IsSame(DialogTask task);

            /// <summary>
            /// Both constructors store isSilent as passed by the caller.
            /// </summary>
            protected DialogTask(string path, Action onOK, bool isSilent = false)
            {
                this.path = path;
                this.onOK = onOK;
                // The single-callback form leaves onCancel null, which makes ProcessTask open the
                // task with an OK-only dialog instead of a choice dialog.
                this.onCancel = null;
                this.isSilent = isSilent;
            }

            protected DialogTask(string path, Action onOK, Action onCancel, bool isSilent = false)
            {
                this.path = path;
                this.onOK = onOK;
                this.onCancel = onCancel;
                this.isSilent = isSilent;
            }

            /// <summary>
            /// Called by ConsumeSameTasks for the shown task and for each merged duplicate, running
            /// onOK when the dialog was accepted and onCancel when it was cancelled.
            /// </summary>
            public void RunOnFinish(bool ok)
            {
                if (ok)
                {
                    this.onOK.SafeCall();
                }
                else
                {
                    this.onCancel.SafeCall();
                }
            }
        }

        /// <summary>
        /// エラーダイアログ
        /// </summary>
        private class ErrorDialogTask : DialogTask
        {
            /// <summary>
            /// Together with path, this is the duplicate key used by IsSame and DoesHaveTask.
            /// </summary>
            public ErrorCode errorCode;

            public ErrorDialogTask(string path, ErrorCode errorCode, Action onOK, bool isSilent = false) : base(path, onOK, isSilent)
            {
                this.errorCode = errorCode;
            }

            public ErrorDialogTask(string path, ErrorCode errorCode, Action onOK, Action onCancel, bool isSilent = false) : base(path, onOK, onCancel, isSilent)
            {
                this.errorCode = errorCode;
            }

            public override bool Open(DialogTaskSystem taskSystem, Action onPressOk, Action onPressCancel = null)
            {
                // Returning false leaves the task unopened, and ProcessTask then resets
                // currentTask so nothing is treated as shown.
                if (this.isSilent)
                {
                    return false;
                }
                // A null cancel handler selects the single-button error dialog; otherwise the
                // error dialog offers both choices.
                if (onPressCancel == null)
                {
                    return taskSystem.OpenErrorDialog(this.errorCode, onPressOk);
                }
                else
                {
                    return taskSystem.OpenErrorChoiceDialog(this.errorCode, onPressOk, onPressCancel);
                }
            }

            public override bool IsSame(DialogTask task)
            {
                // Requires the same concrete type, path and error code; the shown task compares
                // equal to itself, so ConsumeSameTasks removes it together with its duplicates.
                var t = task as ErrorDialogTask;
                return t != null && t.path == path && t.errorCode == errorCode;
            }
        }

        /// <summary>
        /// メッセージダイアログ
        /// </summary>
        private class MessageDialogTask : DialogTask
        {
            /// <summary>
            /// Compared by string equality with other message tasks when merging duplicates.
            /// </summary>
            public string message;

            public MessageDialogTask(string path, string message, Action onOK, bool isSilent = false) : base(path, onOK, isSilent)
            {
                this.message = message;
            }

            public MessageDialogTask(string path, string message, Action onOK, Action onCancel, bool isSilent = false) : base(path, onOK, onCancel, isSilent)
            {
                this.message = message;
            }

            public override bool Open(DialogTaskSystem taskSystem, Action onPressOk, Action onPressCancel = null)
            {
                if (this.isSilent)
                {
                    return false;
                }
                if (onPressCancel == null)
                {
                    return taskSystem.OpenDialog(this.message, onPressOk);
                }
                else
                {
                    return taskSystem.OpenChoiceDialog(this.message, onPressOk, onPressCancel);
                }
            }

            public override bool IsSame(DialogTask task)
            {
                // Same rule as ErrorDialogTask.IsSame, with the message text in place of the error
                // code.
                var t = task as MessageDialogTask;
                return t != null && t.path == path && t.message == message;
            }
        }

        /// <summary>
        /// アクションダイアログ
        /// </summary>
        private partial class ActionDialogTask : DialogTask
        {
            /// <summary>
            /// The function that shows the dialog; it receives the OK callback and has to call it
            /// when the user closes the dialog, because that call is what consumes the task.
            /// </summary>
            public Action<Action> dialog;

            public ActionDialogTask(string path, Action<Action> dialog, Action onOK, bool isSilent = false) : base(path, onOK, isSilent)
            {
                this.dialog = dialog;
            }

            public override bool Open(DialogTaskSystem taskSystem, Action onPressOk, Action onPressCancel = null)
            {
                // ダイアログ自身を開かないタスクもあり得る
                if (this.isSilent)
                {
                    return false;
                }
                // Only the OK callback is passed on, so action dialogs never take the cancel path.
                return taskSystem.OpenAnyDialog(dialog, onPressOk);
            }
        }

        /// <summary>
        /// Applied only to the single-button dialogs in OpenDialog and OpenErrorDialog; the choice
        /// dialogs keep their parameters as built.
        /// </summary>
        protected bool isShowCloseButton = false;

        /// <summary>
        /// Ordered list of pending tasks, including the one being shown. Every method that reads or
        /// changes it locks on the list itself.
        /// </summary>
        protected List<DialogTask> taskQueue = new List<DialogTask>();
        /// <summary>
        /// The task whose dialog is open, or null. It is set before Open so the OK and cancel
        /// handlers can find it, and cleared when the dialog is answered, when opening fails, or
        /// when ClearCurrentTask runs.
        /// </summary>
        private DialogTask currentTask;

        public DialogTaskSystem(bool isShowCloseButton = false)
        {
            this.isShowCloseButton = isShowCloseButton;
        }

        /// <summary>
        /// ダイアログ表示中かどうか。
        /// </summary>
        public bool IsDialogOpened => taskQueue.Count > 0;

        /// <summary>
        /// メッセージダイアログを開く。
        /// </summary>
        protected virtual bool OpenDialog(string message, Action onOK = null)
        {
            // Each Open method returns false when no scene can host a dialog; ProcessTask treats
            // that as not shown, so the task is tried again on a later DoNext.
            var param = CommonDialog.GetPopUpParameterL(message, onOK);
            param.isShowCloseButton = isShowCloseButton;
            var scene = GetCurrentScene();
            if (scene.HasValue)
            {
                CommonDialog.OpenDialog(param, scene.Value);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 選択肢付きのメッセージダイアログを開く。
        /// </summary>
        protected virtual bool OpenChoiceDialog(string message, Action ok, Action cancel)
        {
            var param = CommonDialog.GetOkCancelPopUpParameterL(message, ok, cancel);
            var scene = GetCurrentScene();
            if (scene.HasValue)
            {
                CommonDialog.OpenDialog(param, scene.Value);
                return true;
            }
            return false;
        }

        /// <summary>
        /// エラーダイアログを開く。
        /// </summary>
        protected virtual bool OpenErrorDialog(ErrorCode errorCode, Action onOK = null)
        {
            var param = CommonDialog.GetErrorDialogParameterL(errorCode, onOK);
            param.isShowCloseButton = isShowCloseButton;
            var scene = GetCurrentScene();
            if (scene.HasValue)
            {
                CommonDialog.OpenDialog(param, scene.Value);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 選択肢付きのエラーダイアログを開く。
        /// </summary>
        protected virtual bool OpenErrorChoiceDialog(ErrorCode errorCode, Action ok, Action cancel = null)
        {
            var param = CommonDialog.GetErrorChoiceDialogParameterL(errorCode, ok, cancel);
            var scene = GetCurrentScene();
            if (scene.HasValue)
            {
                CommonDialog.OpenDialog(param, scene.Value);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 任意のダイアログを開く。
        /// </summary>
        protected virtual bool OpenAnyDialog(Action<Action> dialog, Action ok)
        {
            // Always reports success because the supplied function shows the dialog itself; ok is
            // handed to it to call when the dialog closes.
            dialog.SafeCall(ok);
            return true;
        }

        /// <summary>
        /// ダイアログを出せる現在のシーンを取得する。
        /// </summary>
        protected Scene? GetCurrentScene()
        {
            // A scene qualifies only when it is loaded and a CanvasStack instance is registered
            // for its scene path; otherwise null is returned and no dialog is opened.
            var sceneInfo = OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.CurrentScene;
            if (sceneInfo.IsSceneLoaded && SingletonMonoBehaviour<CanvasStack>.GetInstance(sceneInfo.scenePath) != null)
            {
                return sceneInfo.GetScene();
            }
            return null;
        }

        /// <summary>
        /// 1ダイアログを表示する。
        /// </summary>
        /// <param name="path">捨てられる可能性があるシーンのパス</param>
        /// <param name="dialog">ダイアログを出す関数</param>
        /// <param name="onOK">OKを押した時の処理</param>
        /// <param name="isSilent">表示しないかどうか</param>
        public void AddTaskFirst(string path, Action<Action> dialog, Action onOK, bool isSilent = false)
        {
            lock (taskQueue)
            {
                // Index 0 puts the task ahead of everything queued, so it is the next one shown.
                // It does not replace a dialog that is already open, because DoNext waits until
                // currentTask is null.
                taskQueue.Insert(0, new ActionDialogTask(path, dialog, onOK, isSilent));
            }
        }

        /// <summary>
        /// 1ダイアログを表示する。
        /// </summary>
        /// <param name="path">捨てられる可能性があるシーンのパス</param>
        /// <param name="dialog">ダイアログを出す関数</param>
        /// <param name="onOK">OKを押した時の処理</param>
        /// <param name="isSilent">表示しないかどうか</param>
        public void AddTask(string path, Action<Action> dialog, Action onOK, bool isSilent = false)
        {
            lock (taskQueue)
            {
                taskQueue.Add(new ActionDialogTask(path, dialog, onOK, isSilent));
            }
        }

        /// <summary>
        /// 1ダイアログを表示する。
        /// </summary>
        /// <param name="path">捨てられる可能性があるシーンのパス</param>
        /// <param name="errorCode">エラーコード</param>
        /// <param name="onOK">OKを押した時の処理</param>
        /// <param name="isSilent">表示しないかどうか</param>
        public void AddTask(string path, ErrorCode errorCode, Action onOK, bool isSilent = false)
        {
            lock (taskQueue)
            {
                taskQueue.Add(new ErrorDialogTask(path, errorCode, onOK, isSilent));
            }
        }

        public void AddTask(string path, ErrorCode errorCode, Action onOK, Action onCancel, bool isSilent = false)
        {
            lock (taskQueue)
            {
                // The overloads that take onCancel produce tasks that ProcessTask opens as choice
                // dialogs.
                taskQueue.Add(new ErrorDialogTask(path, errorCode, onOK, onCancel, isSilent));
            }
        }

        /// <summary>
        /// 1ダイアログを表示する。
        /// </summary>
        /// <param name="path">捨てられる可能性があるシーンのパス</param>
        /// <param name="message">メッセージ</param>
        /// <param name="onOK">OKを押した時の処理</param>
        /// <param name="isSilent">表示しないかどうか</param>
        public void AddTask(string path, string message, Action onOK, bool isSilent = false)
        {
            lock (taskQueue)
            {
                taskQueue.Add(new MessageDialogTask(path, message, onOK, isSilent));
            }
        }

        public void AddTask(string path, string message, Action onOK, Action onCancel, bool isSilent = false)
        {
            lock (taskQueue)
            {
                taskQueue.Add(new MessageDialogTask(path, message, onOK, onCancel, isSilent));
            }
        }

        public void lockQueue(Action func)
        {
            // Runs func while holding the same lock as the queue methods, so several operations by
            // the caller happen without another thread changing taskQueue in between. The lock is
            // reentrant, so func may call AddTask.
            lock (taskQueue)
            {
                func();
            }
        }

        /// <summary>
        /// タスクをクリアする。
        /// </summary>
        public void ClearCurrentTask()
        {
            // Forgets the shown task without removing it from taskQueue, so the next DoNext opens
            // it again if it is still the first non-silent task.
            currentTask = null;
        }

        /// <summary>
        /// すべてのタスクをクリアする。
        /// </summary>
        public void ClearAllTask()
        {
            lock (taskQueue)
            {
                // Removes every pending task without running its callbacks, and leaves currentTask
                // as it is.
                taskQueue.Clear();
            }
        }

        /// <summary>
        /// 溜まってるタスクを実行する。
        /// </summary>
        public void DoNext()
        {
            // Nothing new is opened while a dialog is shown. The choice is made under the lock,
            // but the task is opened only after the lock is released.
            if (currentTask == null)
            {
                DialogTask task = null;
                lock (taskQueue)
                {
                    // Silent tasks are skipped, so the first visible task in queue order is
                    // chosen; for example, with [silent A, visible B, visible C], B is opened.
                    var nextTasks = taskQueue.Where(t => t.isSilent == false).ToList();
                    if (nextTasks.Count > 0)
                    {
                        task = nextTasks[0];
                    }
                }
                if (task != null)
                {
                    ProcessTask(task);
                }
            }
        }

        /// <summary>
        /// キューに溜まってるタスクを実行する。
        /// </summary>
        private void ProcessTask(DialogTask task)
        {
            // Keeps at most one dialog open, even if a caller passes a task while another is being
            // shown.
            if (currentTask != null || task == null)
            {
                return;
            }

            bool isSuccess = false;
            // Set before Open so that ConsumeOnOk and ConsumeOnCancel, which read currentTask, see
            // this task even if Open invokes them right away, as an action dialog's function
            // could.
            currentTask = task;
            // Tasks with a cancel handler get both consumers, which makes Open choose a choice
            // dialog.
            if (task.onCancel != null)
            {
                isSuccess = task.Open(this, ConsumeOnOk, ConsumeOnCancel);
            }
            else
            {
                isSuccess = task.Open(this, ConsumeOnOk);
            }

            // On failure currentTask is reset to null, so the same task is retried on the next
            // DoNext.
            if (!isSuccess)
            {
                currentTask = null;
            }
        }

        private void ConsumeOnOk()
        {
            // Consumes before clearing currentTask, so the callbacks run while currentTask still
            // refers to the answered task, and a DoNext called from inside them opens nothing.
            ConsumeSameTasks(currentTask, true);
            currentTask = null;
        }

        private void ConsumeOnCancel()
        {
            ConsumeSameTasks(currentTask, false);
            currentTask = null;
        }

        /// <summary>
        /// 普通にエラーダイアログを出す際に、同じダイアログが既に出ているかどうか。
        /// </summary>
        /// <returns></returns>
        private bool DoesHaveTask(string path, ErrorCode errorCode)
        {
            // Looks for any queued error task with the same error code and path, whether it is
            // shown, waiting or silent. The helpers below use this to decide whether a new request
            // becomes a silent duplicate.
            lock (taskQueue)
            {
                for (var i = 0; i < taskQueue.Count; i++)
                {
                    var task = taskQueue[i] as ErrorDialogTask;
                    if (task == null)
                    {
                        continue;
                    }

                    if (task.errorCode == errorCode && task.path == path)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 普通にエラーダイアログを出す際に、同じダイアログが既に出ているかどうか。
        /// </summary>
        /// <returns></returns>
        private bool DoesHaveTask(string path, string message)
        {
            lock (taskQueue)
            {
                for (var i = 0; i < taskQueue.Count; i++)
                {
                    var task = taskQueue[i] as MessageDialogTask;
                    if (task == null)
                    {
                        continue;
                    }

                    if (task.message == message && task.path == path)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 現在開かれてるダイアログと同じタスクを一括して消費する
        /// </summary>
        private void ConsumeSameTasks(DialogTask task, bool ok)
        {
            // Walks the queue under the lock, removing each matching task and running its callback
            // right away. i advances only when nothing was removed, because a removal shifts later
            // items down. For example, with [shown A(p, X), silent B(p, X), C(p, Y)] and ok true,
            // A and then B are removed and their onOK run, and C ends at index 0. Callbacks run
            // inside the lock, which the same thread can re-enter, so they may call AddTask.
            lock (taskQueue)
            {
                var i = 0;
                while (i < taskQueue.Count)
                {
                    if (task.IsSame(taskQueue[i]))
                    {
                        var t = taskQueue[i];
                        taskQueue.Remove(t);
                        t.RunOnFinish(ok);
                    }
                    else
                    {
                        i++;
                    }
                }
            }
        }

        /* エラーハンドリング ここから */
        /// <summary>
        /// DontRetryWithDialog
        /// </summary>
        public Option<Future<Response>> DontRetryWithDialog(string path, ErrorCode errorCode, Action onFinish)
        {
            // ret is returned at once and later completed with a null error, not a response, from
            // the OK callback when the dialog is answered.
            var ret = FutureFactory.NewFuture<Response>();

            if (DoesHaveTask(path, errorCode))
            {
                // A matching dialog is already queued, so this call is only queued silently and
                // completed when that dialog is answered.
                AddTask(path, errorCode, () =>
                {
                    ret.SetError(null);
                    onFinish.SafeCall();
                }, true);
                return Option<Future<Response>>.Some(ret);
            }

            // First request for this path and code: a visible task whose OK fails the future and
            // then runs onFinish.
            AddTask(path, errorCode, () =>
            {
                ret.SetError(null);
                onFinish.SafeCall();
            }, false);

            return Option<Future<Response>>.Some(ret);
        }

        /// <summary>
        /// DontRetryWithDialog
        /// </summary>
        public Option<Future<Response>> DontRetryWithDialog(int resultCode, string message, Action onFinish)
        {
            // Delegates with no separate error message, so the first line of the shown text is
            // empty.
            return this.DontRetryWithDialog(resultCode, message, null, onFinish);
        }

        /// <summary>
        /// DontRetryWithDialog
        /// </summary>
        public Option<Future<Response>> DontRetryWithDialog(int resultCode, string message, string errorMessage, Action onFinish)
        {
            var ret = FutureFactory.NewFuture<Response>();

            // Builds the shown text as error message, result code and message on three lines; for
            // example, resultCode 500, message "Timeout" and no errorMessage give "\nerror:
            // 500\nTimeout".
            string msg = "{0}\nerror: {1}\n{2}".Fmt(!errorMessage.IsNullOrEmpty() ? errorMessage : string.Empty, resultCode, message);

            // Message tasks from this helper are all queued under the empty path, so only the
            // message text tells them apart.
            if (DoesHaveTask(string.Empty, message))
            {
                // The duplicate is queued silently, with onFinish itself as its OK callback.
                AddTask(string.Empty, msg, onFinish, true);
                return Option<Future<Response>>.Some(ret);
            }

            AddTask(string.Empty, msg, () =>
            {
                ret.SetError(null);
                onFinish.SafeCall();
            }, false);

            return Option<Future<Response>>.Some(ret);
        }

        public Option<Future<Response>> DontRetryWithAnyDialog(Action<Action> dialog)
        {
            // ret is completed only through the visible task's OK callback.
            var ret = FutureFactory.NewFuture<Response>();

            if (DoesHaveTask(string.Empty, dialog))
            {
                AddTask(string.Empty, dialog, () => { }, true);
                return Option<Future<Response>>.Some(ret);
            }

            // The visible action dialog goes to the front of the queue, ahead of dialogs that are
            // already waiting.
            AddTaskFirst(string.Empty, dialog, () => { ret.SetError(null); }, false);

            return Option<Future<Response>>.Some(ret);
        }

        /// <summary>
        /// DontRetry
        /// </summary>
        public Option<Future<Response>> DontRetry()
        {
            // None tells the caller that no retry future is offered.
            return Option<Future<Response>>.None();
        }

        /// <summary>
        /// ForceRetry
        /// </summary>
        public Option<Future<Response>> ForceRetry(Request request)
        {
            var ret = FutureFactory.NewFuture<Response>();

            // 一旦インジケータを消す
            OneSceneSingletonMonoBehaviour<ProcessingIndicatorController>.Instance.Clear();

            // Assigning OnFinish replaces any handler set earlier through it on this request.
            request.OnFinish = r => ret.SetResult(r.response);
            request.Send();
            return Option<Future<Response>>.Some(ret);
        }

        /// <summary>
        /// ForceRetry
        /// </summary>
        public Option<Future<Response>> ForceRetry(HttpClient client, Jsonizer jsonizer,
            HttpMethod method, string path, object bodyObject)
        {
            var ret = FutureFactory.NewFuture<Response>();

            // 一旦インジケータを消す
            OneSceneSingletonMonoBehaviour<ProcessingIndicatorController>.Instance.Clear();

            // body作る
            byte[] body = null;
            // A null bodyObject sends no body; otherwise the object is serialized to JSON and
            // encoded as UTF-8 bytes.
            if (bodyObject != null)
            {
                var bodyJson = jsonizer.ToJson(bodyObject);
                body = System.Text.Encoding.UTF8.GetBytes(bodyJson);
            }

            // 送信側
            var future = client.Send(method, path, null, body);
            // Forwards the client's outcome: a successful result sets the response on ret, and a
            // failure passes its error on.
            future.OnComplete(result =>
            {
                if (result.Success)
                {
                    ret.SetResult(result.Result);
                }
                else
                {
                    ret.SetError(result.Error);
                }
            });
            return Option<Future<Response>>.Some(ret);
        }

        /// <summary>
        /// RetryWithDialog
        /// </summary>
        public Option<Future<Response>> RetryWithDialog(ErrorCode errorCode, Request request)
        {
            // A null cancel handler makes the queued task OK-only, so the only possible answer
            // resends the request.
            return _RetryWithDialogInternal(errorCode, request, null);
        }

        /// <summary>
        /// RetryWithChoice
        /// </summary>
        public Option<Future<Response>> RetryWithChoice(ErrorCode errorCode, Request request, Action onCancel = null)
        {
            // On cancel, the caller's handler runs first, and then the future fails with
            // CancelAutoRetryException naming the request URI.
            return _RetryWithDialogInternal(errorCode, request, ret =>
                {
                    onCancel.SafeCall();
                    ret.SetError(new CancelAutoRetryException("Canceled: " + request.uri));
                });
        }

        private Option<Future<Response>> _RetryWithDialogInternal(ErrorCode errorCode, Request request, Action<FutureCall<Response>> onCancel = null)
        {
            // The request URI string is the duplicate key, so concurrent failures of the same
            // endpoint with the same error code share one dialog.
            string path = request.uri.ToString();

            var ret = FutureFactory.NewFuture<Response>();

            if (this.DoesHaveTask(path, errorCode))
            {
                // A duplicate is queued silently; it resends its own request when the shown
                // dialog is answered.
                AddTask(path, errorCode, () =>
                {
                    request.OnFinish = r => ret.SetResult(r.response);
                    request.Send();
                }, onCancel == null ? null : () => onCancel.SafeCall(ret), true);
                return Option<Future<Response>>.Some(ret);
            }
            else
            {
                Debug.Log("Retry : " + request.uri);
                // The visible task clears the processing indicator before resending. In both
                // branches ret is resolved from the request's OnFinish.
                AddTask(path, errorCode, () =>
                {
                    // 一旦インジケータを消す
                    OneSceneSingletonMonoBehaviour<ProcessingIndicatorController>.Instance.Clear();

                    request.OnFinish = r => ret.SetResult(r.response);
                    request.Send();
                }, onCancel == null ? (Action)null : () => onCancel.SafeCall(ret), false);

                return Option<Future<Response>>.Some(ret);
            }
        }


        /// <summary>
        /// RetryWithDialog
        /// </summary>
        public Option<Future<Response>> RetryWithDialog(HttpClient client, Jsonizer jsonizer,
            HttpMethod method, string path, object bodyObject, Action<Future> callback)
        {
            return _RetryWithDialogInternal(client, jsonizer, method, path, bodyObject, callback);
        }

        /// <summary>
        /// RetryWithChoice
        /// </summary>
        public Option<Future<Response>> RetryWithChoice(HttpClient client, Jsonizer jsonizer,
            HttpMethod method, string path, object bodyObject, Action<Future> callback, Action onCancel = null)
        {
            // Here the future fails before onCancel runs, the reverse of the order in the
            // request-based RetryWithChoice.
            return _RetryWithDialogInternal(client, jsonizer, method, path, bodyObject, callback, ret =>
            {
                ret.SetError(new CancelAutoRetryException("Canceled: " + method + " " + path));
                onCancel.SafeCall();
            });
        }

        private Option<Future<Response>> _RetryWithDialogInternal(HttpClient client, Jsonizer jsonizer,
            HttpMethod method, string path, object bodyObject, Action<Future> callback, Action<FutureCall<Response>> onCancel = null)
        {
            var ret = FutureFactory.NewFuture<Response>();

            // Every failure handled here is keyed as ErrorCode.NetworkError with the given path,
            // so all network errors for one path share a dialog.
            if (this.DoesHaveTask(path, ErrorCode.NetworkError))
            {
                // A duplicate is queued silently; it resends its own request when the shown
                // dialog is answered.
                AddTask(path, ErrorCode.NetworkError, () =>
                {
                    // The duplicate reuses ForceRetry, which also clears the indicator, and
                    // unwraps its Option, which ForceRetry always returns as Some, to get the send
                    // future.
                    var future = ForceRetry(client, jsonizer, method, path, bodyObject).Get();
                    future.OnComplete(result =>
                    {
                        if (result.Success)
                        {
                            ret.SetResult(result.Result);
                        }
                        else
                        {
                            ret.SetError(result.Error);
                        }
                    });
                    // callback receives the raw send future, so the caller can watch the retry as
                    // well as ret.
                    callback.SafeCall(future);
                }, onCancel == null ? (Action)null : () => onCancel.SafeCall(ret), true);
                return Option<Future<Response>>.Some(ret);
            }
            else
            {
                Debug.Log("Retry : " + path);
                AddTask(path, ErrorCode.NetworkError, () =>
                {
                    // 一旦インジケータを消す
                    OneSceneSingletonMonoBehaviour<ProcessingIndicatorController>.Instance.Clear();

                    // body作る
                    byte[] body = null;
                    if (bodyObject != null)
                    {
                        var bodyJson = jsonizer.ToJson(bodyObject);
                        body = System.Text.Encoding.UTF8.GetBytes(bodyJson);
                    }

                    // 送信側
                    var future = client.Send(method, path, null, body);
                    future.OnComplete(result =>
                    {
                        if (result.Success)
                        {
                            ret.SetResult(result.Result);
                        }
                        else
                        {
                            ret.SetError(result.Error);
                        }
                    });
                    callback.SafeCall(future);
                }, onCancel == null ? (Action)null : () => onCancel.SafeCall(ret), false);

                return Option<Future<Response>>.Some(ret);
            }
        }

        /// <summary>
        /// RetryWithDialog
        /// </summary>
        public Option<Future<Response>> RetryWithAnyDialog(Request request, Action<Action> dialog)
        {
            // As in the request-based retry, the URI string serves as the path key.
            string path = request.uri.ToString();

            var ret = FutureFactory.NewFuture<Response>();

            if (this.DoesHaveTask(path, dialog))
            {
                // A duplicate is queued silently; it resends its own request when the shown
                // dialog is answered.
                AddTaskFirst(path, dialog, () =>
                {
                    request.OnFinish = r => ret.SetResult(r.response);
                    request.Send();
                }, true);
                return Option<Future<Response>>.Some(ret);
            }
            else
            {
                Debug.Log("Retry : " + request.uri);
                // AddTaskFirst puts the visible task ahead of every waiting dialog, and a later
                // call is placed ahead of an earlier one.
                AddTaskFirst(path, dialog, () =>
                {
                    // 一旦インジケータを消す
                    OneSceneSingletonMonoBehaviour<ProcessingIndicatorController>.Instance.Clear();

                    request.OnFinish = r => ret.SetResult(r.response);
                    request.Send();
                }, false);

                return Option<Future<Response>>.Some(ret);
            }
        }
        /* エラーハンドリング ここまで */
    }
}
