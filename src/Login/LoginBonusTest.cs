/*
 * Shows the login bonus screen at start, either from a server round trip or from local storage
 * data, depending on the online flag. The online path first asks the server whether today's bonus
 * was already received, and only if it was not does it request receipt. It then opens the screen
 * with the server's response. The offline path waits a frame, looks up the bonus for the
 * configured day and builds a present box from its card, tile and item rows. It wraps that in the
 * same response type. Both paths end in OpenTest, which pushes the Plane scene with a decider for
 * the LoginBonus UI.
 */
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using System.Collections;
using Elrezo;
using UnityEngine;

namespace Belretec.Login {

    /// <summary>
    /// ログインボーナステスト用
    /// </summary>
    public class LoginBonusTest : MonoBehaviour {

        // ------------------------------------------------------
        // SerializeField
        // ------------------------------------------------------
        [UnityEngine.SerializeField]
        private bool online;

        /// <summary>
        /// Inspector-limited to 1..10 and read only by the offline path, both as the storage
        /// sequence to look up and in the present box body text.
        /// </summary>
        [UnityEngine.SerializeField]
        [UnityEngine.Range(1, 10)]
        private int day = 3;

        // ------------------------------------------------------
        // MonoBehaviour
        // ------------------------------------------------------
        private void Start() {
            ShowLoginBonus();
        }

        // ------------------------------------------------------
        // Methods
        // ------------------------------------------------------
        private void ShowLoginBonus() {
            if (online) {
                ShowLoginBonusOnline();
            } else {
                ShowLoginBonusOffline();
            }
        }

        private void ShowLoginBonusOnline() {
            // A true result, which also covers a failed check, ends here with no screen; only an
            // explicit false leads to ReceiveLoginBonus.
            CheckLoginBonus(received => {
                if (received) {
                    return;
                }
                ReceiveLoginBonus();
            });
        }

        private void ShowLoginBonusOffline() {
            StartCoroutine(ShowLoginBonusOfflineCR());
        }

        private IEnumerator ShowLoginBonusOfflineCR() {
            yield return null;
            var loginBonusOpt = LoginBonusStorage.Instance.GetDataBySequence(day);
            // When storage has no bonus for this day the option is empty, Foreach runs nothing,
            // and no scene is opened.
            loginBonusOpt.Foreach(loginBonus => {
                var presentBox = GetPresentBoxInfo(loginBonus);
                var info = new ReceiveLoginBonusResponseInfo(day, presentBox);
                OpenTest(info);
            });
        }

        private PresentBoxInfo GetPresentBoxInfo(LoginBonusData loginBonus) {
            // Everything except type and quantity is fixed here; for example, day 3 gives a body
            // of "3日目", and id is always 1 with default timestamps.
            var presentBox = new PresentBoxInfo {
                id = 1,
                title = "ログインボーナス",
                body = "{0}日目".Fmt(day),
                treasureType = loginBonus.TreasureType,
                quantity = loginBonus.quantity,
                opened = false,
                openTime = default(System.DateTime),
                created = default(System.DateTime),
            };

            // The card, tile and item lookups are independent, so any combination may be filled; a
            // part with no storage row keeps its default value.
            GetPresentBoxCard(loginBonus.id).Foreach(card => {
                presentBox.cardInfo = card;
            });
            GetPresentBoxTile(loginBonus.id).Foreach(tile => {
                presentBox.tileInfo = tile;
            });
            GetPresentBoxItem(loginBonus.id).Foreach(item => {
                presentBox.itemInfo = item;
            });

            return presentBox;
        }

        private Option<PresentBoxCardInfo> GetPresentBoxCard(long loginBonusId) {
            var cardDataOpt = LoginBonusCardStorage.Instance.GetDataByLoginBonusId(loginBonusId);
            // Map yields an empty option when no card row matches, so the caller skips assigning
            // cardInfo.
            return cardDataOpt.Map(card => new PresentBoxCardInfo {
                cardId = card.cardId,
                exp = card.exp,
                rarityPoint = card.rarityPoint
            });
        }

        private Option<PresentBoxTileInfo> GetPresentBoxTile(long loginBonusId) {
            var tileDataOpt = LoginBonusTileStorage.Instance.GetDataByLoginBonusId(loginBonusId);
            return tileDataOpt.Map(tile => new PresentBoxTileInfo {
                tileId = tile.tileId,
            });
        }

        private Option<PresentBoxItemInfo> GetPresentBoxItem(long loginBonusId) {
            var itemDataOpt = LoginBonusItemStorage.Instance.GetDataByLoginBonusId(loginBonusId);
            return itemDataOpt.Map(item => new PresentBoxItemInfo {
                itemType = item.itemType,
            });
        }

        private void CheckLoginBonus(System.Action<bool> callback) {
            var future = NetworkMaster.Instance.UserManager.CheckReceivedLoginBonus();
            // CoComplete runs as a coroutine on this component and invokes the lambda once the
            // request finishes.
            StartCoroutine(future.CoComplete(result => {
                if (result.Success) {
                    var received = result.Result.received;
                    callback(received);
                } else {
                    // 通信失敗時、受取済みとして扱う (ログインボーナスは何回でもチェックするので、失敗時に受取未とするとまたログインボーナスが出てしまうため)
                    callback(true);
                }
            }));
        }

        private void ReceiveLoginBonus() {
            var future = NetworkMaster.Instance.UserManager.ReceiveLoginBonus();
            // On failure or a null result nothing is opened and nothing is logged, so the test
            // simply ends.
            StartCoroutine(future.CoComplete(result => {
                if (result.Success) {
                    var info = result.Result;
                    if (info != null) {
                        OpenTest(info);
                    }
                }
            }));
        }

        private void OpenTest(ReceiveLoginBonusResponseInfo info) {
            // Both paths funnel here; the decider tells the Plane scene to show the LoginBonus UI
            // with this info, and the scene is pushed behind a loading fade screen.
            var decider = Home.PlaneUIDecider.SimpleDecider(Home.PlaneUIName.LoginBonus, new LoginBonusArgument(info));
            SceneTransitionManager.Instance.PushScene(ScenePath.Plane, Common.UI.SceneTransition.NowLoadingFadeScreen.OpenNowLoadingScreen(true), new Home.HomeSceneArgument(decider), null, null);
        }

    } // class end
} // namespace end
