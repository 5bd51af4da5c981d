/*
 * Keeps the module page as a static instance, set in Awake and cleared in OnDestroy, and
 * coordinates its title, other and get-ready nodes. Open hides the get-ready node, shows the UI
 * when ModuleInfo.isOpenedApplication is set and plays the Hall music. Each state method pairs a
 * title-node change with sliding the bottom buttons out or in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Miroza.UI;

public class ModulePage : Page
{
    private static ModulePage _instance;
    public static ModulePage Instance
    {
        get
        {
            return _instance;
        }
    }
    private ModulePage() { }
    public static Vector3 HideObjectPosition = new Vector3(10000, 10000, 10000);
    [HideInInspector]
    public ModuleTitleNode ModuleTitleNode;
    [HideInInspector]
    public ModuleOtherNode ModuleOtherNode;
    [HideInInspector]
    public ModuleGetReadyNode ModuleGetReadyNode;
    void OnDestroy()
    {
        _instance = null;
    }

    void Awake()
    {
        _instance = this;
        // Runs in Awake so the node references exist before Open or the state methods use them.
        InitReference();
    }


    IEnumerator Start()
    {
        // Waits one frame before activating the object.
        yield return null;

        gameObject.SetActive(true);
    }

    public override void Open()
    {
        base.Open();
        ModuleGetReadyNode.Close(false);
        if (ModuleInfo.isOpenedApplication)
        {
            ShowUI();
        }
        AudioManager.Instance.PlayMusic("Hall");
    }

    void InitReference()
    {
        ModuleTitleNode = transform.FindChild("ModuleTitleNode").GetComponent<ModuleTitleNode>();
        ModuleOtherNode = transform.FindChild("ModuleOtherNode").GetComponent<ModuleOtherNode>();
        ModuleGetReadyNode = transform.FindChild("ModuleGetReadyNode").GetComponent<ModuleGetReadyNode>();
    }


    public void ShowUI()
    {
        ModuleTitleNode.EnterScreen();
        ModuleTitleNode.Refresh();
        ModuleOtherNode.EnterScreen();
    }

    public void HideUI()
    {
        ModuleTitleNode.ExitScreen();
        ModuleOtherNode.ExitScreen();
    }

    [ContextMenu("FocusingState")]
    public void FocusingState()
    {
        ModuleTitleNode.FocusingState();
        ModuleOtherNode.ExitScreen();
    }
    [ContextMenu("OverallState")]
    public void OverallState()
    {
        ModuleTitleNode.OverallState();
        ModuleOtherNode.EnterScreen();
    }
}
