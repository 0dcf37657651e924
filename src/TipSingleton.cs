/*
 * Shows a tip panel with a title, a description, an optional OK button and an optional close
 * button, all under the child "Image". Show looks up the parts again and replaces both buttons'
 * runtime listeners, so each button keeps only the latest Show call's handler. SetDes and Close
 * act on the panel afterwards, and SetDes needs a prior Show or InitData call.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TipSingleton : UnityUISingleton<TipSingleton>
{
    Text titleText;
    Text desText;
    
    Button okButton;
    Button closeButton;

    

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    protected override void InitData()
    {
        // Show calls this on every use, so these paths must exist under the panel each time.
        titleText = transform.Find("Image/Title").GetComponent<Text>();
        desText = transform.Find("Image/DesText").GetComponent<Text>();
        okButton = transform.Find("Image/OKButton").GetComponent<Button>();
        closeButton = transform.Find("Image/CloseButton").GetComponent<Button>();
    }

    /// <summary>
    /// 展示一个Tip
    /// </summary>
    /// <param name="title"></param>
    /// <param name="des"></param>
    /// <param name="okBtnStr"></param>
    /// <param name="okAction"></param>
    /// <param name="showCloseBtn"></param>
    /// <param name="okEnableClose"></param>
    public void Show(string title, string des, string okBtnStr , System.Action okAction,bool showCloseBtn = true,bool okEnableClose=true)
    {
        InitData();
        gameObject.SetActive(true);
        titleText.text = title;
        desText.text = des;
        
        okButton.transform.Find("Text").GetComponent<Text>().text = okBtnStr;
        // Clears the previous tip's handler. Listeners set in the inspector are kept.
        okButton.onClick.RemoveAllListeners();
        okButton.onClick.AddListener(() =>
        {
            // With okEnableClose true, the panel hides before okAction runs, so an okAction that
            // calls Show again leaves the new tip visible. With false, the panel stays open.
            gameObject.SetActive(!okEnableClose);
            okAction?.Invoke();
            okButton.GetComponent<NewButton>()?.PlayClickClip();
        });
        // An empty okBtnStr hides the OK button, leaving only the close button when showCloseBtn
        // is true.
        okButton.gameObject.SetActive(okBtnStr != "");

        closeButton.onClick.RemoveAllListeners();
        closeButton.onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
            closeButton.GetComponent<NewButton>()?.PlayClickClip();
        });
        closeButton.gameObject.SetActive(showCloseBtn);
    }

    public void SetDes(string des)
    {
        desText.text = des;
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
