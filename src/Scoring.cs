/*
 * Shows a two-digit score across a tens Text and a units Text under "score". Reset, add and
 * subtract all go through SetScore, which sets any value outside 0–99 back to 0, so 99 + 1 and 0 −
 * 1 both show 00.
 */
using UnityEngine;
using UnityEngine.UI;

public class Scoring : MonoBehaviour
{
    private Text tenText, bitText;
    private int score;

    private void Awake()
    {
        InitUI();
    }

    private void InitUI()
    {
        tenText = transform.Find("score/ten/Text").GetComponent<Text>();
        bitText = transform.Find("score/bit/Text").GetComponent<Text>();
    }

    public void ResetScore()
    {
        score = 0;
        SetScore();
    }

    public void ScoreAddOne()
    {
        score++;
        SetScore();
    }

    public void ScoreMinusOne()
    {
        score--;
        SetScore();
    }

    private void SetScore()
    {
        if (score >= 100 || score < 0)
        {
            score = 0;
        }
        // The "00" format always gives two characters for 0–99, so indexes 0 and 1 exist; 7 shows
        // as "0" and "7".
        string scoreStr = score.ToString("00");
        tenText.text = scoreStr[0].ToString();
        bitText.text = scoreStr[1].ToString();
    }
}
