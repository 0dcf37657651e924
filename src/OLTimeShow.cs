/*
 * Flip-clock countdown: ShowTime animates one card flip per second with DOTween, then calls itself
 * with the next value until it reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class OLTimeShow : MonoBehaviour {
    public Text Up_Show;
    public Text Up_Action;
    public Text Down_Show;
    public Text Down_Action;

    public Transform Up_tran;
    public Transform Down_tran;

    public void ShowTime(int num) {

        Debug.Log("当前时间：" + num);
        // For num 3 the labels show 03 turning into 02; each half-turn takes 0.5 s, then
        // ShowTime(2) runs, and so on down to ShowTime(0), which does nothing.
        if (num > 0) {
            Up_Show.text = (--num).ToString("00");
            Up_Action.text = (num + 1).ToString("00");

            Down_Show.text = (num + 1).ToString("00");
            Down_Action.text = num.ToString("00");

            Up_tran.gameObject.SetActive(true);
            Up_tran.localRotation = Quaternion.identity;
            Down_tran.localRotation = Quaternion.identity;
            Down_tran.gameObject.SetActive(false);
            Sequence s = DOTween.Sequence();
            s.Append(Up_tran.DORotate(new Vector3(-90f, 0, 0), 0.5f));
            s.AppendCallback(delegate () {
                Up_tran.gameObject.SetActive(false);
                // Down_tran was reset to identity above, so this relative turn leaves it at 90
                // degrees, ready to rotate back to zero.
                Down_tran.Rotate(new Vector3(90f, 0, 0));
                Down_tran.gameObject.SetActive(true);
            });
            s.Append(Down_tran.DORotate(Vector3.zero, 0.5f));
            s.AppendCallback(delegate () { ShowTime(num); });
        }
    }
}
