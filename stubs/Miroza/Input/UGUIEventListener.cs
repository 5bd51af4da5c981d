// Working replacement of the maker's UGUIEventListener (global namespace): forwards a UI object's pointer events to
// delegates; part of the replacement of the Miroza framework, written from the game's callers.
using UnityEngine;
using UnityEngine.EventSystems;

public class UGUIEventListener : MonoBehaviour,
    IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler,
    IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public delegate void VoidDelegate(GameObject go);

    public VoidDelegate onClick;
    public VoidDelegate onDown;
    public VoidDelegate onUp;
    public VoidDelegate onEnter;
    public VoidDelegate onDragStart;
    public VoidDelegate onDrag;
    public VoidDelegate onDragEnd;

    /// <summary>The object's listener, added the first time.</summary>
    public static UGUIEventListener Get(GameObject go)
    {
        UGUIEventListener listener = go.GetComponent<UGUIEventListener>();
        if (listener == null)
            listener = go.AddComponent<UGUIEventListener>();
        return listener;
    }

    static void Raise(VoidDelegate handler, GameObject go)
    {
        if (handler != null)
            handler(go);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Raise(onClick, gameObject);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Raise(onDown, gameObject);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Raise(onUp, gameObject);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        Raise(onEnter, gameObject);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        Raise(onDragStart, gameObject);
    }

    public void OnDrag(PointerEventData eventData)
    {
        Raise(onDrag, gameObject);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        Raise(onDragEnd, gameObject);
    }
}
