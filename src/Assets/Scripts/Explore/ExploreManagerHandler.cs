using UnityEngine;

/// <summary>
/// 用来创建具体的ExploreManager
/// </summary>
public class ExploreManagerHandler : MonoBehaviour
{
    public enum ExploreManagerType
    {
        Teaching,
        Free,
        Challenge,
        ShowOther
    }

    /// <summary>
    /// Assigned only in Start, so this stays null until this component's Start has run; callers
    /// reaching it earlier get null.
    /// </summary>
    public static ExploreManagerHandler Instance;

    /// <summary>
    /// 当前的ExploreManager对象
    /// </summary>
    public ExploreManager m_ExploreManager;

    void Start()
    {
        Instance = this;
    }

    /// <summary>
    /// 创建具体的ExploreManager
    /// </summary>
    /// <param name="type"></param>
    public ExploreManager CreateExploreManager(ExploreManagerType type)
    {
        // Each call makes a new GameObject and does not remove the previous manager, so call
        // DeleteExploreManager first or the old object stays in the scene.
        GameObject obj = new GameObject();
        obj.name = "ExploreManager";
        switch (type)
        {
            case ExploreManagerType.Challenge:
                m_ExploreManager = obj.AddComponent<ExploreChallengeManager>();
                break;
            case ExploreManagerType.Free:
                m_ExploreManager = obj.AddComponent<ExploreFreeManager>();
                break;
            case ExploreManagerType.ShowOther:
                m_ExploreManager = obj.AddComponent<ExploreShowOtherManager>();
                break;
            case ExploreManagerType.Teaching:
                m_ExploreManager = obj.AddComponent<ExploreTeachManager>();
                break;
            // An unlisted type leaves m_ExploreManager unchanged, so the previous manager is
            // returned while the new empty object remains.
            default:
                break;
        }
        return m_ExploreManager;   
    }

    /// <summary>
    /// 删除ExploreManager
    /// </summary>
    public void DeleteExploreManager()
    {
        // Destroys the whole holder object, not only the component.
        if (m_ExploreManager != null)
            Destroy(m_ExploreManager.gameObject);
    }
}
