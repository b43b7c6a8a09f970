using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Animates Scrollbar.size from from to to over duration after delay; Unity clamps size to 0..1.
/// </summary>
[RequireComponent(typeof(Scrollbar))]
public class CountingScrollbar : MonoBehaviour
{
    public float duration = 0.3f;
    public RectTransform rectTransform;
    /// <summary>
    /// With delay 0 the run starts on the next Update after to is set. A negative delay never
    /// equals the counter, so nothing moves.
    /// </summary>
    public float delay = 0f;

    // flag play sound while couting
    public bool isPlaySound = false;

    private float _from = 0;
    private float _to = 0;
    private float _now = 0;

    private float _timePassed;
    private float _timePassedDelay;

    private AudioSource _audioSource;

    public Action<CountingScrollbar> onAniCompleteCallback;

    public float from
    {
        get
        {
            return _from;
        }
        set
        {
            _from = value;
            _now = value;

            GetComponent<Scrollbar>().size = _now;

            if (_audioSource != null)
            {
                _audioSource.Stop();
                _audioSource = null;
            }
        }
    }

    public float to
    {
        get
        {
            return _to;
        }
        set
        {
            _to = value;
            _timePassed = 0f;
            _timePassedDelay = 0f;
        }
    }

    void Awake()
    {
        // Marks the run finished so nothing animates until to is set. A duration of 0 stays
        // finished even after that, and the callback never fires.
        _timePassed = duration;
        // Replaces any RectTransform assigned in the inspector.
        rectTransform = GetComponent<RectTransform>();
    }

    void Start()
    {

    }

    void Update()
    {
        // neu chua het delay thi tinh them delay
        if (_timePassedDelay < delay)
        {
            _timePassedDelay += Time.deltaTime;

            // neu delay du roi, dat thanh delay, bo qua su sai so
            if (_timePassedDelay >= delay)
            {
                _timePassedDelay = delay;
            }
        }

        // neu delay xong, van chay
        if (_timePassedDelay == delay && _timePassed < duration)
        {
            // From 0.2 to 0.8 with duration 0.3, size is 0.5 at 0.15 s into the run.
            _timePassed += Time.deltaTime;

            // neu het thoi gian, dat timePassed = duration, bo qua su sai so
            if (_timePassed >= duration)
            {
                // dat gia tri
                _now = _to;

                // dat thanh thoi gian toi da
                _timePassed = duration;

                // stop counting sound
                if (_audioSource != null)
                {
                    _audioSource.Stop();
                    _audioSource = null;
                }

                // Called before the final size is written this frame. Setting to inside it
                // restarts from from, not from the value just reached.
                if (onAniCompleteCallback != null)
                {
                    onAniCompleteCallback(this);
                }
            }
            else
            {
                // tinh toan gia tri theo thoi gian
                _now = _from + (_to - _from) * (_timePassed / duration);
            }

            // gan gia tri
            GetComponent<Scrollbar>().size = _now;
        }
    }
}
