/*
 * Holds inspector-assigned assets for the module scene (camera animator, materials for each cell
 * kind, cell prefabs, a star object and the tip-ball model) and exposes one component through a
 * static accessor. Awake publishes the instance and OnDestroy clears it, so Instance is null
 * before any component has awoken.
 */
using UnityEngine;

public class ModuleDataBase : MonoBehaviour {
    private static ModuleDataBase _instance;

    [Header("动画数据自行拖入相机组件里")]
    public Animator Camera;
    [Header("Play贴图")]
    public Material[] PlayTexture;
    [Header("开始贴图")]
    public Material StartTexture;
    [Header("Box贴图")]
    public Material BoxTexture;
    [Header("Wiki贴图")]
    public Material WikiTexture;
    [Header("Test贴图")]
    public Material TestTexture;
    [Header("Empty贴图")]
    public Material EmptyTexture;
    [Header("Class贴图")]
    public Material ClassTexture;
    [Header("Unpass贴图")]
    public Material UnpassTexture;

    [Header("Class材质")]
    public Material ClassMaterial;
    [Header("Play材质")]
    public Material PlayMaterial;
    [Header("Wiki材质")]
    public Material WikiMaterial;
    [Header("Test材质")]
    public Material TestMaterial;
    [Header("Empty材质")]
    public Material EmptyMaterial;
    [Header("Start材质")]
    public Material StartMaterial;
    [Header("Explore材质")]
    public Material ExploreMaterial;
    [Header("Box材质")]
    public Material BoxMaterial;

    [Header("Box预制体")]
    public GameObject BoxCellPrefab;
    [Header("开始预制体")]
    public GameObject StartCellPrefab;
    [Header("常规预制体")]
    public GameObject RoutineCellPrefab;
    [Header("Explore预制体")]
    public GameObject ExploreCellPrefab;

    [Header("经过未完成星星")]
    public GameObject PassUnfinishStar;

    [Header("提宝模型数据")]
    public GameObject TipBall;

    public static ModuleDataBase Instance
    {
        get
        {
            return _instance;
        }
    }

    void Awake()
    {
        // Each Awake overwrites the reference, so with several copies in a scene the last one to
        // wake is the one Instance returns.
        _instance = this;
    }

    void OnDestroy()
    {
        // The clear is unconditional, so destroying any copy, not only the published one, leaves
        // Instance null.
        _instance = null;
    }
}
