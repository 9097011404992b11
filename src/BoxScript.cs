/*
 * One entry box in the list view. Tapping it switches the shared ZukanManager from the list to the
 * detail panel for this box's pockleNum and clears the new-item markers.
 */
using UnityEngine;
using TMPro;

public class BoxScript : MonoBehaviour {

    [ReadOnlyAttribute]
    public int pockleNum;
    [ReadOnlyAttribute]
    public GameObject pockle; 
    public TextMeshProUGUI nameText;
    public GameObject newImage;
    public GameObject budge;

    public void OpenDetailView()
    {
        if (pockle != null)  //pockleが空じゃない場合だけ処理を実行
        {
            // The selected number is stored on the manager and the detail contents are rebuilt for
            // it, before the list is hidden and the detail panel is shown.
            ZukanManager.Instance.detailPockleNum = pockleNum;
            ZukanManager.Instance.UpdateDetailContents(pockleNum);
            ZukanManager.Instance.listScrollView.SetActive(false);
            ZukanManager.Instance.detailPockle.SetActive(true);

            GameManager.Instance.PopUpWindow(GameManager.Instance.popupDetailPockle);

            // Once the box is opened, its own new marker is hidden, along with both badges on the
            // tab.
            if(newImage.activeSelf)
            {
                newImage.SetActive(false);
            }
            GameManager.Instance.zukanTabBudge.SetActive(false);
            GameManager.Instance.zukanTabNewBudge.SetActive(false);
        }
    }
}
