// Plain stand-in of the sign-in service's panel: "UIRoot/LoginPanel" takes a phone number in "Phone" and stores it in
// PlayerInfo on "Confirm". No account server is asked.
using Miroza.SaveData;
using Miroza.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds its own hidden panel under the UI root on first use, with a Phone input and a Confirm
/// button; Confirm stores and saves the number, then hides the panel.
/// </summary>
public class LoginPanel : MonoBehaviour
{
    static LoginPanel s_Instance;

    public static LoginPanel Instance
    {
        get
        {
            if (s_Instance == null)
            {
                GameObject panel = new GameObject("LoginPanel");
                panel.transform.SetParent(PageManager.Instance.transform, false);
                s_Instance = panel.AddComponent<LoginPanel>();
                GameObject phone = new GameObject("Phone");
                phone.transform.SetParent(panel.transform, false);
                phone.AddComponent<InputField>();
                GameObject confirm = new GameObject("Confirm");
                confirm.transform.SetParent(panel.transform, false);
                confirm.AddComponent<Image>();
                confirm.AddComponent<Button>().onClick.AddListener(s_Instance.Confirm);
                panel.SetActive(false);
            }
            return s_Instance;
        }
    }

    public void show()
    {
        transform.SetAsLastSibling();
        transform.Find("Phone").GetComponent<InputField>().text = PlayerInfo.Instance.LoginPhone;
        gameObject.SetActive(true);
    }

    void Confirm()
    {
        PlayerInfo.Instance.LoginPhone = transform.Find("Phone").GetComponent<InputField>().text;
        SaveDataUtils.Save<PlayerInfo>();
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        if (s_Instance == this)
            s_Instance = null;
    }
}
