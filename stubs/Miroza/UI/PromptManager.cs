// Working replacement of the maker's prompts: a message box ("PromptManager/MessageBox" with Text, Yes and No buttons)
// and a floating tip ("PromptManager/FloatingTip", gone after two seconds). Written from the game's callers.
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PromptManager : MonoBehaviour
{
    public enum Type
    {
        CheckTip,
        FloatingTip
    }

    // The callers compare the answer under several names: the first four are one answer, the last two the other.
    public enum Result
    {
        OK = 0,
        Ok = 0,
        Yes = 0,
        Confirm = 0,
        Cancel = 1,
        No = 1
    }

    static PromptManager s_Instance;

    public static PromptManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                GameObject root = new GameObject("PromptManager");
                root.AddComponent<Canvas>();
                s_Instance = root.AddComponent<PromptManager>();
                DontDestroyOnLoad(root);
            }
            return s_Instance;
        }
    }

    /// <summary>The last message shown, for the log.</summary>
    public string LastMessage { get; private set; }

    public void MessageBox(Type type, string message, Action<Result> callback = null)
    {
        LastMessage = message;
        Debug.Log("Prompt " + type + ": " + message);
        if (type == Type.FloatingTip)
        {
            GameObject tip = NewChild("FloatingTip", transform);
            NewChild("Text", tip.transform).AddComponent<Text>().text = message;
            StartCoroutine(RemoveTip(tip, callback));
            return;
        }
        GameObject box = NewChild("MessageBox", transform);
        NewChild("Text", box.transform).AddComponent<Text>().text = message;
        AddButton(box, "Yes", Result.Yes, callback);
        AddButton(box, "No", Result.No, callback);
    }

    static GameObject NewChild(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }

    static void AddButton(GameObject box, string name, Result result, Action<Result> callback)
    {
        GameObject go = NewChild(name, box.transform);
        go.AddComponent<Image>();
        go.AddComponent<Button>().onClick.AddListener(() =>
        {
            DestroyImmediate(box);
            if (callback != null)
                callback(result);
        });
    }

    IEnumerator RemoveTip(GameObject tip, Action<Result> callback)
    {
        yield return new WaitForSecondsRealtime(2f);
        Destroy(tip);
        if (callback != null)
            callback(Result.OK);
    }

    void OnDestroy()
    {
        if (s_Instance == this)
            s_Instance = null;
    }
}
