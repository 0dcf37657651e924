/*
 * Binds the practice module toggles to GameDataManager: Init finds the five toggles, then the
 * word, sentence and dialogue toggles take their state from the manager and write every later
 * change back. Only those three decide whether a module is selected.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 教师端 课程选择界面之练习模块逻辑
/// </summary>
public class PracticeSetCtrl : MonoBehaviour
{
    //选择单词
    private Toggle wordToggle;
    //选择句子
    private Toggle sentenceToggle;
    //选择对话
    private Toggle dialogueToggle;
    //极速竞答选择
    private Toggle qualifyingToggle;
    //闪电小组赛选择
    private Toggle groupToggle;
    public void Init()
    {
        wordToggle = transform.Find("ModelToggles/wordToggle").GetComponent<Toggle>();
        sentenceToggle = transform.Find("ModelToggles/SentenceToggle").GetComponent<Toggle>();
        dialogueToggle = transform.Find("ModelToggles/DialogueToggle").GetComponent<Toggle>();
        qualifyingToggle = transform.Find("ContestModelToggles/qualifyingToggle").GetComponent<Toggle>();
        groupToggle = transform.Find("ContestModelToggles/groupToggle").GetComponent<Toggle>();
        SetToggleEvent();
    }
    private void SetToggleEvent()
    {
        // Values are set before the listeners are added, so this initial sync does not echo back
        // into the manager.
        wordToggle.isOn = Singleton<GameDataManager>.Instance.HasWord;
        sentenceToggle.isOn = Singleton<GameDataManager>.Instance.HasSentence;
        dialogueToggle.isOn = Singleton<GameDataManager>.Instance.HasDialogue;
        wordToggle.onValueChanged.AddListener((bool value) =>
        {
            Singleton<GameDataManager>.Instance.HasWord = value;
        });
        sentenceToggle.onValueChanged.AddListener((bool value) =>
        {
            Singleton<GameDataManager>.Instance.HasSentence = value;
        });
        dialogueToggle.onValueChanged.AddListener((bool value) =>
        {
            Singleton<GameDataManager>.Instance.HasDialogue = value;
        });

    }
    /// <summary>
    /// 判断是否有练习模块被选择
    /// </summary>
    /// <returns></returns>
    public bool HasSelectModel()
    {
        // Any one of the three is enough; the contest toggles found in Init are not consulted.
        return wordToggle.isOn || sentenceToggle.isOn || dialogueToggle.isOn; 
    }
}
