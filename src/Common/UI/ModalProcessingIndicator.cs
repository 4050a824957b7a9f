/*
 * Defines an indicator that shows or hides a child object and sets an optional message, a modal
 * variant of it, and a record describing one piece of pending work. Both indicators use the canvas
 * camera mode and report IsPrefab as false.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Common.UI
{
	public class ModalProcessingIndicator : ProcessingIndicator
	{
		public override bool IsModal
		{
			get { return true; }
		}
	}

	public class ProcessingIndicator : UICanvas.UICanvasBehaviour
	{
		[SerializeField] private GameObject indicator;
		[SerializeField] private Text text;

		public override bool IsPrefab
		{
			get { return false; }
		}

		public override UICanvas.CanvasStackMode Mode
		{
			get { return Common.UI.UICanvas.CanvasStackMode.CameraMode; }
		}

		/// <summary>
		/// Show and hide call SetActive only when the state actually changes.
		/// </summary>
		public void ShowLoading()
		{
			if (indicator.activeSelf == false)
			{
				indicator.SetActive(true);
			}
		}

		/// <summary>
		/// Nothing happens when no Text is assigned; without an argument the default message is
		/// shown.
		/// </summary>
		public void SetMessage(string message = "通信中")
		{
			if (text != null)
			{
				text.text = message;
			}
		}

		public void HideLoading()
		{
			if (indicator.activeSelf)
			{
				indicator.SetActive(false);
			}
		}
	}
	
	public class ProcessingInfo
	{
		/// <summary>
		/// startTime holds this value until set, since the constructor takes no time.
		/// </summary>
		public const float UnknownTime = -1;
		
		public readonly long id;
		public readonly object worker;
		public readonly string reason;
		public float startTime;
		
		public ProcessingInfo(long id, object worker, string reason)
		{
			this.id = id;
			this.worker = worker;
			this.reason = reason;
			this.startTime = UnknownTime;
		}

		public override string ToString()
		{
			return String.Format("ProcessingInfo(id : {0}, worker : {1}, reason : {2}, startTime : {3})",
				id, worker, reason, startTime);
		}
	}
}
