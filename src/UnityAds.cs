/*
 * Shows a Unity Ads rewarded video on the "rewardedVideo" placement and falls back to AdMob when
 * none is ready. The failure flags on AdManager are shared with the AdMob class: each network sets
 * its own flag on failure and calls the other only if that one has not failed yet. When both have
 * failed, the loading panel is hidden and an error popup and sound are shown instead of retrying.
 * A shown ad reports back through HandleShowResult, which hides the loading panel and grants the
 * reward only for a finished view.
 */
using GoogleMobileAds.Api;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;

public class UnityAds : MonoBehaviour
{
    /* 
     広告の使用が効かないとき

    Unity Ads 広告ユニット ID コードに間違いがないか確認してください。コードが正しい広告ユニット ID と一致しない場合、広告リクエストのロードは失敗します。
    Unity Ads サーバーが広告を配信する準備ができているかどうかをチェックしているかどうかを確認してください。デフォルトでは、ロードを呼ぶ前に isReady を自動でチェックするため、 isReady を確認する必要はありません。
    Unity Ads がデバイスにインストールされているかどうか確認してください。
    利用できる広告がない場合はNo ad loadedエラーメッセージなどのエラーメッセージログが表示されているかどうかも確認してください。 No ad loaded メッセージに関する詳細は広告リクエストがありません / 広告がありません のトラブルシューティングをチェックしてください。
    Android で ad not ready to be served エラーメッセージがログに表示された場合は、ログ レベルを INFO に設定して、現在の状態を確認してください。
    */
    

    public void ShowVideo()
    {
        Debug.Log("UnityAdsビデオ見る" + AdManager.Instance.adRewardType);


        if (Advertisement.IsReady("rewardedVideo"))
        {
            Debug.Log("UnityAds表示します");
            var options = new ShowOptions { resultCallback = HandleShowResult };

            Advertisement.Show("rewardedVideo", options);

            AdManager.Instance.loadAdPanel.SetActive(true);
        }
        else
        {
            Debug.Log("UnityAds準備できていません");

            // The flag is set before the fallback call, so if AdMob then fails, its handler sees
            // this flag and shows the error instead of calling back here. The analytics event name
            // gets a DEBUG_ prefix in debug mode and records which network failed.
            AdManager.Instance.isFailedUnityAds = true;
            if (AdManager.Instance.isFailedAdMob == false)
            {
                AdManager.Instance._Admob.ShowVideo();
                string eventName = ((DebugManager.Instance.isDebug) ? "DEBUG_" : string.Empty) + "動画視聴の失敗";
                var eventDictionary = new Dictionary<string, object>() { { "ADNW", "UnityAds" } };
                Analytics.CustomEvent(eventName, eventDictionary);
            }
            //admobも失敗
            else
            {
                AdManager.Instance.loadAdPanel.SetActive(false);
                GameManager.Instance.PopUpText("エラー", "動画の取得に失敗しました\nしばらくたってから\nやりなおしてください");
                SoundManager.Instance.PlaySE(SoundManager.Instance.SE_error);
            }
        }
    }



    private void HandleShowResult(ShowResult result)
    {
        AdManager.Instance.loadAdPanel.SetActive(false);
        // Skipped and Failed only log: no reward is granted, and the failure flags stay unchanged,
        // so no fallback to AdMob follows.
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("UnityAds :  The ad was successfully shown.");

                AdManager.Instance.GetReward();
                break;
            case ShowResult.Skipped:
                Debug.Log("UnityAds :  The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("UnityAds :  The ad failed to be shown.");
                break;
        }
    }
}
