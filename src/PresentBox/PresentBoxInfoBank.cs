/*
 * Holds present details in a dictionary keyed by present id, with counting, enumeration and
 * lookup. There are two ways to add: AddRange keeps an existing entry and only warns, while
 * Overwrite replaces it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Belretec.Common;
using Belretec.Network.API.Models;
using Elrezo;

namespace Belretec.PresentBox {
	///<summary>プレゼント情報の入出力を一元化するクラス</summary>
	public class PresentBoxInfoBank {
		///<summary>プレゼント情報を管理するための辞書</summary>
		Dictionary<long, PresentBoxInfo> dictionary = new Dictionary<long, PresentBoxInfo>();

		///<summary>辞書の要素数</summary>
		public int Count
		{
			get
			{
				return dictionary.Count;
			}
		}

		///<summary>フィルターを適用した時の辞書の要素数</summary>
		public int FilteredCount(Func<PresentBoxInfo,bool> filter)
		{
			return dictionary.Values.Count(filter);
		}

		///<summary>辞書を列挙できるようにする</summary>
		public IEnumerable<PresentBoxInfo> Enumerate()
		{
			// Returns the dictionary's live value view, so later adds or clears show through to
			// callers still holding it.
			return dictionary.Values;
		}

		///<summary>プレゼント情報をIdから取得する</summary>
		public Option<PresentBoxInfo> GetDataById(long id)
		{
			// A miss is logged as an error and returned as None, so callers test IsDefined before
			// Get.
			if(dictionary.TryGetValue(id, out PresentBoxInfo result))
			{
				return new Some<PresentBoxInfo>(result);
			}
			else
			{
				UnityEngine.Debug.LogError($"cannot load present box info: {id}");
				return new None<PresentBoxInfo>();
			}
		}

		///<summary>プレゼント情報をまとめて辞書に追加する</summary>
		public void AddRange(IEnumerable<PresentBoxInfo> infos)
		{
			foreach (var info in infos)
			{
				var id = info.id;
				// A repeated id keeps the stored entry; the incoming one is dropped with a
				// warning.
				if (dictionary.ContainsKey(id))
				{
					UnityEngine.Debug.LogWarning($"present box info already exists: {id}");
				}
				else
				{
					dictionary.Add(id, info);
				}
			}
		}

		///<summary>プレゼント情報を辞書に上書きする</summary>
		public void Overwrite(IEnumerable<PresentBoxInfo> infos)
		{
			foreach (var info in infos)
			{
				var id = info.id;
				// Replaces an existing entry in place and adds ids not yet present.
				if (dictionary.ContainsKey(id))
				{
					dictionary[id] = info;
				}
				else
				{
					dictionary.Add(id, info);
				}
			}
		}

		///<summary>クリアする</summary>
		public void Clear()
		{
			dictionary.Clear();
		}
	}
}
