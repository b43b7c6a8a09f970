/*
 * A base class for data with an icon. It builds the icon file name from a prefix and the id, and
 * loads the sprite from the "icon" asset bundle on first use, then caches it. Subclasses change
 * the name by overriding fileName or prefix.
 */
using UnityEngine;
using SimpleJSON;
using System;
using SolneNo.Localization;

[Serializable]
public class IconData : BaseData
{
    /// <summary>
    /// NonSerialized, so a deserialized copy starts with no sprite and loads it again on first
    /// access.
    /// </summary>
    [NonSerialized]
    protected Sprite _spriteIcon;

    public IconData() { }

    public IconData(JSONNode jsonNode) : base(jsonNode) { }

    public virtual Sprite spriteIcon
    {
        get
        {
            // A failed load leaves the field null, so the load is tried again on the next access.
            if (_spriteIcon == null)
            {
                _spriteIcon = Singleton<AssetManager>.Instance.LoadFromAssetBundle("icon", fileName, typeof(Sprite)) as Sprite;
            }
            return _spriteIcon;
        }
    }

    public virtual string fileName
    {
        get
        {
            // The id is padded to three digits, so id 7 with an empty prefix gives "007". Ids of
            // four or more digits are not truncated.
            return this.prefix + this.id.ToString("000");
        }
    }

    public virtual string prefix
    {
        get
        {
            return string.Empty;
        }
    }

    public virtual string iconPath
    {
        get
        {
            return "Texture/Icon/";
        }
    }
}
