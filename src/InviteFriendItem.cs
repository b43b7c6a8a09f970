/*
 * One row of the invite list that shows a friend's name, profile picture and a selection check
 * mark. Assigning friendData redraws the row at once. A click flips isSelected on the shared
 * friend data object, redraws the check mark and then notifies onClicked.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InviteFriendItem : MonoBehaviour, IPointerClickHandler
{
    public Image checkMarkImage;

    public Text nameText;

    /// <summary>
    /// Shown whenever the bound friend's picture is still null.
    /// </summary>
    public Sprite defualtPicSprite;
    public Image profilePicImage;

    FacebookInvitableFriendData _friendData;
    /// <summary>
    /// The setter redraws immediately, and UpdateContent reads _friendData.name, so the value
    /// assigned is expected to be non-null.
    /// </summary>
    public FacebookInvitableFriendData friendData
    {
        get
        {
            return _friendData;
        }
        set
        {
            _friendData = value;

            UpdateContent();
        }
    }

    public System.Action<InviteFriendItem> onClicked;



    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void UpdateContent()
    {
        nameText.text = _friendData.name;

        if (_friendData.picture != null)
        {
            // Builds a new sprite on each call, covering the whole texture, with its pivot at the
            // centre.
            profilePicImage.sprite = Sprite.Create(
                _friendData.picture,
                new Rect(0, 0, _friendData.picture.width, _friendData.picture.height),
                Vector2.one * 0.5f);
        }
        else
        {
            profilePicImage.sprite = defualtPicSprite;
        }


        UpdateCheckMarkState();
    }

    /// <summary>
    /// Hides the check mark when no data is bound; otherwise it mirrors isSelected.
    /// </summary>
    void UpdateCheckMarkState()
    {
        if (_friendData != null)
        {
            checkMarkImage.gameObject.SetActive(_friendData.isSelected);
        }
        else
        {
            checkMarkImage.gameObject.SetActive(false);
        }
    }

    #region IPointerClickHandler implementation

    /// <summary>
    /// Selection is flipped before the callback so the listener reads the new state; the callback
    /// runs even when no data is bound.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if(_friendData != null)
        {
            _friendData.isSelected = !_friendData.isSelected;

            UpdateCheckMarkState();
        }


        if (onClicked != null)
        {
            onClicked(this);
        }
    }

    #endregion
}
