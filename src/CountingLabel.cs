using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class CountingLabel : MonoBehaviour
{
    /// <summary>
    /// The label waits one second after to is set, then counts for one second.
    /// </summary>
    public const float duration = 1.0f;
    public const float delay = 1.0f;

    private int _from = 0;
    private int _to = 0;
    private int _now = 0;

    /// <summary>
    /// Not preset, so a fresh label with nothing set counts 0 to 0 after the delay and shows "0".
    /// </summary>
    private float _timePassed;
    private float _timePassedDelay;

    public int from
    {
        get 
        {
            return _from;
        }
        // Shows the value at once but leaves the timers alone; set from before to so the count
        // starts from it.
        set 
        {
            _from = value;
            _now = value;

            GetComponent<Text>().text = string.Format("{0:0}", _now);
        }
    }

    public int to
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
            // Halfway values round to even: 0 to 5 at 0.5 s gives 2.5, shown as 2. The last frame
            // writes _to itself.
            _timePassed += Time.deltaTime;

            // neu het thoi gian, dat timePassed = duration, bo qua su sai so
            if (_timePassed >= duration)
            {
                // dat gia tri label
                _now = _to;

                // dat thanh thoi gian toi da
                _timePassed = duration;
            }
            else
            {
                // tinh toan gia tri cua label theo thoi gian
                _now = Mathf.RoundToInt(_from + (_to - _from) * (_timePassed / duration));
            }

            // gan gia tri cho label
            GetComponent<Text>().text = string.Format("{0:0}", _now);
        }
    }
}
