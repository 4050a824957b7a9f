using System;
using System.Collections.Generic;
using Belretec.CharacterBody;
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using UnityEngine;

namespace Belretec.Card.UI.CardDetail
{
	/// <summary>
	/// The unit model of the card detail view: the card's body under modelParent, its poses and its
	/// self-introduction voice.
	/// </summary>
	public class CardDetailUnitModel : MonoBehaviour
	{
		private static readonly CaptainUnitBody.Pose[] RandomPoses =
		{
			CaptainUnitBody.Pose.WaveHandLeft,
			CaptainUnitBody.Pose.WaveHandRight,
			CaptainUnitBody.Pose.WaveHandBig,
			CaptainUnitBody.Pose.Gaze,
			CaptainUnitBody.Pose.ArmsFolded,
		};

		private const Situation HistoryVoiceSituation = Situation.SelfIntroduction;

		[SerializeField] private Transform modelParent = null;

		private CaptainUnitBody unitBody;
		private CaptainVoice voice;
		private long cardId = -1;

		/// <summary>
		/// Loads the card's body and voice; the same card again only shows the model. onLoaded comes
		/// once the body stands.
		/// </summary>
		public void Init(long cardId, DetailMode mode, Action onLoaded = null)
		{
			if (this.cardId == cardId && unitBody != null)
			{
				Show();
				StartHistoryVoice(mode);
				onLoaded.SafeCall();
				return;
			}
			this.cardId = cardId;
			Clear();
			StartCoroutine(CaptainUnitBody.InstantiateUnitBodyCR(cardId, body =>
			{
				if (this.cardId != cardId)
				{
					Destroy(body.gameObject);
					return;
				}
				unitBody = body;
				unitBody.transform.SetParent(modelParent != null ? modelParent : transform, false);
				Show();
				onLoaded.SafeCall();
			}));
			StartCoroutine(CaptainVoice.CreateCR(cardId, TalkStorage.Search(cardId, HistoryVoiceSituation), captainVoice =>
			{
				if (this.cardId != cardId)
				{
					Destroy(captainVoice.gameObject);
					return;
				}
				voice = captainVoice;
				voice.transform.SetParent(transform, false);
				StartHistoryVoice(mode);
			}));
		}

		/// <summary>
		/// The self-introduction is spoken on the history tab only.
		/// </summary>
		public void StartHistoryVoice(DetailMode mode)
		{
			if (mode == DetailMode.History && voice != null)
			{
				voice.Play(HistoryVoiceSituation);
			}
		}

		public void StartRandomAnimation()
		{
			if (unitBody == null)
			{
				return;
			}
			var pose = RandomPoses[UnityEngine.Random.Range(0, RandomPoses.Length)];
			unitBody.EnterPoseAnim(pose).Execute(() => ResetAnimation());
		}

		public void ResetAnimation()
		{
			if (unitBody != null)
			{
				unitBody.EnterPoseAnim(CaptainUnitBody.Pose.Idle).Execute();
			}
		}

		public void Hide()
		{
			if (unitBody != null)
			{
				unitBody.gameObject.SetActive(false);
			}
		}

		private void Show()
		{
			if (unitBody != null)
			{
				unitBody.gameObject.SetActive(true);
				ResetAnimation();
			}
		}

		private void Clear()
		{
			if (unitBody != null)
			{
				Destroy(unitBody.gameObject);
				unitBody = null;
			}
			if (voice != null)
			{
				Destroy(voice.gameObject);
				voice = null;
			}
		}
	}
}
