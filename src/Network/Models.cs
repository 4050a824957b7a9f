/*
 * Maps the Info model classes used in API requests and responses to string type hints and back, so
 * polymorphic JSON can name the concrete class of an object. Each class carries an
 * InfoTypeAttribute whose name is its hint. InfoTypeHintTemplate lists the classes by hand, reads
 * each one's attribute once in its constructor, and fills two dictionaries for lookups in both
 * directions. Hints are exchanged under the field name infoType. A class missing from the list is
 * unknown to the template even if it carries the attribute.
 */
using System.Collections.Generic;
using Elrezo.Http;
using Elrezo.Json;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using System;
using System.Linq;
using Requests = Belretec.Network.API.Models.Requests;
using Responses = Belretec.Network.API.Models.Responses;

namespace Belretec.Network{

// Request/Responseに使用するメタ情報。
[InfoType("InfoBase")]
public class InfoBase{
	/// <summary>
	/// Subclasses that do not override this print the same fixed text, with no field values.
	/// </summary>
	public override string ToString() {
		return "InfoBase()";
	}
}

//
// InfoTypeAttribute
//
// InfoBaseを継承するクラスにつけるJSON生成用の型情報。
// 型情報をInfoType内のキーとした辞書を作成する。
// 注：Getしたときにアクセス例外が起きることのないように、クラス名とこのNameの内容を一致させておくこと
//
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public class InfoTypeAttribute : System.Attribute {
    /// <summary>
    /// The hint text; it becomes a dictionary key in InfoTypeHintTemplate, so it must be unique
    /// across all listed classes.
    /// </summary>
    private string typeName;
    
    //
    // コンストラクタ
    //
    public InfoTypeAttribute(string typeName){
        // Stored as given with no check; a null name would make the later dictionary insert throw
        // ArgumentNullException.
        this.typeName = typeName;
    }
    
    //
    // typeName
    //
    public string TypeName {
        // Read-only after construction, since the attribute exposes no setter.
        get { return typeName; }
    }
}

//
// InfoTypeHintTemplate
//
// InfoBaseに対する型ヒントテンプレート。クラスと型の辞書を作成する。
//
public class InfoTypeHintTemplate : Elrezo.Json.Template.TypeHintClassTemplate{
	//
	// 子クラス一覧
    // Overrideしたafterメソッド内でnew typeof()しても良いが、ログの拾いにくさから手動で更新する方針。
	//
	private System.Type[] classes = {
		typeof( Requests.OwnedTilesRequestInfo ),
		typeof( Requests.OtherUsersOwnedTilesRequestInfo ),
		typeof( Requests.EncyclopediaRequestInfo ),
		typeof( Requests.OwnedCardsRequestInfo ),
		typeof( Requests.AllDecksRequestInfo ),
		typeof( Requests.DeckRequestInfo ),
		typeof( Requests.FlauntOwnedCardRequestInfo ),
		typeof( Requests.GetFlauntCardRequestInfo ),
		typeof( Requests.UserRequestInfo ),
		typeof( Requests.GetUserRequestInfo ),
		typeof( Requests.UserStatusRequestInfo ),
		typeof( Requests.LinkedGoogleAccountRequestInfo ),
		typeof( Requests.GetSettingRequestInfo ),
		typeof( Requests.CheckReceivedLoginBonusRequestInfo ),
		typeof( Requests.ProductsRequestInfo ),
		typeof( Requests.StageRecordsRequestInfo ),
		typeof( Requests.OpenBoxListRequestInfo ),
		typeof( Requests.UnopenBoxListRequestInfo ),
		typeof( Requests.PaymentAppleListRequestInfo ),
		typeof( Requests.PaymentGoogleListRequestInfo ),
		typeof( Requests.NewsListRequestInfo ),
		typeof( Requests.StatusesRequestInfo ),
		typeof( Requests.OwnedItemsRequestInfo ),
		typeof( Requests.GachaStatusesRequestInfo ),
		typeof( Requests.AllEventsRequestInfo ),
		typeof( Requests.BattleEventRecordsRequestInfo ),
        typeof( Requests.BattleEventRankingRequestInfo ),
		typeof( Requests.OwnedFormationsRequestInfo ),
		typeof( Requests.HistoriesRequestInfo ),

		typeof( Responses.OwnedTilesResponseInfo ),
        typeof( Responses.MoveOwnedTilesResponseInfo ),
		typeof( Responses.PickFromOwnedTilesResponseInfo ),
        typeof( Responses.UpgradeOwnedTileResponseInfo ),
		typeof( Responses.TileSellResponseInfo ),
        typeof( Responses.OtherUsersOwnedTilesResponseInfo ),
        typeof( Responses.TileLockResponseInfo ),
        typeof( Responses.EncyclopediaResponseInfo ),
		typeof( Responses.OwnedCardsResponseInfo ),
		typeof( Responses.AllDecksResponseInfo ),
        typeof( Responses.DeckRenameResponseInfo ),
        typeof( Responses.SetDeckParamsResponseInfo ),
		typeof( Responses.DeckResponseInfo ),
		typeof( Responses.LockResponseInfo ),
		typeof( Responses.SellResponseInfo ),
		typeof( Responses.CompositeResponseInfo ),
		typeof( Responses.EvolutionResponseInfo ),
        typeof( Responses.LimitBreakResponseInfo ),
        typeof( Responses.SetFlauntDeckResponseInfo ),
        typeof( Responses.FlauntOwnedCardResponseInfo ),
        typeof( Responses.GetFlauntCardResponseInfo ),
		typeof( Responses.UserResponseInfo ),
		typeof( Responses.GetUserResponseInfo ),
		typeof( Responses.UserStatusResponseInfo ),
		typeof( Responses.CreateUserResponseInfo ),
		typeof( Responses.LoginResponseInfo ),
        typeof( Responses.LoginGoogleAccountResponseInfo ),
        typeof( Responses.LinkedGoogleAccountResponseInfo ),
        typeof( Responses.VerifyGoogleAccountResponseInfo ),
        typeof( Responses.ModifyNameResponseInfo ),
        typeof( Responses.ModifyCommentResponseInfo ),
        typeof( Responses.UpdateTokenResponseInfo ),
		typeof( Responses.GetSettingResponseInfo ),
		typeof( Responses.UpdateSettingResponseInfo ),
		typeof( Responses.ModifyFlauntDeckNameResponseInfo ),
		typeof( Responses.AddExtendMaxOwnedCardResponseInfo ),
		typeof( Responses.CheckReceivedLoginBonusResponseInfo ),
		typeof( Responses.ReceiveLoginBonusResponseInfo ),
		typeof( Responses.TutorialProgressResponseInfo ),
		typeof( Responses.TutorialFinishResponseInfo ),
		typeof( Responses.ProductsResponseInfo ),
		typeof( Responses.BuyProductResponseInfo ),
		typeof( Responses.VersionAllResponseInfo ),
		typeof( Responses.StageRecordsResponseInfo ),
		typeof( Responses.StageStartResponseInfo ),
		typeof( Responses.StageCancelResponseInfo ),
		typeof( Responses.StageFinishResponseInfo ),
		typeof( Responses.UpdateBoxStateResponseInfo ),
		typeof( Responses.OpenBoxListResponseInfo ),
		typeof( Responses.UnopenBoxListResponseInfo ),
		typeof( Responses.ReceiveResponseInfo ),
		typeof( Responses.SerialCodeResponseInfo ),
		typeof( Responses.PaymentAppleListResponseInfo ),
		typeof( Responses.PaymentGoogleListResponseInfo ),
		typeof( Responses.PaymentAppleVerifyResponseInfo ),
		typeof( Responses.PaymentGoogleVerifyResponseInfo ),
		typeof( Responses.PurchaseDirectlyResponseInfo ),
		typeof( Responses.NewsListResponseInfo ),
		typeof( Responses.WrappedSequentialResponseInfo ),
		typeof( Responses.StatusesResponseInfo ),
		typeof( Responses.MissionRewardReceivesResponseInfo ),
		typeof( Responses.UseResponseInfo ),
		typeof( Responses.UseForCardResponseInfo ),
		typeof( Responses.OwnedItemsResponseInfo ),
		typeof( Responses.DrawGachaResponseInfo ),
		typeof( Responses.GachaStatusesResponseInfo ),
		typeof( Responses.AllEventsResponseInfo ),
		typeof( Responses.BattleEventRecordsResponseInfo ),
        typeof( Responses.BattleEventRankingResponseInfo ),
		typeof( Responses.BattlePairingRequestResponseInfo ),
		typeof( Responses.BattlePairingCancelResponseInfo ),
		typeof( Responses.BattlePairingAcceptResponseInfo ),
		typeof( Responses.BattleApiEventsResponseInfo ),
		typeof( Responses.ResultResponseInfo ),
		typeof( Responses.ResignResponseInfo ),
		typeof( Responses.BattleApiEventConflictResponseInfo ),
		typeof( Responses.OwnedFormationsResponseInfo ),
		typeof( Responses.HistoriesResponseInfo ),
		typeof( Responses.CreateCodeResponseInfo ),
		typeof( Responses.JoinCodeResponseInfo ),
	    typeof( Responses.LeaveCodeResponseInfo ),
        typeof( Responses.OperationResponseInfo ),
        typeof( Responses.ReadyForBattleResponseInfo ),
        typeof( Responses.SendLogResponseInfo ),

		typeof( OwnedTileInfo ),
		typeof( OwnedTilePositionInfo ),
		typeof( OwnedTileAppendInfo ),
		typeof( PickInfo ),
		typeof( OwnedCardInfo ),
		typeof( DeckInfo ),
		typeof( DeckCardInfo ),
		typeof( FlauntCardInfo ),
		typeof( UserInfo ),
        typeof( ModifyNameInfo ),
		typeof( UserStatusInfo ),
		typeof( BoostInfo ),
		typeof( UserTreasureInfo ),
		typeof( RationInfo ),
        typeof( TreasureGainInfo ),
		typeof( RewardTreasureInfo ),
		typeof( CostTreasureInfo ),
		typeof( TreasureInfo ),
		typeof( TreasureCardInfo ),
		typeof( TreasureTileInfo ),
		typeof( TreasureItemInfo ),
		typeof( DeviceTokenInfo ),
		typeof( SettingInfo ),
        typeof( VerifyGoogleAccountInfo ),
		typeof( CreateUserInfo ),
		typeof( TutorialProgressInfo ),
		typeof( TutorialProgressMetaInfo ),
		typeof( ShopBuyGoodsInfo ),
		typeof( ShopGoodsInfo ),
		typeof( ResourceVersionInfo ),
		typeof( StageRecordInfo ),
		typeof( StageStartRequestSelfInfo ),
		typeof( StageRewardInfo ),
		typeof( PresentBoxInfo ),
		typeof( PresentBoxCardInfo ),
		typeof( PresentBoxTileInfo ),
		typeof( PresentBoxItemInfo ),
		typeof( PaymentItemInfo ),
		typeof( PaymentAdditionInfo ),
		typeof( PaymentResultInfo ),
		typeof( PaymentAdditionCardInfo ),
		typeof( PaymentAdditionTileInfo ),
		typeof( PaymentAdditionItemInfo ),
		typeof( NewsInfo ),
		typeof( MissionStatusInfo ),
		typeof( MissionProgressInfo ),
		typeof( MissionRewardInfo ),
		typeof( OwnedItemInfo ),
		typeof( GachaTreasureInfo ),
		typeof( GachaStatusInfo ),
		typeof( AllEventInfo ),
		typeof( EventInfo ),
		typeof( BannerInfo ),
		typeof( EffectInfo ),
		typeof( BattleEventInfo ),
		typeof( LimitedQuestInfo ),
		typeof( LimitedGachaInfo ),
		typeof( BattleEventRecordInfo ),
        typeof( BattleEventRankingUserInfo ),
		typeof( CaptainStatusInfo ),
		typeof( BattleApiEventInfo ),
		typeof( BattleApiResultEventInfo ),
		typeof( BattleApiResignEventInfo ),
		typeof( BattleApiErrorEventInfo ),
		typeof( CaptainColorSelfInfo ),
		typeof( BattlePairingRequestSelfInfo ),
		typeof( BattlePairingOpponentInfo ),
		typeof( CaptainColorOpponentInfo ),
		typeof( SquareLocInfo ),
		typeof( BattleResultInfo ),
		typeof( BattleRewardInfo ),
		typeof( BattleHistoryInfo ),
		typeof( BattleHistoryCardInfo ),
		typeof( OperationInfo ),
		typeof( MoveInfo ),
		typeof( SwapInfo ),
		typeof( SkillInfo ),
        typeof( BattleApiOperationEventInfo ),
        typeof( BattleApiReadyEventInfo ),
        
        typeof( AnalyticsInfo ),
        typeof( AnalyticsCaptainInfo ),
        typeof( AnalyticsPlayerInfo ),
        typeof( AnalyticsOneBattleInfo ),
        typeof( AnalyticsOneSingleBattleInfo ),
        typeof( AnalyticsOneMultiBattleInfo ),
        typeof( AnalyticsInitFormation ),
        typeof( AnalyticsTurnInfo ),
        typeof( AnalyticsChargeInfo ),
        typeof( AnalyticsAttackInfo ),
        typeof( AnalyticsSkillInfo ),
        typeof( AnalyticsPassiveSkillInfo ),
        typeof( AnalyticsDeathInfo ),
        typeof( AnalyticsOperationMoveInfo )
	};
	/// <summary>
	/// ResponseInfoBase is kept apart from the hand-maintained list and appended to it by the
	/// Classes property, so the base type gets a hint of its own.
	/// </summary>
	private System.Type[] baseClasses = {
		typeof( ResponseInfoBase ) // 多態なので、レスポンスのパース時を含め、ResponseInfoBaseも登録する必要がある
	};
	/// <summary>
	/// Hint text to class, used by HintToType; keys are the attribute names.
	/// </summary>
	private System.Collections.Generic.Dictionary<string,System.Type> hintToType = new System.Collections.Generic.Dictionary<string, System.Type>();
	/// <summary>
	/// Class to hint text, used by TypeToHint; it is filled in the same loop as hintToType, so the
	/// two stay mirror images.
	/// </summary>
	private System.Collections.Generic.Dictionary<System.Type,string> typeToHint = new System.Collections.Generic.Dictionary<System.Type, string>();

    //
    // InfoTypeHintTemplate
    //
    public InfoTypeHintTemplate( TemplateRepository repo ) : base( repo ){
        // Field initializers run before the base constructor call, so classes, baseClasses and
        // both dictionaries already exist here. The loop visits each listed class in order and
        // then ResponseInfoBase.
        foreach( var cls in Classes ){
            // Looked up with inherit set to false, matching Inherited = false on the attribute, so
            // each listed class needs its own InfoType attribute. A class without one makes index
            // 0 throw IndexOutOfRangeException and aborts construction.
            var att = (InfoTypeAttribute)cls.GetCustomAttributes( typeof(InfoTypeAttribute), false )[0];
			// Dictionary.Add throws ArgumentException on a repeated key, so two classes sharing
			// one hint name, or a class listed twice, stop the constructor here.
			hintToType.Add( att.TypeName, cls );
			typeToHint.Add( cls, att.TypeName );
        }
    }
	/// <summary>
	/// Unlisted types return null instead of throwing. For example, TypeToHint(typeof(InfoBase))
	/// returns null, because InfoBase carries the attribute "InfoBase" but is in neither classes
	/// nor baseClasses.
	/// </summary>
	public override string TypeToHint( Type t ){
		if( typeToHint.ContainsKey(t) ) return typeToHint[t];
		return null;
	}
	/// <summary>
	/// Same contract in reverse: a hint no listed class produced, such as a misspelled name,
	/// returns null, while a null hint makes ContainsKey throw ArgumentNullException.
	/// </summary>
	public override Type HintToType( string hint ){
		if( hintToType.ContainsKey(hint) ) return hintToType[hint];
		return null;
	}
	/// <summary>
	/// Builds the set the constructor registers: the listed classes in their written order,
	/// followed by ResponseInfoBase.
	/// </summary>
	public override Type[] Classes { get {
		// Concat and ToArray produce a new array on every read, so changing a returned array does
		// not affect later reads or the stored lists.
		return classes.Concat( baseClasses ).ToArray();
	}}
	/// <summary>
	/// The field name, reported to the base template, under which the hint string is stored.
	/// </summary>
	public override string HintField { get { return "infoType"; }}
}

}
