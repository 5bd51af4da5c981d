/*
 * Turns camera rotation off while the scroll bar is pressed or dragged, and back on at pointer up
 * or drag end, so moving the bar doesn't turn the camera.
 */
using UnityEngine;
using Miroza;
using UnityEngine.EventSystems;

public class ExploreScrollBarEvent : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IEndDragHandler
{
	public void OnPointerDown(PointerEventData data)
	{
		ExploreManager.Instance.CameraControl.SetCouldRotate(false);
	}

	public void OnPointerUp(PointerEventData data)
	{
		ExploreManager.Instance.CameraControl.SetCouldRotate(true);
	}

	public void OnBeginDrag(PointerEventData data)
	{
		ExploreManager.Instance.CameraControl.SetCouldRotate(false);
	}

	public void OnEndDrag(PointerEventData data)
	{
		ExploreManager.Instance.CameraControl.SetCouldRotate(true);
	}
}
