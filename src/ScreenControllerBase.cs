using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the screens: a view object whose buttons, text boxes and other objects are found by
/// name among its descendants.
/// </summary>
public class ScreenControllerBase : GameComponentBase
{
    private Dictionary<string, GameObject> buttons = new Dictionary<string, GameObject>();
    private Dictionary<string, Text> textBoxes = new Dictionary<string, Text>();

    public ScreenControllerBase() { }

    public GameObject View { get; set; }

    public virtual void Show(bool show)
    {
        View.SetActive(show);
    }

    protected void AddButtonHandler(string buttonName, Action handler)
    {
        GameObject buttonGO = Utils.FindGameObject(View, buttonName);
        buttons[buttonName] = buttonGO;
        buttonGO.GetComponent<Button>().onClick.AddListener(() =>
        {
            Context.Me.EventManager.SendEvent(EventId.PlaySFX, (object)null, "UIButtonClick");
            handler();
        });
    }

    protected void AddToggleHandler(string toggleName, Action handler)
    {
        Utils.FindGameObject(View, toggleName).GetComponent<Toggle>().onValueChanged.AddListener(isOn => handler());
    }

    /// <summary>
    /// Shows a setting on its toggle without running the toggle's handler.
    /// </summary>
    protected void SetToggle(string toggleName, bool isOn)
    {
        Utils.FindGameObject(View, toggleName).GetComponent<Toggle>().SetIsOnWithoutNotify(isOn);
    }

    protected void RegisterTextBox(string name)
    {
        textBoxes[name] = Utils.FindGameObject(View, name).GetComponent<Text>();
    }

    protected GameObject RegisterGameObject(string name)
    {
        return Utils.FindGameObject(View, name);
    }

    protected void ShowButton(string buttonName, bool show)
    {
        buttons[buttonName].SetActive(show);
    }

    protected void SetText(string textBoxName, string text)
    {
        textBoxes[textBoxName].text = text;
    }

    protected GameObject GetButtonGO(string buttonName)
    {
        return buttons[buttonName];
    }

    /// <summary>
    /// Sets the label (the button's "Text" child), in capitals when toUpper is set.
    /// </summary>
    protected void SetButtonText(string buttonName, string text, bool toUpper)
    {
        Utils.FindGameObject(buttons[buttonName], "Text").GetComponent<Text>().text = toUpper ? text.ToUpper() : text;
    }
}
