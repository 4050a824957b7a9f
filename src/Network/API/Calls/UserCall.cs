/*
 * Builds the user-related API requests without sending anything. Each method picks a path and an
 * HTTP verb and returns the APIRequest that BelretecClient.Get or Post creates. Reads take no body
 * and put any id into the path. Writes send a dictionary body whose keys repeat the C# parameter
 * names, and the dummy client relies on those keys to bind its handler arguments by name. The
 * make...RequestInfo methods return request info objects paired with the GET endpoints and never
 * touch the client.
 */
using System.Collections.Generic;
using Elrezo.Json;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Requests;
using Belretec.Network.API.Models.Responses;

namespace Belretec.Network.API.Calls
{
    public class UserCall
    {
        /// <summary>
        /// Set once in the constructor and used by every request method; with a null client, the
        /// failure only appears when a request method is called.
        /// </summary>
        private BelretecClient client;

        public UserCall(BelretecClient client)
        {
            this.client = client;
        }

        /// <summary>
        /// ユーザー情報を取得する
        /// </summary>
        /// <returns></returns>
        public APIRequest<UserResponseInfo> User()
        {
            // A plain GET with no query and no body; the generic argument names the type the reply
            // is expected to hold.
            return client.Get<UserResponseInfo>("/api/user/user");
        }

        public UserRequestInfo makeUserRequestInfo()
        {
            // Builds a fresh object on each call; nothing here links it to the request returned by
            // User.
            return new UserRequestInfo();
        }
        /// <summary>
        /// ユーザー情報を取得する
        /// </summary>
        /// <returns></returns>
        public APIRequest<GetUserResponseInfo> GetUser(long id)
        {
            // The id is appended by string concatenation, so GetUser(42) requests
            // /api/user/get/user/42 and a negative id becomes a segment such as -5.
            return client.Get<GetUserResponseInfo>("/api/user/get/user/" + id);
        }

        public GetUserRequestInfo makeGetUserRequestInfo(long id)
        {
            return new GetUserRequestInfo(id);
        }
        /// <summary>
        /// ユーザーステータス
        /// </summary>
        /// <returns></returns>
        public APIRequest<UserStatusResponseInfo> UserStatus()
        {
            return client.Get<UserStatusResponseInfo>("/api/user/user_status");
        }

        public UserStatusRequestInfo makeUserStatusRequestInfo()
        {
            return new UserStatusRequestInfo();
        }
        /// <summary>
        /// ユーザーを新規作成
        /// </summary>
        /// <returns></returns>
        public APIRequest<CreateUserResponseInfo> CreateUser()
        {
            // An empty dictionary rather than no body: the endpoint is still called through Post,
            // with a body object that has no fields.
            var body = new Dictionary<string, object>
            {
            };
            return client.Post<CreateUserResponseInfo>("/api/user/create_user", body);
        }
        /// <summary>
        /// ユーザーログイン
        /// </summary>
        /// <returns></returns>
        public APIRequest<LoginResponseInfo> Login()
        {
            var body = new Dictionary<string, object>
            {
            };
            return client.Post<LoginResponseInfo>("/api/user/login", body);
        }
        /// <summary>
        /// Googleアカウント紐づけ
        /// </summary>
        /// <param name="idToken">idToken</param>
        /// <returns></returns>
        public APIRequest<LoginGoogleAccountResponseInfo> LoginGoogleAccount(string idToken)
        {
            // The token is passed through as given; even a null idToken is stored in the body
            // under the key idToken.
            var body = new Dictionary<string, object>
            {
                {"idToken", idToken},
            };
            return client.Post<LoginGoogleAccountResponseInfo>("/api/user/login_google_account", body);
        }
        /// <summary>
        /// Googleアカウント紐づけ済み確認
        /// </summary>
        /// <returns></returns>
        public APIRequest<LinkedGoogleAccountResponseInfo> LinkedGoogleAccount()
        {
            return client.Get<LinkedGoogleAccountResponseInfo>("/api/user/linked_google_account");
        }

        public LinkedGoogleAccountRequestInfo makeLinkedGoogleAccountRequestInfo()
        {
            return new LinkedGoogleAccountRequestInfo();
        }
        /// <summary>
        /// Googleアカウント紐づけ検証
        /// </summary>
        /// <param name="idToken">idToken</param>
        /// <param name="force">force</param>
        /// <returns></returns>
        public APIRequest<VerifyGoogleAccountResponseInfo> VerifyGoogleAccount(string idToken, bool force)
        {
            // force travels as a boolean beside the token, and both keys are always present.
            var body = new Dictionary<string, object>
            {
                {"idToken", idToken},
                {"force", force},
            };
            return client.Post<VerifyGoogleAccountResponseInfo>("/api/user/verify_google_account", body);
        }
        /// <summary>
        /// ユーザー名変更
        /// </summary>
        /// <param name="modifyNameInfo">modifyNameInfo</param>
        /// <returns></returns>
        public APIRequest<ModifyNameResponseInfo> ModifyName(ModifyNameInfo modifyNameInfo)
        {
            // The whole ModifyNameInfo object goes in as one value under modifyNameInfo, so its
            // fields sit one level down in the body rather than at the top.
            var body = new Dictionary<string, object>
            {
                {"modifyNameInfo", modifyNameInfo},
            };
            return client.Post<ModifyNameResponseInfo>("/api/user/modify_name", body);
        }
        /// <summary>
        /// ユーザーコメント変更
        /// </summary>
        /// <param name="comment">comment</param>
        /// <returns></returns>
        public APIRequest<ModifyCommentResponseInfo> ModifyComment(string comment)
        {
            var body = new Dictionary<string, object>
            {
                {"comment", comment},
            };
            return client.Post<ModifyCommentResponseInfo>("/api/user/modify_comment", body);
        }
        /// <summary>
        /// 端末情報を更新
        /// </summary>
        /// <param name="info">info</param>
        /// <returns></returns>
        public APIRequest<UpdateTokenResponseInfo> UpdateToken(DeviceTokenInfo info)
        {
            // The DeviceTokenInfo is nested under the key info, not spread into the top level of
            // the body.
            var body = new Dictionary<string, object>
            {
                {"info", info},
            };
            return client.Post<UpdateTokenResponseInfo>("/api/user/update/token", body);
        }
        /// <summary>
        /// 設定取得
        /// </summary>
        /// <returns></returns>
        public APIRequest<GetSettingResponseInfo> GetSetting()
        {
            return client.Get<GetSettingResponseInfo>("/api/user/get/setting");
        }

        public GetSettingRequestInfo makeGetSettingRequestInfo()
        {
            return new GetSettingRequestInfo();
        }
        /// <summary>
        /// 設定更新
        /// </summary>
        /// <param name="setting">setting</param>
        /// <returns></returns>
        public APIRequest<UpdateSettingResponseInfo> UpdateSetting(SettingInfo setting)
        {
            var body = new Dictionary<string, object>
            {
                {"setting", setting},
            };
            return client.Post<UpdateSettingResponseInfo>("/api/user/update/setting", body);
        }
        /// <summary>
        /// フォルト編成名変更
        /// </summary>
        /// <param name="name">編成名</param>
        /// <returns></returns>
        public APIRequest<ModifyFlauntDeckNameResponseInfo> ModifyFlauntDeckName(string name)
        {
            var body = new Dictionary<string, object>
            {
                {"name", name},
            };
            return client.Post<ModifyFlauntDeckNameResponseInfo>("/api/user/modify_flaunt_deck_name", body);
        }
        /// <summary>
        /// カード枠拡張
        /// </summary>
        /// <returns></returns>
        public APIRequest<AddExtendMaxOwnedCardResponseInfo> AddExtendMaxOwnedCard()
        {
            // Takes no input; each call sends a separate POST with an empty body.
            var body = new Dictionary<string, object>
            {
            };
            return client.Post<AddExtendMaxOwnedCardResponseInfo>("/api/user/add_extend_max_owned_card", body);
        }
        /// <summary>
        /// ログインボーナス受取済みチェック
        /// </summary>
        /// <returns></returns>
        public APIRequest<CheckReceivedLoginBonusResponseInfo> CheckReceivedLoginBonus()
        {
            // A GET with no arguments; the matching write is ReceiveLoginBonus below, a POST to a
            // separate path.
            return client.Get<CheckReceivedLoginBonusResponseInfo>("/api/user/check_received_login_bonus");
        }

        public CheckReceivedLoginBonusRequestInfo makeCheckReceivedLoginBonusRequestInfo()
        {
            return new CheckReceivedLoginBonusRequestInfo();
        }
        /// <summary>
        /// ログインボーナス受取
        /// </summary>
        /// <returns></returns>
        public APIRequest<ReceiveLoginBonusResponseInfo> ReceiveLoginBonus()
        {
            var body = new Dictionary<string, object>
            {
            };
            // Like the other writes that take no arguments, this posts an empty dictionary.
            return client.Post<ReceiveLoginBonusResponseInfo>("/api/user/receive_login_bonus", body);
        }
    }
}
