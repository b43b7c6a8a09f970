/*
 * A label that shows how long a decoration has left, built from seconds with localized unit words.
 * It also keeps the transform it was given.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using SolneNo.Localization;

public class DecorationRemainTimeItem : MonoBehaviour
{
    public Text textRemainTime;

    Transform _parentTransform;

    // Use this for initialization
    void Awake()
    {
        if (textRemainTime == null)
        {
            textRemainTime = transform.Find("Text").GetComponent<Text>();
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void UpdateContent(double remainTime, Transform parentTransform)
    {
        TimeSpan timeSpan = TimeSpan.FromSeconds(remainTime);
        string s = string.Empty;

        // Only the largest units are shown. 90000 s gives days only (1 day, with the extra hour
        // dropped), 3700 s gives 1 hour 1 minute, and anything under 60 s uses the
        // less-than-a-minute text.
        if (timeSpan.Days > 0)
        {
            s = timeSpan.Days + Localization.Get("lblDay");
        }
        else if (timeSpan.Hours > 0)
        {
            s = timeSpan.Hours + Localization.Get("lblHour");
            if (timeSpan.Minutes > 0)
            {
                s = s + timeSpan.Minutes + Localization.Get("lblMinute");
            }
        }
        else if (timeSpan.Minutes > 0)
        {
            s = timeSpan.Minutes + Localization.Get("lblMinute");
        }
        else
        {
            s = Localization.Get("lblLessThanOneMinute");
        }

        textRemainTime.text = Localization.Get("lblRemain") + s;

        // Kept only so it can be read back through parentTransform.
        _parentTransform = parentTransform;
    }

    public Transform parentTransform
    {
        get { return _parentTransform; }
    }
}
