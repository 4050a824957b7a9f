/*
 * Shows a countdown to the end of a challenged mission's period. SetMissionData computes the end
 * time from the frequency type, only for the Challenge state, and redraws at once. FixedUpdate
 * then redraws on every sixtieth step, and the text is hidden while there is no end time.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Belretec.Common;
using Belretec.Common.Storage;
using Belretec.Common.Enum;
using Belretec.Network.API.Models;
using Belretec.Treasure;

namespace Belretec.Mission
{
	public class MissionTimeCounter : MonoBehaviour
	{
		[SerializeField]
		private Text counterText = default;

		/// <summary>
		/// Null for non-challenge states, for Normal missions and for unknown frequency types; the
		/// text is then disabled.
		/// </summary>
		private DateTime? limitTime = null;
		private int frame = 0;

		private void FixedUpdate()
		{
			++frame;
			// Counts 1 to 59 and wraps back to 0, so UpdateText runs once in every 60 FixedUpdate
			// calls.
			frame %= 60;
			if (frame == 0) { UpdateText(); }
		}

		private void UpdateText()
		{
			if (limitTime != null)
			{
				counterText.enabled = true;
				DateTime now = TimeUtility.GetNow();
				TimeSpan span = limitTime.Value - now;
				// A span of zero or less shows the expiry message instead of a negative time.
				if (span.TotalMilliseconds > 0)
				{
					counterText.text = string.Format(
						"あと{0}", TimeUtility.SpanToStringHMMJapanese(span)
					);
				}
				else
				{
					counterText.text = string.Format(
						"時間切れ"
					);
				}
			}
			else
			{
				counterText.enabled = false;
			}
		}

		public void SetMissionData(MissionData missionData, MissionStatusInfo missionStatusInfo)
		{
			if (missionStatusInfo.StatusOnClient == MissionStatusTypeOnClient.Challenge)
			{
				limitTime = GetLimitTime(missionData.missionFrequencyType);
			}
			else
			{
				limitTime = null;
			}
			UpdateText();
		}

		private DateTime? GetLimitTime(int missionFrequencyType)
		{
			DateTime now = TimeUtility.GetNow();
			switch (missionFrequencyType)
			{
				case MissionFrequencyTypeNumber.Daily:
					// 毎日
					return MissionUIRoot.GetDailyMissionLimitTime(now);
				case MissionFrequencyTypeNumber.Weekly:
					// 毎週
					int daysParSunday = (int)now.DayOfWeek; // 日曜日からの経過日数
					DateTime today = new DateTime(now.Year, now.Month, now.Day);
					return today.AddDays(7 - daysParSunday);
				case MissionFrequencyTypeNumber.Monthly:
					// 毎月
					DateTime firstDayOfMonth = new DateTime(now.Year, now.Month, 1);
					// Midnight on the first of next month; AddMonths rolls December over into
					// January of the next year.
					return firstDayOfMonth.AddMonths(1);
				case MissionFrequencyTypeNumber.Normal:
					// 毎回
					return null;
				default:
					Debug.LogWarning("undefined mission frequency type: " + missionFrequencyType);
					return null;
			}
		}
	}
}
