/*
 * Converts a player's turn between the network event form, a list of MoveInfo and SkillInfo
 * entries, and PlayerOperation's own list of move and skill operations, keeping entry order both
 * ways. DataCollector is a scene component that appends one record per battle event to its public
 * lists, each stamped with the controller's turn count at the moment of registering; nothing here
 * removes records. For logical cloning it maps its source to itself and rebinds its singletons
 * reference through the clone manager.
 */
using System.Collections.Generic;
using Belretec.Battle.LogicalClone;
using Belretec.Battle;
using Belretec.Network.API.Models;
using UnityEngine;
using Belretec.Common.Enum;

using Debug = UnityEngine.Debug;

namespace Belretec.Battle
{
	/// <summary>
	/// プレイヤーの選択した操作
	/// </summary>
	public class PlayerOperation
	{
		//------------------------------------------------------------------//
		/// <summary>
		/// プレイヤーの一つの操作
		/// </summary>
		public abstract class Operation
		{

		}

		/// <summary>
		/// 移動操作
		/// </summary>
		public class OperationMove : Operation
		{
			/// <summary>
			/// Swaps kept in the order they arrived; FromEvent and MakeOperationInfoList both
			/// preserve this order.
			/// </summary>
			public List<Unit.SwapMove> swaps;

			public OperationMove()
			{
				swaps = new List<Unit.SwapMove>();
			}
			public OperationMove(List<Unit.SwapMove> swaps)
			{
				this.swaps = swaps;
			}
		}


		/// <summary>
		/// 必殺技の発動操作
		/// </summary>
		public class OperationSkill : Operation
		{
			public UnitColor color;

			public OperationSkill(UnitColor color)
			{
				this.color = color;
			}
		}
		//------------------------------------------------------------------//

		public List<Operation> operations = new List<Operation>();

		public PlayerOperation()
		{
		}

		/// <summary>
		/// Reports a turn with no operations through IsNullOrEmpty; SkipOperation yields such an
		/// instance because the field initializer leaves its list empty.
		/// </summary>
		public bool IsSkip
		{
			get
			{
				return operations.IsNullOrEmpty();
			}
		}

		/// <summary>
		/// Builds a new instance on every access, so a caller may add to the result without
		/// affecting any other skip.
		/// </summary>
		public static PlayerOperation SkipOperation
		{
			get
			{
				var operations = new PlayerOperation();
				return operations;
			}
		}


		/// <summary>
		/// Walks the event's entries in order: a MoveInfo becomes an OperationMove, a SkillInfo
		/// becomes an OperationSkill, and any other entry type is dropped without a record. A null
		/// ei.operations makes the foreach throw.
		/// </summary>
		public static PlayerOperation FromEvent(BattleApiOperationEventInfo ei)
		{
			var operations = new PlayerOperation();
			operations.operations = new List<Operation>();

			foreach (var o in ei.operations)
			{
				if (o is MoveInfo)
				{
					MoveInfo mi = o as MoveInfo;
					var swapOp = new OperationMove();
					operations.operations.Add(swapOp);
					foreach (var move in mi.swaps)
					{
						// Each event swap becomes one SwapMove built from its from square and then
						// its to square.
						swapOp.swaps.Add(new Unit.SwapMove(
							new Square.SquareLoc(move.from.x, move.from.y),
							new Square.SquareLoc(move.to.x, move.to.y))
						);
					}
				}
				else if (o is SkillInfo)
				{
					SkillInfo skillInfo = o as SkillInfo;
					// The raw integer is cast straight to UnitColor with no range check, so the
					// event's numbering has to match the enum's.
					operations.operations.Add(new OperationSkill((UnitColor)skillInfo.color));
				}
			}

			return operations;
		}

		/// <summary>
		/// Reverse of FromEvent: builds the network list in the same order, one MoveInfo carrying
		/// all swaps per move and one SkillInfo per skill, with the color sent as its integer enum
		/// value. Any other subtype is skipped, and an empty operations list gives an empty result.
		/// </summary>
		public List<OperationInfo> MakeOperationInfoList()
		{
			var operationInfos = new List<OperationInfo>();

			foreach (var operation in operations)
			{
				if (operation is OperationMove)
				{
					var moveInfo = new MoveInfo();
					moveInfo.swaps = new List<SwapInfo>();
					operationInfos.Add(moveInfo);
					foreach (var swapMove in (operation as OperationMove).swaps)
					{
						moveInfo.swaps.Add(new SwapInfo(
							new SquareLocInfo(swapMove.selected.x, swapMove.selected.y),
							new SquareLocInfo(swapMove.target.x, swapMove.target.y)
						));
					}
				}
				else if (operation is OperationSkill)
				{
					UnitColor color = (operation as OperationSkill).color;
					operationInfos.Add(new SkillInfo((int)color));
				}
			}
			return operationInfos;
		}


	}

	/// <summary>
	/// 戦闘のデータを収集するクラス
	/// </summary>
	public class DataCollector : MonoBehaviour, ILogicalCloneInitableGeneric, ILogicalCloneInitable<DataCollector>
	{
		//------------------------------------------------------------------//
		// 各データ
		public struct OneAttack
		{
			public Captain captain;
			public int turn; // ターン数
			/// <summary>
			/// Front-line distance of the square the attacker stood on when it attacked.
			/// </summary>
			public int attackerDistanceFromFront;

			/// <summary> 前線から何個目のユニットにあたったか </summary>
			public List<int> struckCaptainsDistances ;
			public List<int> struckSoldiersDistances ;


			public OneAttack(Captain captain, int turn, int attackerDistanceFromFront,
				List<int> struckCaptainsDistances, List<int> struckSoldiersDistances)
			{
				this.captain = captain;
				this.turn = turn;
				this.attackerDistanceFromFront = attackerDistanceFromFront;
				this.struckCaptainsDistances = struckCaptainsDistances;
				this.struckSoldiersDistances = struckSoldiersDistances;
			}

			/// <summary>
			/// Counts are the list lengths; an attack striking a captain at distance 0 and soldiers
			/// at 1 and 2 reports 1 captain and 2 soldiers.
			/// </summary>
			public int StruckCaptainsCount
			{
				get
				{
					return struckCaptainsDistances.Count;
				}
			}

			public int StruckSoldiersCount
			{
				get
				{
					return struckSoldiersDistances.Count;
				}
			}
		}

		public struct OneSkillActivation
		{
			public Captain captain;
			public int turn;

			public OneSkillActivation(Captain captain, int turn)
			{
				this.captain = captain;
				this.turn = turn;
			}
		}

		public struct OneChargeAttempt
		{
			public Captain captain;
			public int turn;
			public int amount;

			/// <summary> チャージに成功/失敗 </summary>
			public bool successful;

			public OneChargeAttempt(Captain captain, int turn, int amount, bool successful)
			{
				this.captain = captain;
				this.turn = turn;
				this.amount = amount;
				this.successful = successful;
			}
		}

		public struct OnePush
		{
			public Player pusher;
			public int turn;

			public OnePush(Player pusher, int turn)
			{
				this.pusher = pusher;
				this.turn = turn;
			}
		}

		public struct OneComboCount
		{
			public Player player;
			public int turn;
			public int comboCount;
			/// <summary>
			/// Set by RegisterComboCount from the player's living captain count, not from the
			/// combo's colors.
			/// </summary>
			public int colorCount;

			public OneComboCount(Player player, int turn, int comboCount, int colorCount)
			{
				this.player = player;
				this.turn = turn;
				this.comboCount = comboCount;
				this.colorCount = colorCount;
			}
		}

		public struct OneColorsAlive
		{
			public Player player;
			public int turn;
			public int colorsAlive;

			public OneColorsAlive(Player player, int turn, int colorsAlive)
			{
				this.player = player;
				this.turn = turn;
				this.colorsAlive = colorsAlive;
			}
		}

		public struct OneCaptainDeath
		{
			public Captain captain;
			public int turn;

			public OneCaptainDeath(Captain captain, int turn)
			{
				this.captain = captain;
				this.turn = turn;
			}
		}
		//------------------------------------------------------------------//

		[SerializeField]
		private Singletons singletons;
		public Singletons Singletons
		{
			get
			{
				return singletons;
			}
		}
		/// <summary>
		/// Every record's turn is read here when its Register method runs, so an event registered
		/// after the turn advances is stamped with the later turn.
		/// </summary>
		private int TurnCount
		{
			get
			{
				return Singletons.controller.TurnCount;
			}
		}

		//------------------------------------------------------------------//
		// 収集するデータ
		public List<OneAttack> attacks = new List<OneAttack>();
		public List<OneSkillActivation> skillActivations = new List<OneSkillActivation>();
		public List<OneChargeAttempt> chargeAttempts = new List<OneChargeAttempt>();
		public List<OnePush> pushes = new List<OnePush>();
		public List<OneComboCount> comboCounts = new List<OneComboCount>();
		public List<OneColorsAlive> colorsAlive = new List<OneColorsAlive>();
		public List<OneCaptainDeath> captainDeaths = new List<OneCaptainDeath>();
		//------------------------------------------------------------------//





		public void LogicalCloneInit(DataCollector source, LogicalCloneManager cm)
		{
			// Records the source-to-this pair so the clone manager can redirect references to the
			// source collector onto this copy.
			cm.RegisterObject(source, this);
		}

		public void UpdateLogicalCloneReferences(LogicalCloneManager cm)
		{
			// Passes singletons by reference so the manager can swap it for the clone's
			// counterpart; the collected lists are not touched here.
			cm.UpdateThis(ref singletons);
		}


		/// <summary>
		/// Builds a fresh dictionary on each access by grouping all captains under their Owner,
		/// keeping AllCaptains order within each player; a player with no captains gets no key.
		/// </summary>
		public Dictionary<Player, List<Captain>> Decks
		{
			get
			{
				var result = new Dictionary<Player, List<Captain>>();
				foreach (var captain in Singletons.players.AllCaptains)
				{
					List<Captain> list;
					if (!result.TryGetValue(captain.Owner, out list))
					{
						list = new List<Captain>();
						result.Add(captain.Owner, list);
					}
					list.Add(captain);
				}
				return result;
			}
		}

		/// <summary>
		/// Splits struck units into captains and soldiers and records each one's front-line
		/// distance as it is at the time of the call. With an empty collection both lists stay
		/// empty and the attack is still recorded.
		/// </summary>
		public void RegisterAttack(Captain attacker, Square attackerPosition, ICollection<Unit> struckUnits)
		{
			var struckCaptainsDistances = new List<int>();
			var struckSoldiersDistances = new List<int>();

			foreach (var unit in struckUnits)
			{
				var dist = unit.Square.DistanceFromFront;
				if (unit.IsCaptainUnit)
				{
					struckCaptainsDistances.Add(dist);
				}
				else
				{
					struckSoldiersDistances.Add(dist);
				}
			}
			attacks.Add(new OneAttack(attacker, TurnCount, attackerPosition.DistanceFromFront, struckCaptainsDistances, struckSoldiersDistances));
		}

		public void RegisterSkillActivation(Captain captain)
		{
			skillActivations.Add(new OneSkillActivation(captain, TurnCount));
		}

		public void RegisterChargeAttempt(Captain captain, int amount, bool successful)
		{
			chargeAttempts.Add(new OneChargeAttempt(captain, TurnCount, amount, successful));
		}

		public void RegisterPush(Player pusher)
		{
			pushes.Add(new OnePush(pusher, TurnCount));
		}

		/// <summary>
		/// Adds count separate records, all with the same turn; for example 3 adds three entries,
		/// and zero or a negative count adds nothing.
		/// </summary>
		public void RegisterPush(Player pusher, int count)
		{
			for (int i = 0; i < count; i++)
			{
				RegisterPush(pusher);
			}
		}


		public void RegisterComboCount(Player player, int comboCount)
		{
			comboCounts.Add(new OneComboCount(player, TurnCount, comboCount, player.camp.CaptainsAliveCount));
		}

		public void RegisterColorsAlive(Player player)
		{
			colorsAlive.Add(new OneColorsAlive(player, TurnCount, player.camp.CaptainsAliveCount));
		}
		public void RegisterCaptainDeath(Captain captain)
		{
			captainDeaths.Add(new OneCaptainDeath(captain, TurnCount));
		}


	}
}
