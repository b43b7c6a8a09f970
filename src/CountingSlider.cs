using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Animates Slider.value, which Unity clamps to the slider's range. It waits 0.3 s after to is set,
/// then moves for 0.5 s.
/// </summary>
[RequireComponent(typeof(Slider))]
public class CountingSlider : MonoBehaviour
{
    public const float duration = 0.5f;
    public const float delay = 0.3f;

    // flag play sound while couting
    public bool isPlaySound = false;

    private float _from = 0;
    private float _to = 0;
    private float _now = 0;

    private float _timePassed;
    private float _timePassedDelay;

    private AudioSource _audioSource;

    public Action<CountingSlider> onAniCompleteCallback;

    public float from
    {
        get
        {
            return _from;
        }
        // Shows the value at once without restarting the timers; set from before to.
        set
        {
            _from = value;
            _now = value;

            GetComponent<Slider>().value = _now;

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
        // Marks the run finished so the slider stays put until to is set.
        _timePassed = duration;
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
            // From 0 to 1, the value is 0.5 at 0.25 s into the run.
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

                // Runs before the final value is written this frame. Setting to here restarts from
                // from, not from the reached value.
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
            GetComponent<Slider>().value = _now;
        }
    }
}
