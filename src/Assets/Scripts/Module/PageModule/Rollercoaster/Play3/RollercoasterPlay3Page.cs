/*
 * Sets up the Play3 page. Open starts the Play3 music and a coroutine that, one frame later,
 * switches the page manager's shared CanvasScaler to a 2730x2048 reference that matches fully on
 * width. One frame after that, the coroutine sizes the page to the manager's rect, sets the static
 * checkpoint id and adds the game manager node. Close puts back the 2048x1536 reference with
 * Expand mode. OpenCheckpoint skips the scaler setup and adds a new node straight away.
 */
using System.Collections;
using UnityEngine;
using Miroza.UI;

public class RollercoasterPlay3Page: Page
{
    public bool isEditor;
    public int checkpointId;

    public override void Open()
    {
        base.Open();
        StartCoroutine(OpenPlay3());
        AudioManager.Instance.PlayMusic("Play3");
    }

	private IEnumerator OpenPlay3()
	{
		yield return new WaitForEndOfFrame();
		PageManager.Instance.GetComponent<UnityEngine.UI.CanvasScaler>().referenceResolution = new Vector2(2730, 2048);
		PageManager.Instance.GetComponent<UnityEngine.UI.CanvasScaler>().screenMatchMode = UnityEngine.UI.CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
		PageManager.Instance.GetComponent<UnityEngine.UI.CanvasScaler>().matchWidthOrHeight = 0;

		// The second wait gives the new scaler values a frame to apply before the page copies the
		// manager's rect size.
		yield return new WaitForEndOfFrame();
        GetComponent<RectTransform>().sizeDelta = (PageManager.Instance.transform as RectTransform).rect.size;
		// In the editor the inspector's checkpointId is used; otherwise the level item's param
		// must be numeric text, or int.Parse throws.
		RollercoasterPlay3GameManagerNode.currentCheckpointId = isEditor ? checkpointId:int.Parse(ModuleInfo.GetLevelItem().param);
		PageManager.Instance.CurrentPage.AddNode<RollercoasterPlay3GameManagerNode>();
    }

    public override void Close()
    {
        base.Close();
        PageManager.Instance.GetComponent<UnityEngine.UI.CanvasScaler>().referenceResolution = new Vector2(2048, 1536);
        // matchWidthOrHeight keeps the 0 set on open, but Expand mode ignores it.
        PageManager.Instance.GetComponent<UnityEngine.UI.CanvasScaler>().screenMatchMode = UnityEngine.UI.CanvasScaler.ScreenMatchMode.Expand;
    }

    public static void OpenCheckpoint(int currentCheckpointId)
    {
        RollercoasterPlay3GameManagerNode.currentCheckpointId = currentCheckpointId;
        // SetAsFirstSibling moves the node to the front of its parent's child list, so it is drawn
        // under its siblings.
        PageManager.Instance.CurrentPage.AddNode<RollercoasterPlay3GameManagerNode>().transform.SetAsFirstSibling();
    }
}
