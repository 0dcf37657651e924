/*
 * Fills one word entry with the word, its sprite from GameRunData.LoadWordSprite, and a count.
 */
using UnityEngine;
using UnityEngine.UI;

public class RecordIconManager : MonoBehaviour {

    public Text Word;
    public Image Icon;
    public Text Number;

    public void SetData(string word,string num) {
        Word.text = word;
        Icon.sprite = WELVEVIO.GameRunData.LoadWordSprite(word);
        Number.text = num;
    }
}
