using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts down to endAt in server time and hides itself when there is nothing to count: endAt of -1
/// or a time already passed.
/// </summary>
public class RemainTimerDisplay : MonoBehaviour
{
    public Text textRemainTime;

    private int _endAt = -1;

    /// <summary>
    /// Server time, in seconds, at which the countdown ends.
    /// </summary>
    public int endAt
    {
        get
        {
            return _endAt;
        }
        set
        {
            _endAt = value;
            UpdateContent();
        }
    }

    void Awake()
    {
        if (textRemainTime == null) textRemainTime = GetComponentInChildren<Text>();
    }

    void Update()
    {
        UpdateContent();
    }

    /// <summary>
    /// Hours are not wrapped at a day: 26 hours, 3 minutes and 4 seconds show as 26:03:04.
    /// </summary>
    private void UpdateContent()
    {
        double remain = _endAt - Singleton<GameDataManager>.Instance.serverTime;
        if (_endAt < 0 || remain <= 0)
        {
            if (gameObject.activeSelf) gameObject.SetActive(false);
            return;
        }

        if (!gameObject.activeSelf) gameObject.SetActive(true);
        TimeSpan ts = TimeSpan.FromSeconds(Math.Ceiling(remain));
        if (textRemainTime != null)
        {
            textRemainTime.text = string.Format("{0:00}:{1:00}:{2:00}", (int)ts.TotalHours, ts.Minutes, ts.Seconds);
        }
    }
}
