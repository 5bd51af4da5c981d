/*
 * Tutorial step for drawing track from the start point toward the end point. Init switches to edit
 * mode and creates a finger. It then runs two coroutines on the finger's TutorialMove component,
 * so destroying that component in Cancel stops both. One coroutine animates the finger once. The
 * other checks on every touch release whether enough track has been drawn, and if so it shows the
 * Go button and lets the step finish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Miroza.Tutorial;
using Miroza.UI;

public class Play3FingerMoveTutorialEvent : TutorialEvent
{
    private Vector2 _startPoint = default(Vector2);
    private Vector2 _targetPoint = default(Vector2);
    private int minOrbitalWidth = 15;
    private TutorialMove _tutorialMove;
    private List<GameObject> allOrbitals;
    private RollercoasterPlay3GameManagerNode nodeInstance;
    private GameObject finger;

    public override void Init(TutorialManager manager, System.Action<TutorialEvent> shootEvent)
    {
        base.Init(manager, shootEvent);
        if (PageManager.Instance.CurrentPage != null)
        {
            nodeInstance = (RollercoasterPlay3GameManagerNode)PageManager.Instance.CurrentPage.GetNode(System.Type.GetType("RollercoasterPlay3GameManagerNode"));
            if (nodeInstance)
            {
                nodeInstance.playingStatu = GameState.edit;
                RectTransform startPointTf = nodeInstance.gameStartPoint.transform.GetChild(0) as RectTransform;
                RectTransform endPointTf = nodeInstance.gameEndPoint.transform.GetChild(0) as RectTransform;
                if (startPointTf && endPointTf)
                {
                    if (!finger)
                    {
                        finger = Object.Instantiate(ResourceLoadUtils.Load<GameObject>("UI/Tutorial/ImageMove/Finger"));
                    }
                    finger.transform.SetParent(TutorialUIManager.Instance.SwitchTransform);
                    _tutorialMove = finger.AddComponent<Miroza.Tutorial.TutorialMove>();
                    _tutorialMove.Event = this;
                    _tutorialMove.StartCoroutine(RefreshFinger(startPointTf, endPointTf));
                    _tutorialMove.StartCoroutine(Update());
                }
                else
                {
                    LogManager.LogWarning("Warning!");
                }
            }
        }
    }

    IEnumerator RefreshFinger(RectTransform startPointTf, RectTransform endPointTf)
    {
        // Positions are read one frame after Init rather than during it.
        yield return null;
        _startPoint = startPointTf.position;
        // The target is the end point's left edge: its centre minus half its width, scaled by the
        // tutorial UI. Example: width 100 at scale 0.5 gives 25 units left of centre.
        _targetPoint = (Vector2)endPointTf.position + Vector2.left * endPointTf.rect.width * 0.5f * TutorialUIManager.Instance.transform.localScale.x;
        finger.transform.position = _startPoint;
        TutorialUIManager.Instance.GameObjectMove(finger, _startPoint, _targetPoint, .4f, false);
    }

    IEnumerator Update()
    {
        if (_tutorialMove)
        {
            yield return null;
            if (InputUtils.OnReleased())
            {
                allOrbitals = nodeInstance.transform.GetChild(0).GetComponent<RollercoasterPlay3Orbital>().allRealOrbitalList;
                float totalOrbitalWidth = 0f;
                foreach (GameObject item in allOrbitals)
                {
                    // Dividing by the page scale gives the width in unscaled units. Example:
                    // orbitals 10 and 8 wide at scale 1 total 18, which passes the 15 minimum.
                    totalOrbitalWidth += item.GetComponent<RectTransform>().rect.width / PageManager.Instance.transform.localScale.x;
                }
                if (totalOrbitalWidth >= minOrbitalWidth)
                {
                    _tutorialMove.canShoot = true;
                    nodeInstance.btnGo.SetActive(true);
                    // The state is set to 6 here, not to a named GameState value.
                    nodeInstance.playingStatu = 6;
                }
            }
            // The check runs again on the next frame, and stops once _tutorialMove is gone.
            _tutorialMove.StartCoroutine(Update());
        }
    }

    public override void Cancel()
    {
        if (_tutorialMove)
        {
            Object.Destroy(_tutorialMove);
        }
        if (finger)
        {
            Object.Destroy(finger);
        }
    }
}
