/*
 * Test screen for the purchase flow. It loads payment items from the server, passes them to the
 * purchase controller, and shows the first product when loading finishes. Each tap buys one of the
 * first item. The purchase button stays disabled until the product list arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Network;
using Belretec.Network.API;
using Belretec.Network.API.Models;
using Belretec.Payment;
using Belretec.Payment.Models;
using Elrezo;
using Elrezo.Concurrent;
using static Elrezo.FileIO.Dir;
using Elrezo.Migrate;
using Elrezo.Sqlite;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class PurchaseTest : MonoBehaviour
{
    [SerializeField] PurchaseController purchaseController;
    [SerializeField] Button purchaseButton;
    [SerializeField] Text itemName;
    [SerializeField] Text description;

    PaymentItemInfo targetItem;

    // Use this for initialization
    void Awake()
    {
        purchaseButton.interactable = false;
        // Subscribed in Awake, before Start requests the items, so the completion callback is in
        // place when loading finishes.
        purchaseController.onInitFinished += OnInitFinished;
    }


    void Start()
    {
        // Creates the PurchaseHistory table if it is missing.
        InitPaymentDB();
        var paymentManager = NetworkMaster.Instance.PaymentManager;
        StartCoroutine(paymentManager.GetPaymentItems().CoComplete(result =>
        {
            if (result.Success)
            {
                InitWithData(result.Result);
            }
            else
            {
                result.ErrorHandling(errorCode => { CommonDialog.OpenErrorDialogL(errorCode, gameObject.scene, null); }, null);
            }
        }));
    }

    // Update is called once per frame
    void Update()
    {
    }

    void InitPaymentDB()
    {
        var db = new DB(ResourceDir.GetAbsolutePath("Payment.sqlite"));
        var executor = new AutoTable(db);
        executor.AutoCreate<PurchaseHistory>();
    }

    void InitWithData(List<PaymentItemInfo> items)
    {
        // Only the first item can be bought here. It is null when the server returns no items, and
        // taps then do nothing.
        targetItem = items.FirstOrDefault();
        purchaseController.SetPurchaseItems(items.ToArray());
    }

    void OnInitFinished(List<ProductItem> productList)
    {
        purchaseButton.interactable = true;
        var product = productList.FirstOrDefault();
        // Falls back to placeholder text when the list is empty.
        itemName.text = product == null ? "---" : product.name;
        description.text = product == null ? "取得失敗" : product.explanation;
    }


    public void OnTapPurchase()
    {
        if (targetItem != null)
        {
            // A false return means the controller refused the purchase, for example because one is
            // already in progress.
            if (!purchaseController.Purchase(targetItem, 1, gameObject.scene, OnPurchaseSuccess, OnPurchaseFailure))
            {
                Debug.Log("Purchasing or in editor?");
            }
        }
    }


    void OnPurchaseSuccess(PaymentResponseModel result, PaymentItemInfo item)
    {
        // Shows the gem count from the server's result.
        CommonDialog.OpenDialog("ジェム{0}個を購入しました".Fmt(result.result.gem), gameObject.scene, null);
    }

    void OnPurchaseFailure(Exception exception)
    {
        // Each exception type maps to a dialog, and PurchaseCancelledException shows none here.
        Debug.Log(exception);
        if (exception is BelretecServerCommunicationException)
        {
            // After a server communication failure the purchase stays pending, so the user is told
            // the item will be granted the next time this screen opens.
            CommonDialog.OpenDialog("次回この画面を開いた際に商品が付与されます", gameObject.scene, null);
        }
        else if (exception is PurchaseCancelledException)
        {
        }
        else if (exception is PurchaseFailedException)
        {
            CommonDialog.OpenDialog("購入に失敗しました", gameObject.scene, null);
        }
        else
        {
            CommonDialog.OpenDialog("購入に失敗しました", gameObject.scene, null);
        }
    }
}
