/*
 * Turns a star into a collectible for the coaster car. On contact it plays a sound, adds one to
 * starNum, and moves the star toward the progress bar. It then hides the star, resizes the bar and
 * plays the empty-star animation. If the game leaves the gaming state while the star is in flight,
 * Init puts it back in place and makes it collectable again.
 */
using System.Collections;
using UnityEngine;

public class RollercoasterPlay3Star : MonoBehaviour
{

    private Vector2 starCurrentPosition;
    private float progress;

    void Start()
    {
        // The starting position is cached so both the end of the flight and Init can return the
        // star to it.
        starCurrentPosition = transform.position;
    }

    void OnTriggerEnter2D(Collider2D collider2d)
    {
        if (collider2d.gameObject.tag == RollercoasterPlay3Tool.tag_car)
        {
            progress = 0;
            AudioManager.Instance.PlaySfx("Star");
            RollercoasterPlay3GameManagerNode.instance.starNum++;
            // Turning off the collider makes each star count only once until Init turns it back
            // on.
            GetComponent<PolygonCollider2D>().enabled = false;
            StartCoroutine(StarMove());
        }
    }

    /// <summary>
    /// Each step adds 2 × deltaTime to progress, so the flight takes about half a second. The next
    /// step is a fresh coroutine started after the end of the frame rather than a loop.
    /// </summary>
    IEnumerator StarMove()
    {
        if (RollercoasterPlay3GameManagerNode.instance.playingStatu == (int)RollercoasterPlay3GameStatuType.gaming)
        {
            progress += Time.deltaTime * 2f;
            transform.position = Vector2.Lerp(starCurrentPosition, RollercoasterPlay3GameManagerNode.instance.starProgress.GetChild(0).position, progress);
            if (progress < 1)
            {
                yield return new WaitForEndOfFrame();
                StartCoroutine(StarMove());
            }
            else
            {
                gameObject.SetActive(false);            //start消失
                transform.position = starCurrentPosition;  //把收集的星星回归到初始位置便于初始化
                int starMaxNum = int.Parse(RollercoasterPlay3GameManagerNode.instance.starProgress.Find("3").FindChild("Num").GetComponent<UnityEngine.UI.Text>().text);
                RectTransform bar = RollercoasterPlay3GameManagerNode.instance.starProgress.GetChild(0).GetComponent<RectTransform>();
                // Bar width = starNum × full width / maximum, where the maximum is read from the
                // "3/Num" text. Example: 2 of 3 stars on a 300-wide bar gives 200.
                bar.sizeDelta = new Vector2(RollercoasterPlay3GameManagerNode.instance.starNum * RollercoasterPlay3GameManagerNode.instance.starProgress.GetComponent<RectTransform>().rect.width / starMaxNum, bar.rect.height);

				 
                GameObject starEmpty = RollercoasterPlay3GameManagerNode.instance.starProgress.GetChild(4).gameObject;
                starEmpty.transform.GetChild(0).GetComponent<Animation>().Play();
            }
        }
        else
        {
            Init();
        }
    }

    public void Init()
    {
        transform.position = starCurrentPosition;
        GetComponent<PolygonCollider2D>().enabled = true;
        gameObject.SetActive(true);
        // OnTriggerEnter2D sets progress back to 0 before each flight.
        progress = 1;
    }
}
