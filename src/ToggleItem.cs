using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A numbered tab toggle (the menu tiers of FacilityPage) with a title and a lock overlay while
/// its tier is locked. Turning it on calls callback.
/// </summary>
public class ToggleItem : MonoBehaviour
{
    public Text textTitle;
    public Image imageLockBg;
    public Image imageLock;
    public Toggle toggle;
    public Action<ToggleItem> callback;

    [HideInInspector]
    public int index;

    bool _isUnlock;

    /// <summary>
    /// The lock images are optional; a prefab may leave out either of them.
    /// </summary>
    public bool isUnlock
    {
        get
        {
            return _isUnlock;
        }
        set
        {
            _isUnlock = value;

            if (imageLockBg != null)
            {
                imageLockBg.gameObject.SetActive(!value);
            }
            if (imageLock != null)
            {
                imageLock.gameObject.SetActive(!value);
            }
        }
    }

    void Awake()
    {
        if (toggle == null) toggle = GetComponent<Toggle>();
        if (textTitle == null) textTitle = GetComponentInChildren<Text>(true);
        toggle.onValueChanged.AddListener(OnValueChanged);
    }

    public void SetContent(int _index, bool _isUnlock, string _title)
    {
        index = _index;
        isUnlock = _isUnlock;
        textTitle.text = _title;
    }

    /// <summary>
    /// Only turning on reports, so a toggle group switching tabs calls back once, for the new tab.
    /// </summary>
    private void OnValueChanged(bool isOn)
    {
        if (isOn && callback != null)
        {
            callback(this);
        }
    }
}
