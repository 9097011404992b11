/*
 * Sells thirteen in-app products through Unity IAP: three one-time unlocks recorded as
 * PlayerPrefsEx flags, and two five-tier consumable lines of tickets and gold-heart points. Start
 * triggers one asynchronous initialization, shared across instances through static fields.
 * OnInitialized then fills the purchase buttons and price labels by index and locks unlocks
 * already owned. Button handlers check connectivity, show a loading panel and call BuyProductID,
 * whose result returns through ProcessPurchase or OnPurchaseFailed. ProcessPurchase matches the
 * product name, records or grants the item and reports the transaction complete. Errors go through
 * one popup helper that also hides the loading panel.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using TMPro;

public class InAppPurchase : MonoBehaviour, IStoreListener
{
    // product names.
    private static string NON_CONSUMABLE_OJIWARP = "ojiwarp";
    /// <summary>
    /// These are the product names passed to AddProduct. The store reports them back as
    /// definition.id, which BuyProductID looks up and ProcessPurchase compares against.
    /// </summary>
    private static string NON_CONSUMABLE_REMOVE_ADS = "removeAds";
    private static string NON_CONSUMABLE_REMOVE_VIDEOADS = "removeVideoAds";
    private static string CONSUMABLE_TICKET01 = "ticket01";
    private static string CONSUMABLE_TICKET02 = "ticket02";
    private static string CONSUMABLE_TICKET03 = "ticket03";
    private static string CONSUMABLE_TICKET04 = "ticket04";
    private static string CONSUMABLE_TICKET05 = "ticket05";
    private static string CONSUMABLE_GOLD_HEART01 = "goldheart01";
    private static string CONSUMABLE_GOLD_HEART02 = "goldheart02";
    private static string CONSUMABLE_GOLD_HEART03 = "goldheart03";
    private static string CONSUMABLE_GOLD_HEART04 = "goldheart04";
    private static string CONSUMABLE_GOLD_HEART05 = "goldheart05";

    //ライセンス公開鍵
    //Google Play Console→サービスと API→ライセンス情報の公開鍵より
    public const string API_KEY = "YOUR_GOOGLE_PLAY_LICENSE_PUBLIC_KEY";

    // IAPのプロダクトIDを定義
    public const string PRODUCT_ID_OJIWARP = "net.mivanix.ojipockledx.ojiwarp";
    public const string PRODUCT_ID_REMOVE_ADS = "net.mivanix.ojipockledx.removeads";
    public const string PRODUCT_ID_REMOVE_VIDEOADS = "net.mivanix.ojipockledx.removevideoads";
    public const string PRODUCT_ID_TICKET01 = "net.mivanix.ojipockledx.ticket01";
    public const string PRODUCT_ID_TICKET02 = "net.mivanix.ojipockledx.ticket02";
    public const string PRODUCT_ID_TICKET03 = "net.mivanix.ojipockledx.ticket03";
    public const string PRODUCT_ID_TICKET04 = "net.mivanix.ojipockledx.ticket04";
    public const string PRODUCT_ID_TICKET05 = "net.mivanix.ojipockledx.ticket05";
    public const string PRODUCT_ID_GOLD_HEART01 = "net.mivanix.ojipockledx.goldheart01";
    public const string PRODUCT_ID_GOLD_HEART02 = "net.mivanix.ojipockledx.goldheart02";
    public const string PRODUCT_ID_GOLD_HEART03 = "net.mivanix.ojipockledx.goldheart03";
    public const string PRODUCT_ID_GOLD_HEART04 = "net.mivanix.ojipockledx.goldheart04";
    public const string PRODUCT_ID_GOLD_HEART05 = "net.mivanix.ojipockledx.goldheart05";
    /// <summary>
    /// Buttons and price labels pair with controller.products.all by index. ChangePurchaseButton
    /// treats indices 0, 1 and 2 as the warp, banner-ad and video-ad unlocks, so the inspector
    /// order must match the store's product order.
    /// </summary>
    public Button[] purchaseBtns;
    public TextMeshProUGUI[] priceTexts;
    public GameObject restoreBtn;

    /// <summary>
    /// These are static, so once set they outlive this component and later instances skip
    /// initialization. IsInitialized requires both to be non-null.
    /// </summary>
    private static IStoreController m_StoreController;          // IAPシステムのコア関数を実装する
    private static IExtensionProvider m_StoreExtensionProvider; // 特定プラットフォームの機能を実装する

    private void Start()
    {
        // IAPの初期化
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }

        // The restore button is hidden at start on every platform, and nothing in this class turns
        // it back on.
        restoreBtn.SetActive(false);
    }

    /// <summary>
    /// Registers each product under its name, with the same store ID for both the Apple and Google
    /// stores, after setting the Google Play licence public key.
    /// </summary>
    public void InitializePurchasing()
    {
        // 既に初期化されていたら実行しない
        if (IsInitialized())
        {
            return;
        }

        // IAPを初期化
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        //ライセンス公開鍵を指定
        builder.Configure<IGooglePlayConfiguration>().SetPublicKey(API_KEY);

        //ステージ遊び放題
        builder.AddProduct(NON_CONSUMABLE_OJIWARP, ProductType.NonConsumable, new IDs()
        {
            { PRODUCT_ID_OJIWARP, AppleAppStore.Name },
            { PRODUCT_ID_OJIWARP, GooglePlay.Name },
        });

        //広告非表示
        builder.AddProduct(NON_CONSUMABLE_REMOVE_ADS, ProductType.NonConsumable, new IDs()
        {
            { PRODUCT_ID_REMOVE_ADS, AppleAppStore.Name },
            { PRODUCT_ID_REMOVE_ADS, GooglePlay.Name },
        });

        //動画広告非表示
        builder.AddProduct(NON_CONSUMABLE_REMOVE_VIDEOADS, ProductType.NonConsumable, new IDs()
        {
            { PRODUCT_ID_REMOVE_VIDEOADS, AppleAppStore.Name },
            { PRODUCT_ID_REMOVE_VIDEOADS, GooglePlay.Name },
        });

        //まほうチケット
        builder.AddProduct(CONSUMABLE_TICKET01, ProductType.Consumable, new IDs()
        {
            { PRODUCT_ID_TICKET01, AppleAppStore.Name },
            { PRODUCT_ID_TICKET01, GooglePlay.Name },
        });

        builder.AddProduct(CONSUMABLE_TICKET02, ProductType.Consumable, new IDs()
        {
            { PRODUCT_ID_TICKET02, AppleAppStore.Name },
            { PRODUCT_ID_TICKET02, GooglePlay.Name },
        });

        builder.AddProduct(CONSUMABLE_TICKET03, ProductType.Consumable, new IDs()
        {
            { PRODUCT_ID_TICKET03, AppleAppStore.Name },
            { PRODUCT_ID_TICKET03, GooglePlay.Name },
        });

        builder.AddProduct(CONSUMABLE_TICKET04, ProductType.Consumable, new IDs()
        {
            { PRODUCT_ID_TICKET04, AppleAppStore.Name },
            { PRODUCT_ID_TICKET04, GooglePlay.Name },
        });

        builder.AddProduct(CONSUMABLE_TICKET05, ProductType.Consumable, new IDs()
        {
            { PRODUCT_ID_TICKET05, AppleAppStore.Name },
            { PRODUCT_ID_TICKET05, GooglePlay.Name },
        });

        //金のハート
        builder.AddProduct(CONSUMABLE_GOLD_HEART01, ProductType.Consumable, new IDs()
        {
            { PRODUCT_ID_GOLD_HEART01, AppleAppStore.Name },
            { PRODUCT_ID_GOLD_HEART01, GooglePlay.Name },
        });

        builder.AddProduct(CONSUMABLE_GOLD_HEART02, ProductType.Consumable, new IDs()
        {
            { PRODUCT_ID_GOLD_HEART02, AppleAppStore.Name },
            { PRODUCT_ID_GOLD_HEART02, GooglePlay.Name },
        });

        builder.AddProduct(CONSUMABLE_GOLD_HEART03, ProductType.Consumable, new IDs()
        {
            { PRODUCT_ID_GOLD_HEART03, AppleAppStore.Name },
            { PRODUCT_ID_GOLD_HEART03, GooglePlay.Name },
        });

        builder.AddProduct(CONSUMABLE_GOLD_HEART04, ProductType.Consumable, new IDs()
        {
            { PRODUCT_ID_GOLD_HEART04, AppleAppStore.Name },
            { PRODUCT_ID_GOLD_HEART04, GooglePlay.Name },
        });

        builder.AddProduct(CONSUMABLE_GOLD_HEART05, ProductType.Consumable, new IDs()
        {
            { PRODUCT_ID_GOLD_HEART05, AppleAppStore.Name },
            { PRODUCT_ID_GOLD_HEART05, GooglePlay.Name },
        });



        // Initialization is asynchronous: the outcome arrives later in OnInitialized or
        // OnInitializeFailed. Until then IsInitialized is false, and purchases show the not-ready
        // popup.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("IAP初期化:成功");

        // Purchasing に使用できる引数を渡す.
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

        // For each product the store returned, enables button i and writes the store's localized
        // price into label i. Both arrays need at least that many entries.
        for (int i = 0; i < controller.products.all.Length; i++)
        {
            //全ボタンinteractable true
            purchaseBtns[i].interactable = true;
            //価格表示を変更
            priceTexts[i].text = controller.products.all[i].metadata.localizedPriceString;
        }
        // Must run after the loop, which enables every button. This pass then locks the owned
        // unlocks and replaces their price with the purchased text.
        ChangePurchaseButton();
    }

    /// <summary>
    /// Only disables and relabels; a false flag leaves the button as the loop set it.
    /// </summary>
    private void ChangePurchaseButton()
    {
        if (PlayerPrefsEx.GetBool("IS_PURCHASED_OJIWARP"))
        {
            purchaseBtns[0].interactable = false;
            priceTexts[0].text = "購入済み";
        }
        if (PlayerPrefsEx.GetBool("IS_PURCHASED_REMOVE_ADS"))
        {
            purchaseBtns[1].interactable = false;
            priceTexts[1].text = "購入済み";
        }
        if (PlayerPrefsEx.GetBool("IS_PURCHASED_REMOVE_VIDEO_ADS"))
        {
            purchaseBtns[2].interactable = false;
            priceTexts[2].text = "購入済み";
        }
    }

    /// <summary>
    /// Only logs. The static references stay null, so buy and restore attempts show their
    /// not-initialized popups, and the next Start that runs tries initializing again.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("IAP初期化:失敗　理由:" + error);
    }

    //====================================================================
    //ボタンにアタッチする関数
    public void PurchaseOjiwarp()
    {
        // When offline, the purchase stops here with the connection popup, before the loading
        // panel is shown.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            NoticeNetworkConnect();
            return;
        }
        // The loading panel is hidden again by IAPPopUpError on any failure, or by ProcessPurchase
        // once the tutorial is finished.
        SingletonSerializedMonoBehaviour<AdManager>.Instance.loadAdPanel.SetActive(true);
        BuyProductID(NON_CONSUMABLE_OJIWARP);
    }

    public void PurchaseRemoveAds()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            NoticeNetworkConnect();
            return;
        }
        SingletonSerializedMonoBehaviour<AdManager>.Instance.loadAdPanel.SetActive(true);
        BuyProductID(NON_CONSUMABLE_REMOVE_ADS);
    }

    public void PurchaseRemoveVideoAds()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            NoticeNetworkConnect();
            return;
        }
        SingletonSerializedMonoBehaviour<AdManager>.Instance.loadAdPanel.SetActive(true);
        BuyProductID(NON_CONSUMABLE_REMOVE_VIDEOADS);
    }

    /// <summary>
    /// _num 1 to 5 picks the ticket tier, and ProcessPurchase fixes the amount for each tier. Other
    /// values start no purchase.
    /// </summary>
    public void PurchaseTicket(int _num)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            NoticeNetworkConnect();
            return;
        }
        SingletonSerializedMonoBehaviour<AdManager>.Instance.loadAdPanel.SetActive(true);

        switch (_num)
        {
            case 1:
                BuyProductID(CONSUMABLE_TICKET01);
                break;

            case 2:
                BuyProductID(CONSUMABLE_TICKET02);
                break;

            case 3:
                BuyProductID(CONSUMABLE_TICKET03);
                break;

            case 4:
                BuyProductID(CONSUMABLE_TICKET04);
                break;

            case 5:
                BuyProductID(CONSUMABLE_TICKET05);
                break;
        }
    }

    /// <summary>
    /// Uses the same tier mapping as PurchaseTicket, for gold-heart point packs.
    /// </summary>
    public void PurchaseGoldHeart(int _num)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            NoticeNetworkConnect();
            return;
        }
        SingletonSerializedMonoBehaviour<AdManager>.Instance.loadAdPanel.SetActive(true);

        switch (_num)
        {
            case 1:
                BuyProductID(CONSUMABLE_GOLD_HEART01);
                break;

            case 2:
                BuyProductID(CONSUMABLE_GOLD_HEART02);
                break;

            case 3:
                BuyProductID(CONSUMABLE_GOLD_HEART03);
                break;

            case 4:
                BuyProductID(CONSUMABLE_GOLD_HEART04);
                break;

            case 5:
                BuyProductID(CONSUMABLE_GOLD_HEART05);
                break;
        }
    }

    /// <summary>
    /// Shared by every purchase button when the device reports no network reachability.
    /// </summary>
    void NoticeNetworkConnect()
    {
        IAPPopUpError("通信エラー", "インターネット接続を確認してください");
    }

    //====================================================================

    //指定したプロダクトIDを購入へ進める関数
    void BuyProductID(string productId)
    {
        // IAPが初期化されているか確認
        if (IsInitialized())
        {
            // プロダクトIDからProductを取得
            Product product = m_StoreController.products.WithID(productId);

            // プロダクトが購入可能かどうかを確認
            if (product != null && product.availableToPurchase)
            {
                // WithID looks up the product name registered in InitializePurchasing, not the
                // full store ID.
                Debug.Log(string.Format("アプリ内課金　Purchasing product asychronously: '{0}'", product.definition.id));
                // Starts the store's purchase flow; the answer comes back asynchronously in
                // ProcessPurchase or OnPurchaseFailed.
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                // Reached when the name was not registered, or when the store did not list the
                // product as purchasable.
                Debug.Log("アプリ内課金　BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                IAPPopUpError("エラー", "プロダクト情報の取得に失敗しました\nしばらく経ってから再度試みてください");
            }
        }
        else
        {
            Debug.Log("アプリ内課金　BuyProductID FAIL. Not initialized.");
            IAPPopUpError("エラー", "課金の準備ができていません\nしばらく経ってから再度試みてください");
        }
    }

    //復元ボタンを押したら呼び出すRestore関数
    public void RestorePurchases()
    {
        // IAPが初期化されているか確認
        if (!IsInitialized())
        {
            // Restore needs the extension provider, so it stops with a popup until initialization
            // has completed.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            IAPPopUpError("エラー", "リストアに失敗しました\nしばらく経ってから再度試みてください");
            return;
        }

        // iOS or Mac OS の場合
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // Only Apple platforms run an explicit restore. Restored transactions are passed to
            // ProcessPurchase, which sets the unlock flags again.
            Debug.Log("リストアを開始します ...");
            SingletonSerializedMonoBehaviour<AdManager>.Instance.loadAdPanel.SetActive(true);

            IAppleExtensions apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // The callback receives only success or failure. In either case the loading panel is
            // hidden after the popup.
            apple.RestoreTransactions((result) =>
            {
                if (result)
                {
                    Debug.Log("リストア成功: " + result);
                    SingletonMonoBehaviour<GameManager>.Instance.PopUpText("成功", "リストアに成功しました");
                }
                else
                {
                    Debug.Log("リストア失敗: " + result);
                    SingletonMonoBehaviour<GameManager>.Instance.PopUpText("失敗", "リストアに失敗しました");
                }
                SingletonSerializedMonoBehaviour<AdManager>.Instance.loadAdPanel.SetActive(false);
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SingletonMonoBehaviour<SoundManager>.Instance.SE_error);
            });
        }
        else
        {
            // Other platforms only log: no popup appears, and the loading panel was never shown.
            Debug.Log("リストア失敗　対応外のプラットフォームです. Current = " + Application.platform);
        }
    }

    //================================
    //購入完了後に呼ばれる関数

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // The menu close, coin sound and panel hide happen only once the tutorial is finished. The
        // unlock popups below follow the same flag, while ticket and heart grants show their popup
        // regardless.
        if (PlayerPrefsEx.GetBool("IS_FINISHED_TUTORIAL"))
        {
            SingletonMonoBehaviour<GameManager>.Instance.OpenMenu(false);
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SingletonMonoBehaviour<SoundManager>.Instance.SE_coin);
            SingletonSerializedMonoBehaviour<AdManager>.Instance.loadAdPanel.SetActive(false);
        }

        // Each unlock stores its flag before ChangePurchaseButton runs, so its button is locked in
        // the same call.
        if (String.Equals(args.purchasedProduct.definition.id, NON_CONSUMABLE_OJIWARP, StringComparison.Ordinal))
        {
            PlayerPrefsEx.SetBool("IS_PURCHASED_OJIWARP", true);
            ChangePurchaseButton();
            //すでにチュートリアル済みの場合
            if (PlayerPrefsEx.GetBool("IS_FINISHED_TUTORIAL"))
            {
                SingletonMonoBehaviour<GameManager>.Instance.PopUpText("購入完了！", "おじワープが使い放題になりました！");
            }
        }
        else if (String.Equals(args.purchasedProduct.definition.id, NON_CONSUMABLE_REMOVE_ADS, StringComparison.Ordinal))
        {
            PlayerPrefsEx.SetBool("IS_PURCHASED_REMOVE_ADS", true);
            // The banner is also hidden right away, not only recorded.
            SingletonSerializedMonoBehaviour<AdManager>.Instance.HideBanner();
            ChangePurchaseButton();
            if (PlayerPrefsEx.GetBool("IS_FINISHED_TUTORIAL"))
            {
                SingletonMonoBehaviour<GameManager>.Instance.PopUpText("購入完了！", "バナー広告が表示されなくなりました！");
            }
        }
        else if (String.Equals(args.purchasedProduct.definition.id, NON_CONSUMABLE_REMOVE_VIDEOADS, StringComparison.Ordinal))
        {
            PlayerPrefsEx.SetBool("IS_PURCHASED_REMOVE_VIDEO_ADS", true);
            ChangePurchaseButton();
            if (PlayerPrefsEx.GetBool("IS_FINISHED_TUTORIAL"))
            {
                SingletonMonoBehaviour<GameManager>.Instance.PopUpText("購入完了！", "動画広告が表示されなくなりました！");
            }
        }
        else if (String.Equals(args.purchasedProduct.definition.id, CONSUMABLE_TICKET01, StringComparison.Ordinal))
        {
            // Ticket tiers 1 to 5 grant 10, 50, 110, 240 and 500 tickets.
            GiveTicket(10);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, CONSUMABLE_TICKET02, StringComparison.Ordinal))
        {
            GiveTicket(50);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, CONSUMABLE_TICKET03, StringComparison.Ordinal))
        {
            GiveTicket(110);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, CONSUMABLE_TICKET04, StringComparison.Ordinal))
        {
            GiveTicket(240);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, CONSUMABLE_TICKET05, StringComparison.Ordinal))
        {
            GiveTicket(500);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, CONSUMABLE_GOLD_HEART01, StringComparison.Ordinal))
        {
            // Gold-heart tiers 1 to 5 grant 200, 1000, 2200, 4800 and 10000 points.
            GiveGoldHeart(200);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, CONSUMABLE_GOLD_HEART02, StringComparison.Ordinal))
        {
            GiveGoldHeart(1000);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, CONSUMABLE_GOLD_HEART03, StringComparison.Ordinal))
        {
            GiveGoldHeart(2200);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, CONSUMABLE_GOLD_HEART04, StringComparison.Ordinal))
        {
            GiveGoldHeart(4800);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, CONSUMABLE_GOLD_HEART05, StringComparison.Ordinal))
        {
            GiveGoldHeart(10000);
        }
        else
        {
            // An unknown name is logged and shown with the same popup as a failed purchase.
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
            IAPPopUpError("キャンセル", "購入をキャンセルしました");
        }

        // Returned on every path, including unknown products, so the store treats each transaction
        // as finished and does not deliver it again. All granting above is done before returning.
        return PurchaseProcessingResult.Complete;
    }

    public void GiveTicket(int _totalValue)
    {
        int giveValue = _totalValue;

        //50枚を超える分はTICKETに直接追加し、残り50枚を生成
        if (giveValue > 50)
        {
            // At most 50 tickets go to CreateTicket, and the rest is added to the saved count and
            // GameManager.ticket directly. For 110, 60 are added directly and CreateTicket
            // receives 50; for 10 or 50, nothing is added directly.
            int max = giveValue - 50;
            giveValue = 50;

            // The saved and in-memory counts are raised by the same amount.
            PlayerPrefs.SetInt("TICKET", PlayerPrefs.GetInt("TICKET") + max);
            SingletonMonoBehaviour<GameManager>.Instance.ticket += max;
        }

        //適量追加
        SingletonMonoBehaviour<TouchManager>.Instance.CreateTicket(giveValue);

        // The popup, the TICKET_PURCHASED total and the analytics event all use the full purchased
        // amount, not the part passed to CreateTicket.
        SingletonMonoBehaviour<GameManager>.Instance.PopUpText("購入完了！", "まほうチケットを" + _totalValue + "枚追加しました！");

        //購入枚数を記録
        PlayerPrefs.SetInt("TICKET_PURCHASED", PlayerPrefs.GetInt("TICKET_PURCHASED") + _totalValue);

        // Unity Analyticsにも記録
        string analyticsStr = SingletonMonoBehaviour<DebugManager>.Instance.isDebug ? "DEBUG_" : string.Empty;

        // The event name gets a DEBUG_ prefix when the debug flag is on, keeping test purchases
        // apart in analytics.
        UnityEngine.Analytics.Analytics.CustomEvent
        (
            analyticsStr + "課金 (まほうチケット)",
            new Dictionary<string, object>
            {
                { "購入枚数", _totalValue }
            }
        );
    }

    public void GiveGoldHeart(int _totalValue)
    {
        // Integer division turns points into a count of tens, so 2200 points give 220. Any
        // remainder below 10 would be dropped, though every tier here is a multiple of 10.
        int giveValueCount = _totalValue / 10;

        //50個を超える分はGOLD_HEARTにpt(×10)で直接追加し、残り50個を生成
        if (giveValueCount > 50)
        {
            // Above 50, the excess count goes straight to the saved and in-memory totals as
            // points. For 2200, 170 × 10 = 1700 points are added directly and CreateGoldHeart
            // receives 50; 200 points give 20 and add nothing directly.
            int max = giveValueCount - 50;
            giveValueCount = 50;

            PlayerPrefs.SetInt("GOLD_HEART", PlayerPrefs.GetInt("GOLD_HEART") + max * 10);
            SingletonMonoBehaviour<GameManager>.Instance.goldHeart += max * 10;
        }

        //適量追加
        SingletonMonoBehaviour<TouchManager>.Instance.CreateGoldHeart(giveValueCount);

        // As with tickets, the popup, GOLD_HEART_PURCHASED and analytics record the full points,
        // not the share passed to CreateGoldHeart.
        SingletonMonoBehaviour<GameManager>.Instance.PopUpText("購入完了！", "金のハートを" + _totalValue + "pt追加しました！");

        //購入数を記録
        PlayerPrefs.SetInt("GOLD_HEART_PURCHASED", PlayerPrefs.GetInt("GOLD_HEART_PURCHASED") + _totalValue);

        // Unity Analyticsにも記録
        string analyticsStr = SingletonMonoBehaviour<DebugManager>.Instance.isDebug ? "DEBUG_" : string.Empty;

        UnityEngine.Analytics.Analytics.CustomEvent
        (
            analyticsStr + "課金 (金のハート)",
            new Dictionary<string, object>
            {
                { "購入ポイント数", _totalValue }
            }
        );
    }

    //================================

    //購入失敗時に呼ばれる関数
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // Every failure reason, including a user cancelling, gets the same cancel popup; the
        // reason appears only in the log.
        Debug.Log(string.Format("購入失敗: Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        IAPPopUpError("キャンセル", "購入をキャンセルしました");
    }

    //共通化関数
    private void IAPPopUpError(string _title, string _message)
    {
        // Shows the popup, plays the error sound and hides the loading panel, so callers never
        // hide the panel themselves on errors.
        SingletonMonoBehaviour<GameManager>.Instance.PopUpText(_title, _message);
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SingletonMonoBehaviour<SoundManager>.Instance.SE_error);
        SingletonSerializedMonoBehaviour<AdManager>.Instance.loadAdPanel.SetActive(false);
    }
}
