/*
 * Holds the shared network state for the game client: the JSON serializer, the login data and an
 * authenticated client, plus one lazily built API manager per feature area. Init reads the stored
 * mode, loads the login data, and builds the client only when an access token exists or dummy mode
 * is on. Login, account creation and Google sign-in each write the returned account or session key
 * into the shared LoginData, and the last three then rebuild the client from it. Each manager
 * keeps whichever client existed when it was first read, so CleanManager has to run before
 * managers pick up a rebuilt client.
 */
using System;
using System.Collections;
using Elrezo.Concurrent;
using Elrezo.Json;
using Belretec.Common;
using Belretec.Network.API;
using Belretec.Network.API.Calls;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Common.Storage.Local;

namespace Belretec.Network {
	public class NetworkMaster {
		public string googleId = null;
		/// <summary>
		/// This field initializer, the setter and ResetAPIErrorHandler all fall back to a fresh
		/// SimpleAPIErrorHandler, so none of these paths leaves the handler null.
		/// </summary>
		private IAPIErrorHandler currentHandler = new SimpleAPIErrorHandler();

		private NetworkMaster(){
			// Any value other than 1 leaves IsDummyMode false; InitAsDummyMode overwrites this
			// value before calling Init.
			NetWorkMode = 5;
		}
		/// <summary>
		/// Created when the class is first used. DeleteAccessToken swaps in a new instance, so
		/// callers that kept an earlier reference keep the old object.
		/// </summary>
		private static NetworkMaster instance = new NetworkMaster();
		private Jsonizer jsonizer;
		private BelretecClient client;
		private LoginData loginData;
		private int NetWorkMode;
		/// <summary>
		/// The handler is kept here as well as on the client so that InitClient can attach it again
		/// each time a new client is created.
		/// </summary>
		private Action<Future, BelretecClient> onStartCommunicate;

		private UserManager userManager;
		private UserIslandManager userIslandManager;
		private BattleRestManager battleRestManager;
		private AnalyticsManager analyticsManager;
		private UserCardManager userCardManager;
		private GachaManager gachaManager; 
		private OperationManager operationManager;
		private PaymentManager paymentManager;
		private ItemManager itemManager;
		private QuestManager questManager;
		private EventManager eventManager;
		private PresentManager presentManager;
		private ShopManager shopManager;
		private ResourceManager resourceManager;
		private MissionManager missionManager;
		private MyPageManager myPageManager;
		private MultiManager multiManager;
		private TutorialManager tutorialManager;
		
		/// <summary>
		/// Drops every cached manager so the next property read builds it again. InitClient does
		/// not call this, so managers built before a client rebuild keep the earlier client until
		/// this runs.
		/// </summary>
		public void CleanManager(){
			this.userIslandManager  = null;
			this.userCardManager    = null;
			this.userManager        = null;
			this.tutorialManager    = null;
			this.shopManager        = null;
			this.resourceManager    = null;
			this.questManager       = null;
			this.presentManager     = null;
			this.paymentManager     = null;
			this.operationManager   = null;
			this.multiManager       = null;
			this.myPageManager      = null;
			this.missionManager     = null;
			this.itemManager        = null;
			this.gachaManager       = null;
			this.eventManager       = null;
			this.battleRestManager  = null;
			this.analyticsManager   = null;
		}
		#region APIエラーハンドリングの処理
		/// <summary>
		/// OnBeforeSceneLoadEvent invokes the subscribers and then removes them all, so each
		/// subscription fires at most once, on the next scene transition.
		/// </summary>
		public event Action ApiCloseEvent;
		#endregion
		public static NetworkMaster Instance {
			get {
				return instance;
			}
		}

		/// <summary>
		/// Unhooks the scene-load handler that Init subscribed. The null check covers the case
		/// where the transition manager is already gone.
		/// </summary>
		private void OnDestroy()
		{
			if(SceneTransitionManager.Instance != null)
			{
				SceneTransitionManager.Instance.BeforeSceneLoad -= OnBeforeSceneLoadEvent;
			}
		}

		public Jsonizer Jsonizer
		{
			get
			{
				return this.jsonizer;
			}
		}

		public BelretecClient BelretecClient
		{
			get
			{
				return this.client;
			}
		}

		public LoginData LoginData
		{
			get
			{
				return this.loginData;
			}
		}

		public bool IsDummyMode
		{
			get
			{
				return NetWorkMode == 1;
			}
		}

		public void Init()
		{
			SceneTransitionManager.Instance.BeforeSceneLoad += OnBeforeSceneLoadEvent;

			// A stored mode other than 5 wipes the saved token; a missing key reads as 0 and takes
			// this path too. DeleteAccessToken then builds and initializes a replacement
			// singleton, so this instance returns with no jsonizer and no client.
			var lastVersion = UnityEngine.PlayerPrefs.GetInt("Config.Mode");
			if (lastVersion != 5)
			{
				UnityEngine.PlayerPrefs.SetInt("Config.Mode", 5);
				DeleteAccessToken();
				return;
			}

			// The jsonizer has to exist first because the client is created from it.
			this.InitJsonizer();
			this.loginData = new LoginData();
			// Without a saved token, and outside dummy mode, the client stays null until
			// CreateUser, CreateAccount or LoginWithGoogleAccount stores an account and calls
			// InitClient.
			if (this.loginData.ExistAccessToken || this.IsDummyMode)
			{
				this.InitClient();
			}
		}

		public void InitAsDummyMode ()
		{
			// This has to be set before Init so that IsDummyMode lets InitClient run without a
			// saved token.
			this.NetWorkMode = 1;
			this.Init();
		}

		private void InitJsonizer()
		{
			this.jsonizer = Jsonizer.Default;
			// Registers the type-hint template against the jsonizer's own repository before any
			// client is built with it.
			this.jsonizer.RegisterTemplate(new InfoTypeHintTemplate(this.jsonizer.Repo));
		}

		private void InitClient()
		{
			this.CleanMemory();
			UnityEngine.Debug.Log("Init Client");
			// The client is built from the current loginData, so it picks up whatever account and
			// session key were stored just before this call.
			this.client = BelretecClient.Create(this.loginData, this.jsonizer);
			if (onStartCommunicate != null) {
				client.OnStartCommunicate += onStartCommunicate;
			}
		}

		public Action<Future, BelretecClient> OnStartCommunicate
		{
			get
			{
				return this.onStartCommunicate;
			}
			set
			{
				// Detaches the old handler from the live client before the swap, so the client
				// never carries both. If no client exists yet, the value is only stored, and
				// InitClient attaches it later.
				if (this.onStartCommunicate != null && this.client != null) {
					this.client.OnStartCommunicate -= this.onStartCommunicate;
				}
				this.onStartCommunicate = value;
				if (this.client != null) {
					this.client.OnStartCommunicate += value;
				}
			}
		}

		// SceneTransitionManagerのシーン遷移で呼ばれる！
		public void OnBeforeSceneLoadEvent(object sender, SceneTransitionManager.SceneEventArgs e)
		{
			ApiCloseEvent.SafeCall();
			// Clearing after the call also removes any handler that subscribes again from inside
			// its own callback.
			ApiCloseEvent = null;
		}

		public bool IsLogin {
			get {
				// All three conditions must hold. A token alone is not enough: the session key is
				// set only by Login, CreateUser, CreateAccount or LoginWithGoogleAccount, and
				// Logout clears it.
				return loginData != null 
					&& loginData.ExistAccessToken 
					&& loginData.SessionKey != null;
			}
		}

		/// <summary>
		/// The request goes through UserManager and so uses the authenticated client. On success
		/// the session key is saved before onSuccess runs, so IsLogin is already true inside that
		/// callback.
		/// </summary>
		public IEnumerator Login(Action onSuccess, Action onFailed) {

			return this.UserManager.Login()
				.CoComplete((Result<LoginResponseInfo> result) => {
					if (result != null
					    && !result.HasError
					    && result.Result != null) {
						loginData.SetSessionKey(result.Result.sessionKey);		
						onSuccess();
					} else {
						UnityEngine.Debug.LogWarning("Login failed !!");
						// A null result reaches this branch too, so it is reported as a failure
						// without error handling.
						if (result == null) {
							onFailed.SafeCall();
							return;
						}
						// onFailed is passed both inside the error-code callback and as the second
						// argument, so the caller's failure path runs through whichever of them
						// ErrorHandling invokes.
						result.ErrorHandling(errorCode =>
						{
							onFailed.SafeCall();
							return;
						}, onFailed);
					}
				});
		}

		public bool Logout() {
			if (loginData != null) {
				// Only the session key is cleared and the account stays saved, so IsLogin becomes
				// false while a later Login can still obtain a new key. The method returns false
				// only when no login data was ever created.
				loginData.SetSessionKey(null);
				return true;
			} else {
				return false;
			}
		}

        [Obsolete("CreateUser is deprecated. Use CreateAccount instead.")]
        public Future<CreateUserResponseInfo> CreateUser()
		{
			// No account exists yet, so the request uses a client without auth. The mapped
			// callback then stores the account and session key and rebuilds the authenticated
			// client from them.
			BelretecClient client = BelretecClient.CreateWithoutAuth(this.jsonizer);
			UserCall userAccess = new UserCall(client);
			Future<CreateUserResponseInfo> future = userAccess.CreateUser().Call();
			return future.Map(delegate (CreateUserResponseInfo createUserResponseInfo) {
				UnityEngine.Debug.Log("Success to create user: " + createUserResponseInfo);
				this.loginData.SetAccount(new Account(createUserResponseInfo));
				this.loginData.SetSessionKey(createUserResponseInfo.sessionKey);
				this.InitClient();
				return createUserResponseInfo;
			});
		}
		
		public Future<TutorialFinishResponseInfo> CreateAccount(CreateUserInfo createUserInfo, TutorialProgressInfo progress) 
		{
			// TutorialManager runs on an unauthenticated client, so this works before any login.
			// On success the account from the response becomes the stored login and the client is
			// rebuilt.
			Future<TutorialFinishResponseInfo> future = this.TutorialManager.TutorialFinish(createUserInfo, progress);
			return future.CoCompleteWithCoroutineRunner(delegate(TutorialFinishResponseInfo responseInfo) {
				UnityEngine.Debug.Log("Success to finish tutorial: " + responseInfo);
				this.loginData.SetAccount(new Account(responseInfo));
				this.loginData.SetSessionKey(responseInfo.sessionKey);
				this.InitClient();
			}, null);
		}

		public Future<LoginGoogleAccountResponseInfo> LoginWithGoogleAccount(string token)
		{
			BelretecClient client = BelretecClient.CreateWithoutAuth(this.jsonizer);
			UserCall userAccess = new UserCall(client);
			Future<LoginGoogleAccountResponseInfo> future = userAccess.LoginGoogleAccount(token).Call();
			return future.CoCompleteWithCoroutineRunner(delegate(LoginGoogleAccountResponseInfo responseInfo) {
				UnityEngine.Debug.Log("Success to Login(Google): " + responseInfo);
				string userName = string.Empty;
				//ゲーム上のUserName（defaultの名前とは違う）はLogin時にはない。
				Account acount = new Account(
					responseInfo.id,
					userName,
					responseInfo.consumerKey,
					responseInfo.consumerSecret
				);
				this.loginData.SetAccount(acount);
				this.loginData.SetSessionKey(responseInfo.sessionKey);
				this.InitClient();
				// After the client is rebuilt, local storage records the signed-in account as
				// having accepted the user policy and finished the tutorial.
				this.UpdateTutorialStatus();
			}, null);
		}

		public void SetAccessToken(long id, string userName, string consumerKey, string consumerSecret)
		{
			// This only stores the account. The session key is not set and the client is not
			// rebuilt here.
			Account account = new Account(id, userName, consumerKey, consumerSecret);
			UnityEngine.Debug.Log("Set user: " + account);
			this.loginData.SetAccount(account);
		}

		private void UpdateTutorialStatus()
		{
			// Record id 1 is fetched or created, and it is saved after the flag is set.
			var application = Belretec.Common.Storage.Local.BaseLocalStorage<Belretec.Common.Storage.Local.ApplicationStorage, Belretec.Common.Storage.Local.ApplicationData>.Instance.GetOrAddDataById(1);
			application.isUserPolicyAccepted = true;
			application.Save();
			Belretec.Common.Storage.Local.BaseLocalStorage<TutorialStatusStorage, TutorialStatusData>.Instance.UpdateStateCompleted();
		}

		public void DeleteAccessToken()
		{
			UnityEngine.Debug.Log("AccessToken Deleting");
			// Login data is created if Init never did it, so the stored login is deleted even on
			// an instance that returned early from Init.
			if (loginData == null)
			{
				loginData = new LoginData();
			}
			this.loginData.DeleteLoginData();
            // The replacement runs Init itself. When this is reached from Init, the mode key has
            // just been set to 5, so the replacement passes the mode check and does not come back
            // here. The new instance starts in mode 5 even if this one was in dummy mode.
            var instance = new NetworkMaster();
            instance.Init();
            NetworkMaster.instance = instance;
        }
		
		public UserManager UserManager
		{
			get
			{
				// The manager is built with this.client as it is at the first read; if the client
				// is still null, the manager keeps a null client until CleanManager clears it.
				// Every manager below follows the same pattern except ResourceManager and
				// TutorialManager.
				if (userManager == null) {
					userManager = new UserManager(this.client);
				}
				return this.userManager;
			}
		}

		public UserIslandManager UserIslandManager
		{
			get
			{
				if (userIslandManager == null) {
					userIslandManager = new UserIslandManager(this.client);
				}
				return this.userIslandManager;
			}
		}

		public BattleRestManager BattleRestManager
		{
			get
			{
				if(battleRestManager == null) {
					battleRestManager = new BattleRestManager(this.client);
				}
				return this.battleRestManager;
			}
		}

		public AnalyticsManager AnalyticsManager
		{
			get
			{
				if(analyticsManager == null) {
					analyticsManager = new AnalyticsManager(this.client);
				}
				return this.analyticsManager;
			}
		}

		public UserCardManager UserCardManager
		{
			get
			{
				if(userCardManager == null) {
					userCardManager = new UserCardManager(this.client);
				}
				return this.userCardManager;
			}
		}

		public GachaManager GachaManager
		{
			get
			{
				if(gachaManager == null) {
					gachaManager = new GachaManager(this.client);
				}
				return this.gachaManager;
			}
		}

		public OperationManager OperationManager
		{
			get
			{
				if(operationManager == null) {
					operationManager = new OperationManager(this.client);
				}
				return this.operationManager;
			}
		}

		public PaymentManager PaymentManager
		{
			get
			{
				if(paymentManager == null) {
					paymentManager = new PaymentManager(this.client);
				}
				return this.paymentManager;
			}
		}

		public ItemManager ItemManager
		{
			get
			{
				if(itemManager == null)
					itemManager = new ItemManager(this.client);
				return this.itemManager;
			}
		}

		public QuestManager QuestManager
		{
			get
			{
				if(questManager == null) {
					questManager = new QuestManager(this.client);
				}
				return this.questManager;
			}
		}
		
		public EventManager EventManager
		{
			get
			{
				if(eventManager == null) {
					eventManager = new EventManager(this.client);
				}
				return this.eventManager;
			}
		}

		public PresentManager PresentManager
		{
			get
			{
				if(presentManager == null) {
					presentManager = new PresentManager(this.client);
				}
				return this.presentManager;
			}
		}

		public ShopManager ShopManager
		{
			get
			{
				if(shopManager == null) {
					shopManager = new ShopManager(this.client);
				}
				return this.shopManager;
			}
		}
		//Manager of the login information and status not required
		public ResourceManager ResourceManager
		{
			get
			{
				if(resourceManager == null) {
					// Uses its own unauthenticated client built from the current jsonizer instead
					// of this.client, so it does not depend on a login.
					BelretecClient client = BelretecClient.CreateWithoutAuth(this.jsonizer);
					this.resourceManager = new ResourceManager(client);
				}
				return this.resourceManager;
			}
		}

		public MissionManager MissionManager
		{
			get
			{
				if(missionManager == null) {
					missionManager = new MissionManager(this.client);
				}
				return this.missionManager;
			}
		}

		public MyPageManager MyPageManager
		{
			get
			{
				if(myPageManager == null) {
					myPageManager = new MyPageManager(this.client);
				}
				return this.myPageManager;
			}
		}

		public MultiManager MultiManager
		{
			get
			{
				if(multiManager == null)
					multiManager = new MultiManager(this.client);
				return this.multiManager;
			}
		}

		public TutorialManager TutorialManager
		{
			get
			{
				if (tutorialManager == null) {
					//need to be able to use without logging in
					//thus, don't use this.client
					if (Jsonizer == null) {
						// The jsonizer is initialized here because this property can be read
						// before Init has run, for example by CreateAccount.
						this.InitJsonizer();
					}
					BelretecClient client = BelretecClient.CreateWithoutAuth(this.jsonizer);
					this.tutorialManager = new TutorialManager(client);
				}
				return this.tutorialManager;
			}
		}

		private void CleanMemory()
		{
		}

		public IAPIErrorHandler APIErrorHandler
		{
			get { return currentHandler; }
			set
			{
				UnityEngine.Debug.Log("change error handler: " + (value != null ? value.GetType().Name : "null"));
				// A null value restores the default handler instead of leaving none.
				currentHandler = value ?? new SimpleAPIErrorHandler();
			}
		}

		public void ResetAPIErrorHandler()
		{
			currentHandler = new SimpleAPIErrorHandler();
		}

		/// <summary>
		/// 処理を戻したいときはコールバックを指定してください。(コールバックは強制ではない)
		/// </summary>
		/// <param name="errorCode">Error code.</param>
		/// <param name="callback">GUIMessageManagerのCallback.</param>
		public void OnAPIError(ErrorCode errorCode, Action callback = null)
		{
			// Delegates to the current handler and forwards the optional callback so the handler
			// can resume the caller's flow.
			if(APIErrorHandler != null) {
				APIErrorHandler.OnAPIError(errorCode, callback);
			}
			else {
				UnityEngine.Debug.LogError(errorCode);
				callback.SafeCall();
			}
		}
    }
}
