/*
 * Rebuilds a scrolling list of word cards for the given units. Old cards are destroyed first. Then
 * one card is made for each word the first time it appears, in unit order, holding the word's
 * sprite and text. Clicking a card plays that word's audio clip through the audio singleton.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Word view: one card per distinct word of the units, with its picture; a click plays its sound.
/// </summary>
public class WordViewCtrl : MonoBehaviour
{
    private Transform wordPrefab;
    private List<GameObject> wordObjs = new List<GameObject>();

    public void Init(List<string> units)
    {
        // Destroy takes effect at the end of the frame, so old cards stay under the content until
        // then, while wordObjs is emptied at once.
        ClearCards();
        List<string> wordList = new List<string>();
        foreach (var unit in units)
        {
            foreach (var word in Singleton<E_BookDataManager>.Instance.GetUnitData(unit).words)
            {
                // A word shared by two units gets one card only.
                if (!wordList.Contains(word))
                {
                    wordList.Add(word);
                    CreateWordCard(word);
                }
            }
        }
    }

    private void ClearCards()
    {
        for (int i = 0; i < wordObjs.Count; i++)
        {
            Destroy(wordObjs[i]);
        }
        wordObjs.Clear();
    }

    private void CreateWordCard(string word)
    {
        // The prefab is loaded from Resources once and reused for every later card.
        if (wordPrefab == null)
        {
            wordPrefab = Resources.Load<Transform>(URLManager.Instance.myPrefabPath + "E_BookWordCard");
        }
        Transform card = Instantiate(wordPrefab, transform.Find("Scroll View").GetComponent<ScrollRect>().content);
        // The card is named by its word, so a path ending in the word finds it.
        card.name = word;
        card.Find("Image").GetComponent<Image>().sprite = Singleton<E_BookDataManager>.Instance.GetWordSprite(word);
        card.Find("Text").GetComponent<Text>().text = word;
        card.GetComponent<Button>().onClick.AddListener(() =>
        {
            UnitySingleton<AudioSourceSingleton>.Instance.PlaySound(Singleton<E_BookDataManager>.Instance.GetWordAudioClip(word));
        });
        wordObjs.Add(card.gameObject);
    }
}
