using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A number label that rolls from one value to another: it waits delay seconds, then counts over
/// duration seconds, showing each value with the format given to StartRolling.
/// </summary>
[RequireComponent(typeof(Text))]
public class UIRollingCounter : MonoBehaviour
{
    public float duration = 0.5f;

    private int _from;
    private int _to;
    private string _format = string.Empty;
    private float _delay;
    private float _timePassed;
    private bool _rolling;
    private Text _text;

    private Text text
    {
        get
        {
            if (_text == null)
            {
                _text = GetComponent<Text>();
            }
            return _text;
        }
    }

    /// <summary>
    /// Shows the string at once and stops any roll in progress, so a later frame does not
    /// overwrite it.
    /// </summary>
    public string textString
    {
        get
        {
            return text.text;
        }
        set
        {
            _rolling = false;
            text.text = value;
        }
    }

    /// <summary>
    /// Shows from at once, then rolls to to after delay. For example 100 to 250 with "N0" shows
    /// "100", then "175" halfway through the roll, and ends on "250".
    /// </summary>
    public void StartRolling(int from, int to, float delay, string format)
    {
        _from = from;
        _to = to;
        _delay = delay;
        _format = format ?? string.Empty;
        _timePassed = 0f;
        _rolling = true;
        text.text = from.ToString(_format);
    }

    void Update()
    {
        if (!_rolling)
        {
            return;
        }

        if (_delay > 0f)
        {
            _delay -= Time.deltaTime;
            return;
        }

        _timePassed += Time.deltaTime;
        if (duration <= 0f || _timePassed >= duration)
        {
            _rolling = false;
            text.text = _to.ToString(_format);
        }
        else
        {
            text.text = Mathf.RoundToInt(_from + (_to - _from) * (_timePassed / duration)).ToString(_format);
        }
    }
}
