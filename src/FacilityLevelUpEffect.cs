/*
 * In Awake, swaps the four level-up text sprites for their S_Chinese versions when that language
 * is active; otherwise the renderers keep their current sprites.
 */
using UnityEngine;

public class FacilityLevelUpEffect : MonoBehaviour
{
    public SpriteRenderer levelUpText1, levelUpText2, levelUpText3, levelUpText4;
    public Sprite levelUpText1_SC, levelUpText2_SC, levelUpText3_SC, levelUpText4_SC;

    // Use this for initialization
    void Awake()
    {
        if (SolneNo.Localization.Localization.language == "S_Chinese")
        {
            levelUpText1.sprite = levelUpText1_SC;
            levelUpText2.sprite = levelUpText2_SC;
            levelUpText3.sprite = levelUpText3_SC;
            levelUpText4.sprite = levelUpText4_SC;
        }
    }
}
