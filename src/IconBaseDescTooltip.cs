using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A floating description for staff skill and event icons: it shows while the icon is pressed or
/// pointed at and hides when the pointer leaves.
/// </summary>
public class IconBaseDescTooltip : MonoBehaviour
{
    public Text textDesc;

    private bool _showing;

    /// <summary>
    /// Starts hidden, unless Awake runs because Show has just activated it for the first time.
    /// </summary>
    void Awake()
    {
        if (textDesc == null) textDesc = GetComponentInChildren<Text>(true);
        if (!_showing) gameObject.SetActive(false);
    }

    /// <summary>
    /// Uses the icon's enter and exit callbacks, so a click callback set by the owner is kept.
    /// </summary>
    public void SetupListener(IconBase iconBase)
    {
        iconBase.enterCallback = Show;
        iconBase.exitCallback = OnExit;
    }

    /// <summary>
    /// Skills show GetSkillDesc and events GetEventDesc; other icon data shows nothing.
    /// </summary>
    private void Show(IconBase iconBase)
    {
        string desc = null;
        if (iconBase.iconData is StaffSkillData)
        {
            desc = ((StaffSkillData)iconBase.iconData).GetSkillDesc();
        }
        else if (iconBase.iconData is MultiplyEventData)
        {
            desc = ((MultiplyEventData)iconBase.iconData).GetEventDesc();
        }

        if (string.IsNullOrEmpty(desc))
        {
            Hide();
            return;
        }

        if (textDesc == null) textDesc = GetComponentInChildren<Text>(true);
        textDesc.text = desc;
        transform.position = iconBase.transform.position;
        transform.SetAsLastSibling();
        _showing = true;
        gameObject.SetActive(true);
    }

    private void OnExit(IconBase iconBase)
    {
        Hide();
    }

    public void Hide()
    {
        _showing = false;
        gameObject.SetActive(false);
    }
}
