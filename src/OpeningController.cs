/*
 * Plays an opening video, then loads loadSceneName. The scene loads delayLoadScene seconds (0.5 by
 * default) after the video ends, or at once when the player clicks or taps during playback.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;

public class OpeningController : MonoBehaviour
{
    public VideoPlayer videoPlayer;

    public string loadSceneName = "Landing";

    public float delayLoadScene = 0.5f;
	
	void Awake()
    {
        Debug.Log("Awake");
        // Subscribed in Awake, before Start calls Play, so the end event is not missed;
        // videoPlayer must be assigned or this line throws.
        videoPlayer.loopPointReached += VideoEnd;

    }

    // Use this for initialization
    void Start ()
    {
        Debug.Log("Start");
        videoPlayer.Play();
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (videoPlayer.isPlaying)
        {
            // detect touch, skip this video
            if (Input.GetMouseButtonDown(0))
            {
                videoPlayer.Stop();
                Debug.Log("VideoSkip");
                SceneManager.LoadScene(loadSceneName);
            }
        }
    }

    void VideoEnd(VideoPlayer source)
    {
        Debug.Log("VideoEnd");
        Invoke("LoadNextScene", delayLoadScene); // delay load next scene
    }

    void LoadNextScene()
    {
        SceneManager.LoadScene(loadSceneName);
    }
}
