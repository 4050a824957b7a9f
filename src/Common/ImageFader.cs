/*
 * Queues alpha fades for one UI Image and plays them one after another, frame by frame.
 * AddFadeTask turns a start alpha, an end alpha and a duration into a per-second rate, queues the
 * task and wakes the component. Update takes the next task, snaps the image to its start alpha,
 * then moves the alpha toward the end alpha at that rate. When the end alpha is reached it runs
 * the task's callback, and on a later frame it takes the next task or disables itself when the
 * queue is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Belretec.Common
{
  public class ImageFader : MonoBehaviour
  {
    public Image Image
    {
      get { return image; }
    }

    [SerializeField]
    private Image image;

    private FadeTask currentTask;
    private Queue<FadeTask> taskQueue = new Queue<FadeTask>();

    public void AddFadeTask(float startAlpha, float endAlpha, float durationSeconds, Action callback = null)
    {
      // The rate is signed: fading from 1 to 0 over 0.25 s gives -4 per second. A zero duration
      // gives an infinite rate when the alphas differ, so the first step is clamped straight to
      // the end alpha.
      float addingAlphaPerSecond = (endAlpha - startAlpha) / durationSeconds;
      taskQueue.Enqueue(new FadeTask(startAlpha, endAlpha, addingAlphaPerSecond, callback));
      // Update turns the component off whenever it finds no task, so each new task must switch it
      // back on.
      this.enabled = true;
    }

    private void SetAlpha(float alpha)
    {
      if (Image == null)
        return;

      // At zero alpha the Image is disabled rather than drawn fully transparent.
      Image.enabled = alpha > 0;

      Image.color = new Color(Image.color.r, Image.color.g, Image.color.b, alpha);
    }

    public void Update()
    {
      if (Image == null)
      {
        return;
      }

      // On the frame a task is taken, only its start alpha is applied; stepping begins on the next
      // frame.
      if (currentTask == null && taskQueue.Count > 0)
      {
        currentTask = taskQueue.Dequeue();

        Image.enabled = true;

        SetAlpha(currentTask.StartAlpha);
      }
      else if (currentTask == null)
      {
        this.enabled = false;
      }
      else
      {
        // The alpha is read back from the image each frame, so any other change to its colour
        // shifts the fade.
        float currentAlpha = Image.color.a;
        float targetAlpha = currentTask.EndAlpha;

        float addingAlpha = currentTask.AddingAlphaPerSecond * Time.deltaTime;

        float alpha = currentAlpha + addingAlpha;

        // The clamp keeps the step from passing the target. For example, 0 to 1 over 0.25 s is 4
        // per second; with steps of 0.1 s that gives 0.4, then 0.8, then 1.2, which is clamped to
        // 1.
        float newAlpha = addingAlpha > 0 ? Mathf.Min(alpha, targetAlpha) : Mathf.Max(alpha, targetAlpha);

        SetAlpha(newAlpha);

        // NOTE: to can end by == instead of >= for safety instead don't call SetAlpha(0) for last of fade task.

        if (newAlpha == targetAlpha)
        {
          // The callback runs before the task is cleared, and the next queued task is only taken
          // on the following frame.
          currentTask.Callback.SafeCall();

          currentTask = null;
        }
      }
    }

    /// <summary>
    /// Stores the rate rather than the duration, so a task's speed is fixed when it is queued.
    /// </summary>
    public class FadeTask
    {
      public float StartAlpha { get; private set; }
      public float EndAlpha { get; private set; }
      public float AddingAlphaPerSecond { get; private set; }
      public Action Callback { get; private set; }

      public FadeTask(float startAlpha, float endAlpha, float addingAlphaPerSecond, Action callback)
      {
        StartAlpha = startAlpha;
        EndAlpha = endAlpha;
        AddingAlphaPerSecond = addingAlphaPerSecond;
        Callback = callback;
      }
    }
  }
}
