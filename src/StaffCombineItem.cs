/*
 * Draws one staff entry in a selectable list. Assigning staffInstanceData fills the child
 * SimpleStaffItem and the level text, and marks the entry as working when its id is among the
 * user's active staff. The selected property toggles the glow and tick, and clicks are forwarded
 * to the callback so the owning list decides what selection means.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class StaffCombineItem : MonoBehaviour
{
    public SimpleStaffItem simpleStaffItem;
    public Image imageSelectedGlow;
    public Image imageSelectedTick;
    public Transform transIsWorking;
    public Text textLevel;

    StaffInstanceData _staffInstanceData;
    public StaffInstanceData staffInstanceData
    {
        get
        {
            return _staffInstanceData;
        }
        set
        {
            _staffInstanceData = value;
            UpdateContent();
        }
    }

    bool _selected = false;
    public bool selected
    {
        get
        {
            return _selected;
        }
        set
        {
            _selected = value;
            imageSelectedGlow.gameObject.SetActive(value);
            imageSelectedTick.gameObject.SetActive(value);
        }
    }

    public bool isWorking = false;

    public System.Action<StaffCombineItem> callback;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void UpdateContent()
    {
        simpleStaffItem.staffData = _staffInstanceData.staff;

        // isWorking is recomputed on every assignment by comparing ids against all values of
        // dictActiveStaff, so it reflects the active staff at assignment time only.
        isWorking = Singleton<GameDataManager>.Instance.userData.dictActiveStaff.Values.ToList().Exists((StaffInstanceData sid) =>
        {
            return sid.id == _staffInstanceData.id;
        });
        transIsWorking.gameObject.SetActive(isWorking);

        textLevel.text = _staffInstanceData.level.ToString();
    }

    /// <summary>
    /// Does nothing when no callback has been set.
    /// </summary>
    public void OnClick()
    {
        if (callback != null)
        {
            callback(this);
        }
    }

}
