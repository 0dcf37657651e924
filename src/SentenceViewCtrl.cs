/*
 * Builds two linked sets of sentence cards from a list of units: a numbered row on the right and a
 * hidden detail card on the left for each sentence. Clicking a row toggles its detail card, and
 * opening the card requests the sentence audio, whose callbacks start and stop that card's pulse
 * animation. Two dictionaries keyed by sentence id link the sets, and sentenceID holds the
 * sentence whose audio was requested last.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WELVEVIO;
using UnityEngine.Networking;
using DG.Tweening;

public class SentenceViewCtrl : MonoBehaviour
{
    private Dictionary<string, SentenceCard> sentenceCardDic = new Dictionary<string, SentenceCard>();
    private Dictionary<string, SentenceCard_2> sentenceCardDic_2 = new Dictionary<string, SentenceCard_2>();
    private Transform sentencePrefab, sentencePrefab_2;
    private bool isFirst = true;
    private List<GameObject> sentenceObjs, sentenceObjs_2;
    private string sentenceID;
    private Sequence sequence;
    private void OnEnable()
    {
        StartCoroutine(ToolFunManager.Instance.UpdateLayout(transform.Find("Sentences/Scroll View/Viewport/Sentences").GetComponent<RectTransform>(), null));
    }
    /// <summary>
    /// Each call rebuilds from scratch. Ids are taken in unit order, and an id shared by several
    /// units appears once, at its first position, which also keeps the dictionary Adds from meeting
    /// a duplicate key.
    /// </summary>
    public void Init(List<string> units)
    {
        ClearCards();
        List<string> sentenceList = new List<string>();
        foreach (var item in units)
        {
            foreach (var item_2 in Singleton<E_BookDataManager>.Instance.GetUnitData(item).sentences)
            {
                if (!sentenceList.Contains(item_2))
                {
                    sentenceList.Add(item_2);
                    Debug.Log("unit: " + item + "    sentence: " + item_2);
                    // The id was just appended, so IndexOf returns Count - 1: the third distinct
                    // sentence gets index 2 and is labelled 3.
                    CreateSentenceCard(item_2,sentenceList.IndexOf(item_2));
                    CreateSentenceCard_2(item_2);
                }
            }
        }
    }
    private void ClearCards()
    {
        // The dictionaries are emptied before the old objects are destroyed. Destroying a detail
        // card still deactivates it and fires its hide handler.
        sentenceCardDic.Clear();
        sentenceCardDic_2.Clear();
        if (sentenceObjs != null && sentenceObjs.Count > 0)
        {
            for (int i = 0; i < sentenceObjs.Count; i++)
            {
                Destroy(sentenceObjs[i]);
            }
        }
        if (sentenceObjs_2 != null && sentenceObjs_2.Count > 0)
        {
            for (int i = 0; i < sentenceObjs_2.Count; i++)
            {
                Destroy(sentenceObjs_2[i]);
            }
        }
    }
    private void CreateSentenceCard(string sentenceid, int index)
    {
        if (sentencePrefab == null)
        {
            sentencePrefab = Resources.Load<Transform>(URLManager.Instance.myPrefabPath + "E_BookSentenceCard");
        }
        Transform _sentenceCard = Instantiate(sentencePrefab, transform.Find("Sentences/Scroll View/Viewport/Sentences"));
        _sentenceCard.name = sentenceid;
        SentenceCard sc = _sentenceCard.gameObject.AddComponent<SentenceCard>();
        sc.Init(sentenceid, index);
        sc.SetEvent((value) =>
        {
            // An open detail card is closed, and the row's grey state, just set by its own click,
            // is undone. A closed card is opened, moved to the end of its sibling order, and its
            // audio is requested.
            if (sentenceCardDic_2[value].gameObject.activeSelf)
            {
                sentenceCardDic_2[value].gameObject.SetActive(false);
                sc.SetState(false);
            }
            else
            {
                sentenceCardDic_2[value].gameObject.SetActive(true);
                sentenceCardDic_2[value].transform.SetAsLastSibling();
                SentenceClickedEvent(value);
            }
        });
        if (sentenceObjs == null)
        {
            sentenceObjs = new List<GameObject>();
        }
        sentenceObjs.Add(_sentenceCard.gameObject);
        sentenceCardDic.Add(sentenceid, sc);
    }
    private void CreateSentenceCard_2(string sentenceid)
    {
        if (sentencePrefab_2 == null)
        {
            sentencePrefab_2 = Resources.Load<Transform>(URLManager.Instance.myPrefabPath + "E_BookSentenceCard_2");
        }
        Transform _sentenceCard = Instantiate(sentencePrefab_2,transform.Find("SentencesLeft/Scroll View/Viewport/Sentences"));
        _sentenceCard.name = sentenceid;
        SentenceCard_2 sc = _sentenceCard.gameObject.AddComponent<SentenceCard_2>();
        sc.Init(sentenceid);
        // Detail cards start hidden, and in this class only a click on their numbered row opens
        // them.
        _sentenceCard.gameObject.SetActive(false);
        sc.SetPlayEvent(SentenceClickedEvent);
        sc.SetHideEvent((value) =>
        {
            // A card destroyed by a later Init may report an id that is gone.
            if (sentenceCardDic.ContainsKey(value))
            {
                sentenceCardDic[value].SetState(false);
            }
        });
        if (sentenceObjs_2 == null)
        {
            sentenceObjs_2 = new List<GameObject>();
        }
        sentenceObjs_2.Add(_sentenceCard.gameObject);
        sentenceCardDic_2.Add(sentenceid, sc);
    }
    private void SentenceClickedEvent(string id)
    {
        // The previous sentence's animation is paused before the new id replaces it. An empty or
        // unknown id skips this step, as on the first click.
        if (sentenceID != null && sentenceID != "" && sentenceCardDic_2.ContainsKey(sentenceID))
        {
            sentenceCardDic_2[sentenceID].PauseSentence();
        }
        sentenceID = id;
        UnitySingleton<AudioSourceSingleton>.Instance.PlaySound(Singleton<E_BookDataManager>.Instance.GetSentenceAudioClip(id),() =>
        {
            // These callbacks read sentenceID when they fire, so they act on the most recently
            // chosen sentence, if a later Init has not removed it.
            if (sentenceCardDic_2.ContainsKey(sentenceID))
            {
                sentenceCardDic_2[sentenceID].PlaySentence();
            }
        },()=> {
            if (sentenceCardDic_2.ContainsKey(sentenceID))
            {
                sentenceCardDic_2[sentenceID].PauseSentence();
            }
        });
    }
    private void OnDisable()
    {
        StopAllCoroutines();
        // Disabling the view also stops the shared audio source, not only this component's
        // coroutines.
        UnitySingleton<AudioSourceSingleton>.Instance.Stop();
    }
}
