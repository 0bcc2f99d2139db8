/*
 * Animates a recording indicator. While recording, one coroutine blinks the dot image and another
 * redraws the elapsed time from recordingTime once per second. StartRecord launches both, and
 * StopRecord stops them through the saved handles.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class RecordGroup : MonoBehaviour
{

    public Image image;
    public Text text;

    private Coroutine flashAnimation;
    private Coroutine updateTime;

	public float recordingTime;
    public bool isCardRecord;

    private void Start ()
    {

    }

    private IEnumerator FlashDot()
    {
        // Fades out first, then alternates every 0.5 s; each fade takes the whole wait.
        bool up = false;
        float duration = 0.5f;
        while (true)
        {
            if (up)
            {
                image.CrossFadeAlpha(1f, duration, false);
            }
            else
            {
                image.CrossFadeAlpha(0f, duration, false);
            }
            yield return new WaitForSeconds(duration);
            up = !up;
        }
    }

    private IEnumerator UpdateTime()
    {
        float used = 0;
        while (true)
        {
			used = recordingTime;

            // Formats the time as mm:ss with zero padding; 125.7 s gives 2 and 5, shown as 02:05.
            int mm = (int)(used / 60);
            int ss = (int)used % 60;

            string mmText = mm > 9 ? string.Empty + mm : "0" + mm;
            string ssText = ss > 9 ? string.Empty + ss : "0" + ss;

            text.text = mmText + ":" + ssText;

            yield return new WaitForSeconds(1f);
        }

    }

    // Update is called once per frame
    void Update () {
		
	}

    public void StartRecord() 
    {
        // Each call overwrites the handles, so StopRecord can stop only the pair from the latest
        // start.
        flashAnimation = StartCoroutine(FlashDot());
        updateTime = StartCoroutine(UpdateTime());
    }

    public void StopRecord()
    {
        StopCoroutine(flashAnimation);
        StopCoroutine(updateTime);
    }
}
