/*
 * State ids for MyPage, used as keys in the root's child dictionary.
 */
using UnityEngine;
using Belretec.Common.UI;

namespace Belretec.MyPage
{
	public class MyPageState
	{
		public const int Normal				= 11;
		public const int OtherPlayer		= 12;
		public const int OpenDeckSelect		= 21;
	}
}
