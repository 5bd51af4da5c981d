/*
 * Extends the UI Button to raise onPointerDown and onPointerUp after the base handling, so a
 * listener can act while the button is held.
 */
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 按下/抬起事件的按钮（加速按钮）
/// </summary>
public class ExploreUIEvents : Button
{
	public UnityEvent onPointerDown = new UnityEvent();
	public UnityEvent onPointerUp = new UnityEvent();

	public override void OnPointerDown(PointerEventData eventData)
	{
		base.OnPointerDown(eventData);
		onPointerDown.Invoke();
	}

	public override void OnPointerUp(PointerEventData eventData)
	{
		base.OnPointerUp(eventData);
		onPointerUp.Invoke();
	}
}
