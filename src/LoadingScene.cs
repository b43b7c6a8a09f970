/*
 * Shows a loading screen: while an asset manager is assigned, each frame turns its scene progress
 * into a percentage label and a bar width, and every randomTimer seconds a different random
 * localized tip replaces the current one. Start records the bar's full width, which Update scales.
 */
using SolneNo.Localization;
using System;
using UnityEngine;
using UnityEngine.UI;


public class LoadingScene : MonoBehaviour
{
    #region Fieldset
    public CanvasScaler canvasScaler;
    public Text progressText;
    public Text tipText;
    public LanguageData tipData;
    public RectTransform loadingBar;
    public int randomTipIndex;

    private float _currentTimer;
    /// <summary>
    /// Full bar width, read once in Start; with 400 and progress 0.25 the bar becomes 100 wide and
    /// the label reads "Loading 25%".
    /// </summary>
    private float loadingBarWidth;
    private AssetManager _assetManager;
    private int _maxTipIndex = 19;
    public float randomTimer = 5.0f;
    #endregion


    #region In_Game_Methodset
    public float progress { set => progressText.text = "Loading " + value + "%"; }

    public AssetManager assetManager
    {
        get => _assetManager;
        set {
            _assetManager = value;
            // Assigning a manager resets the label to zero before the first Update reads real
            // progress.
            this.progress = 0.0f;
        }
    }

    void Start()
    {
        _maxTipIndex = tipData.keysData.Count;
        randomTipIndex = UnityEngine.Random.Range(0, _maxTipIndex);
        tipText.text = Localization.Get(tipData.keysData[randomTipIndex].key);
        _currentTimer = randomTimer;
        loadingBarWidth = loadingBar.sizeDelta.x;
    }

    void Update()
    {
        if (assetManager != null)
        {
            this.progress = Mathf.RoundToInt(_assetManager.GetLoadingSceneProgress() * 100);
            loadingBar.sizeDelta = new Vector2(loadingBarWidth * _assetManager.GetLoadingSceneProgress(), loadingBar.sizeDelta.y);
        }

        _currentTimer -= Time.deltaTime;
        if (_currentTimer <= 0.0f)
        {
            UpdateTipDisplay();
            _currentTimer = randomTimer;
        }
    }
    #endregion

    #region Other_Methodset
    private void UpdateTipDisplay()
    {
        int newIndex = UnityEngine.Random.Range(0, _maxTipIndex);
        // Rerolls until the tip changes; the count check stops an endless loop when only one tip
        // exists.
        while (newIndex == randomTipIndex && _maxTipIndex > 1)
        {
            newIndex = UnityEngine.Random.Range(0, _maxTipIndex);
        }
        randomTipIndex = newIndex;
        tipText.text = Localization.Get(tipData.keysData[randomTipIndex].key);
    }
    #endregion
}
