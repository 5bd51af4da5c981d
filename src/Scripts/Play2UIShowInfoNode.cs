/*
 * Each frame, shows AppendTracks' current speed and elapsed time on a dial needle and two text
 * fields, and on request shows a countdown object for a given number of seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class Play2UIShowInfoNode : Miroza.UI.Node
{
    public Transform pointer;
    public Text speed;
    public Text _time;

    private float maxSpeed = 60;
    private float speedScale;

    private static Play2UIShowInfoNode _instance = null;

    public GameObject countDownObj;

    public static Play2UIShowInfoNode Instance
    {
        get { return _instance; }
    }

    private void Awake()
    {
        _instance = this;
    }

    void OnDestroy()
    {
        _instance = null;
    }
    // Use this for initialization
    void Start()
    {
        // Degrees per m/s: 3.6/60*270 = 16.2, so at 10 m/s (36 km/h) the needle targets 135 - 162
        // = -27 degrees.
        speedScale = 3.6f / maxSpeed * 270;
    }

    void Update()
    {
        if (AppendTracks.instance != null)
        {
            // Lerp by deltaTime*3 eases the needle toward the target instead of snapping.
            pointer.rotation = Quaternion.Lerp(pointer.rotation,
                Quaternion.Euler(0, 0, 135 - AppendTracks.instance.CurRunSpeed * speedScale),
                Time.deltaTime * 3);
            speed.text = (AppendTracks.instance.CurRunSpeed * 3.6f).ToString("f0") + "km/h";
            _time.text = AppendTracks.ParseTimeToStr(AppendTracks.instance.GetUseTimef());
        }
    }

    public void BeginCountDown(float delaySec)
    {
        // Stops every coroutine on this component first, so a repeat call restarts the timer.
        CloseCountDown();
        countDownObj.SetActive(true);
        StartCoroutine(CountDown(delaySec));
    }

    private void CloseCountDown()
    {
        countDownObj.SetActive(false);
        StopAllCoroutines();
    }

    private System.Collections.IEnumerator CountDown(float delaySec)
    {
        yield return new WaitForSeconds(delaySec);
        CloseCountDown();
    }

}
