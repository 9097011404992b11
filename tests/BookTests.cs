/*
 * Xunit tests of the pockle book. They seed find counts, tickets and the refill time, open canvas
 * 1 and click through its boxes and detail pages. Then they assert the names shown, rank-up, the
 * release conditions bought by ticket or video, and the hour lock after a video.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class BookTests
    {
        [Fact]
        public void AFindShowsInTheBookWhoseDetailPagesAndRanksUp()
        {
            // A refill time 100 in the past with one pockle left puts a pockle in the park at
            // Enter. Finding it raises Haramaki from 4 to 5 finds.
            Play.FinishedSave(("DICT_FOUND_COUNT", "|Haramaki:4"), ("REST_POCKLE_VALUE", 1), ("TIME_FULL_POCKLE", (Play.Now - 100).ToString()));
            var s = Play.Enter();
            var zukan = Play.Get<ZukanManager>();
            // Box 2 holds a pockle not yet found, so its name shows the unknown placeholder.
            Assert.Equal("？？？", zukan.boxList[2].GetComponent<BoxScript>().nameText.text);
            Assert.True(Play.Find(s, Play.Pockles[0]));
            s.Execute("call GameManager OpenCanvas 1");
            Assert.Equal("はらまきぽっくる", zukan.boxList[1].GetComponent<BoxScript>().nameText.text);
            Assert.True(zukan.boxList[1].GetComponent<BoxScript>().budge.activeSelf);     // 5 finds: rank 1 is ready
            s.Execute("click Box1");
            Assert.True(Play.Get<GameManager>().popupDetailPockle.activeSelf);
            Assert.Equal("No.01", zukan.detailNumText.text);
            Assert.True(zukan.btnRankUp.activeSelf);
            s.Execute("click RankUp");
            Assert.Equal(1, PlayerPrefsEx.GetDictionary("DICT_POCKLE_RANK")["Haramaki"]);
            Assert.False(zukan.btnRankUp.activeSelf);
            // The heart text shows the base value plus the rank 1 bonus.
            Assert.Equal("30 + 10", zukan.detailHeartValueText.text);
            // A drag of -300 across the model must turn it past 190 degrees of yaw.
            s.Execute("drag -300 0 DetailPockle");                          // held: the model turns
            Assert.True(zukan.detailPockle.transform.eulerAngles.y > 190);
            s.Execute("click DetailNext");
            Assert.Equal("No.02", zukan.detailNumText.text);
            // The second pockle has no finds, so its body uses the black material.
            Assert.Same(zukan.blackMat, zukan.detailPockle.transform.Find("BODY").GetComponent<Renderer>().sharedMaterial);   // not found yet
            Play.NoExceptions();
        }

        [Fact]
        public void ReleaseConditionsByTicketOrVideoAndTheirLock()
        {
            // One ticket: enough for the first release condition but not the second.
            Play.FinishedSave(("TICKET", 1), ("DICT_FOUND_COUNT", "|Haramaki:1"), ("TIME_FULL_POCKLE", (Play.Now + 600).ToString()));
            var s = Play.Enter();
            var zukan = Play.Get<ZukanManager>();
            s.Execute("call GameManager OpenCanvas 1");
            s.Execute("click Box1");
            s.Execute("click DetailNext");              // David: needs a bench
            Assert.True(zukan.btnShowReleaseConditionPopup.activeSelf);
            s.Execute("click OpenReleasePockleConditionPopUp");
            s.Execute("click ReleaseConditionByTicket");
            Assert.Equal(0, PlayerPrefs.GetInt("TICKET"));
            Assert.Equal(1, PlayerPrefsEx.GetDictionary("DICT_RELEASE_CONDITION")["David"]);
            Assert.True(zukan.conditionImageBox.activeSelf);
            Assert.Equal("x1", zukan.conditionNameTexts[0].text);

            s.Execute("click DetailNext");              // Balloon: no ticket left
            s.Execute("click OpenReleasePockleConditionPopUp");
            s.Execute("click ReleaseConditionByTicket");
            // With no ticket left, no entry is written for Balloon and the shortage popup opens.
            Assert.False(PlayerPrefsEx.GetDictionary("DICT_RELEASE_CONDITION").ContainsKey("Balloon"));
            Assert.Equal("チケット不足", Play.Get<GameManager>().popUpMessageTitle.text);

            s.Execute("click OpenReleasePockleConditionPopUp");
            s.Execute("click ReleaseByVideo");
            s.Wait(4);
            Assert.Equal(1, PlayerPrefsEx.GetDictionary("DICT_RELEASE_CONDITION")["Balloon"]);
            // The video release starts a lock of about an hour, within 10 seconds of 3600.
            Assert.InRange(PlayerPrefsEx.GetLong("TIME_END_RELEASE_CONDITION_LOCK") - Play.Now, 3590, 3600);
            s.Execute("click Box3");                                            // the video closed the page
            s.Execute("click DetailNext");                                      // the next one still locked
            s.Execute("click OpenReleasePockleConditionPopUp");
            s.Wait(1.1f);
            Assert.False(zukan.btnReleaseConditionByVideo.interactable);       // locked for an hour
            // While the lock runs, the text shows something other than the free-watch label.
            Assert.NotEqual("無料で見る", zukan.endReleaseConditionLockText.text);
            Play.NoExceptions();
        }
    }
}
