/*
 * Shows one recipe by its name and its produced item's icon, and redraws whenever a non-null
 * recipeData is assigned. Clicks are reported through callback so that the owning page can open
 * the request popup for that recipe.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class FriendMissionRequestItem : MonoBehaviour {
    public Text textName;
    public Image imageIcon;

    private RecipeData _recipeData;
    public RecipeData recipeData {
        get { return _recipeData; }
        set {
            if (value != null) {
                _recipeData = value;
                UpdateContent();
            }
        }
    }

    public Action<FriendMissionRequestItem> callback;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    private void UpdateContent() {
        textName.text = _recipeData.name;
        imageIcon.sprite = _recipeData.produceItem.spriteIcon;
    }

    public void OnButtonClick() {
        if (callback != null) {
            callback(this);
        }
    }
}
