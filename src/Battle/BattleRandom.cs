/*
 * Wraps a seeded generator so that battle randomness can be reproduced from a seed. Init uses the
 * serialized seed when seedFixed is set, and otherwise draws a new seed from Unity's global
 * random; either way the chosen seed is stored back in Seed. A logical clone gets a fresh random
 * seed, while CloneRandom copies both the source's seed and its generator state.
 */
using System;
using Belretec.Battle.LogicalClone;
using Belretec.Common;
using Elrezo;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Belretec.Battle
{
	public class BattleRandom : MonoBehaviour, ILogicalCloneInitableGeneric, ILogicalCloneInitable<BattleRandom>
	{
		public int Seed
		{
			get
			{
				return seed;
			}
			set
			{
				seed = value;
			}
		}

		public void Init()
		{
			if (!this.seedFixed)
			{
				InitRandomSeed();
				return;
			}
			Init(Seed);
		}

		private void InitRandomSeed()
		{
			// Unity's integer Range excludes its max, so int.MaxValue itself is never drawn as a
			// seed.
			Init(UnityEngine.Random.Range(int.MinValue, int.MaxValue));
		}

		public void Init(int seed)
		{
			Seed = seed;
			random = new Common.SeededRandom(Seed);
		}

		public void LogicalCloneInit(BattleRandom source, LogicalCloneManager cm)
		{
			cm.RegisterObject(source, this);

			InitRandomSeed();
		}

		public void UpdateLogicalCloneReferences(LogicalCloneManager cm)
		{
		}

		public void CloneRandom(BattleRandom source)
		{
			Seed = source.Seed;
			random = source.random.Clone();
		}

		public float NextFloat()
		{
			return Convert.ToSingle(random.NextDouble());
		}

		public float Range(float min, float max)
		{
			if (min > max)
			{
				Debug.LogError("Invalid range arguments for BattleRandom.Range!");
				return 0f;
			}
			return Convert.ToSingle(random.NextDouble(min, max));
		}

		public int Next()
		{
			return random.Next();
		}

		public int Range(int min, int max)
		{
			if (min > max)
			{
				Debug.LogError("Invalid range arguments for BattleRandom.Range!");
				return 0;
			}
			// Only min greater than max is rejected, with a logged error and a result of 0; min
			// equal to max is passed straight to the generator.
			return random.Next(min, max);
		}

		[SerializeField]
		private bool seedFixed;

		private Common.SeededRandom random;

		[SerializeField]
		private int seed = -1;
	}
}
