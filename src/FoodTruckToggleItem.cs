/*
 * A toggle entry with a title and an icon. Its lock state swaps the icon for lock images, and
 * button clicks pass the entry itself to callback. SetContent sets the index that callers use to
 * tell entries apart.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using SolneNo.Localization;
using SolneNo.UI_Page;

public class FoodTruckToggleItem : MonoBehaviour
{
    public Text textTitle;
    public Image imageIcon;
    public Image imageLockBg;
    public Image imageLock;
    public Toggle toggle;
    public Action<FoodTruckToggleItem> callback;

    [HideInInspector]
    public int index;

    bool _isUnlock;

    public bool isUnlock
    {
        get
        {
            return _isUnlock;
        }
        set
        {
            // When unlocked, only the icon shows; when locked, the lock background and lock image
            // show instead. Each image is optional and is skipped if it is not assigned.
            _isUnlock = value;

            if (imageIcon != null)
            {
                imageIcon.gameObject.SetActive(value);
            }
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

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void SetContent(int _index, string _title)
    {
        // This does not change the lock state, so isUnlock has to be set on its own.
        index = _index;
        textTitle.text = _title;
    }

    public void OnButtonClick()
    {
        if (callback != null)
        {
            callback(this);
        }
    }
}
