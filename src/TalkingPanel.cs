using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A speech box that types its message a few characters per frame. SkipText shows the whole
/// message at once; either way updateTextEndCallback runs when the message is complete, and the
/// next-step hint, if any, appears then.
/// </summary>
public class TalkingPanel : MonoBehaviour
{
    public Text textMsg;
    public Text textNextStep;
    public float charsPerSecond = 30f;

    public Action updateTextEndCallback;

    private string _msg = string.Empty;
    private string _nextStep = string.Empty;
    private float _shown;
    private bool _isUpdateText;

    public bool isUpdateText
    {
        get { return _isUpdateText; }
    }

    void Awake()
    {
        FindChildren();
    }

    /// <summary>
    /// Also run from InputText, which may come before Awake while the panel is still inactive.
    /// </summary>
    private void FindChildren()
    {
        if (textMsg == null) textMsg = transform.Find("TextMsg").GetComponent<Text>();
        if (textNextStep == null)
        {
            Transform t = transform.Find("TextNextStep");
            if (t != null) textNextStep = t.GetComponent<Text>();
        }
    }

    void Update()
    {
        if (!_isUpdateText)
        {
            return;
        }

        _shown += charsPerSecond * Time.deltaTime;
        if (_shown >= _msg.Length)
        {
            SkipText();
        }
        else
        {
            textMsg.text = _msg.Substring(0, (int)_shown);
        }
    }

    /// <summary>
    /// Starts typing msg from its first character; nextStep (may be empty) is the hint shown once
    /// the message is complete.
    /// </summary>
    public void InputText(string msg, string nextStep)
    {
        _msg = msg ?? string.Empty;
        _nextStep = nextStep ?? string.Empty;
        _shown = 0f;
        _isUpdateText = true;
        FindChildren();
        textMsg.text = string.Empty;
        if (textNextStep != null)
        {
            textNextStep.text = string.Empty;
            textNextStep.gameObject.SetActive(false);
        }
    }

    public void SkipText()
    {
        _isUpdateText = false;
        FindChildren();
        textMsg.text = _msg;
        if (textNextStep != null)
        {
            textNextStep.text = _nextStep;
            textNextStep.gameObject.SetActive(_nextStep.Length > 0);
        }
        if (updateTextEndCallback != null)
        {
            updateTextEndCallback();
        }
    }
}
