/*
 * Manages the left tab bar. Each button under "Tabs" has a marker with the same name under
 * "_Tabs", and the marker of the selected tab is the one shown. Init collects the buttons once,
 * marks "Book" and adds click listeners that move the marker and pass the button's name to the
 * callback set through SetButtonEvent. SetButtonStateByName and ResetButtons move the marker
 * without calling that callback.
 */
using TeldaVel.DrawingAndColoring.Logic;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LeftBarCtrl : MonoBehaviour
{
    List<Button> buttons;
    /// <summary>
    /// Name of the tab whose marker is shown; an empty name makes CloseButtonSign do nothing.
    /// </summary>
    string currentButtonName;
    private DelegateManager.SimpleDelegateString buttonEvent;

    /// <summary>
    /// 设置外部事件
    /// </summary>
    public void SetButtonEvent(DelegateManager.SimpleDelegateString _event)
    {
        buttonEvent = _event;
    }

    public void Init()
    {
        if (buttons == null)
        {
            // Only buttons that exist under "Tabs" when Init first runs are collected.
            buttons = new List<Button>(transform.Find("Tabs").GetComponentsInChildren<Button>());
        }

        currentButtonName = "Book";
        ShowButtonSign();

        foreach (Button button in buttons)
        {
            // Each closure captures its own loop variable, so a click passes that button's name,
            // e.g. "song".
            button.onClick.AddListener(() =>
            {
                CloseButtonSign();
                currentButtonName = button.transform.name;
                ShowButtonSign();

                // The callback is optional; without it a click only moves the marker.
                if (buttonEvent != null)
                {
                    buttonEvent(button.transform.name);
                }
            });
        }
    }

    /// <summary>
    /// 设置按钮状态
    /// </summary>
    public void SetButtonStateByName(string _na)
    {
        CloseButtonSign();

        currentButtonName = _na;
        ShowButtonSign();
    }

    /// <summary>
    /// 恢复按钮初始状态
    /// </summary>
    public void ResetButtons()
    {
        if (buttons != null)
        {
            foreach (Button button in buttons)
            {
                // Every button's marker is hidden, not only the current one, before "Book" is
                // marked again.
                transform.Find("_Tabs").Find(button.transform.name).gameObject.SetActive(false);
            }
            currentButtonName = "Book";
            ShowButtonSign();
        }
    }

    /// <summary>
    /// 关闭按钮显示标志
    /// </summary>
    private void CloseButtonSign()
    {
        if (currentButtonName == "")
        {
            return;
        }
        transform.Find("_Tabs").Find(currentButtonName).gameObject.SetActive(false);
    }

    /// <summary>
    /// 显示按钮显示标志
    /// </summary>
    private void ShowButtonSign()
    {
        // A child with exactly this name must exist under "_Tabs"; otherwise Find returns null and
        // reading gameObject throws.
        transform.Find("_Tabs").Find(currentButtonName).gameObject.SetActive(true);
    }
}
