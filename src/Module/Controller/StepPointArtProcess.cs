/*
 * Applies art to step points whenever ModuleController raises SetExtraArtCallback: Awake
 * subscribes and fills two type-to-material maps from ModuleDataBase.Instance, and OnDestroy
 * unsubscribes. Explore, Start and Box points get fixed materials on specific child or sibling
 * renderers whatever their state. Every other type is styled by its StepPointState, which also
 * decides whether a pass-unfinished star sits over the point. Those stars live in
 * ModuleController.Instance.GetStarGameObjects keyed by step id, a dictionary shared with the
 * controller, so creation and removal here must keep it matched to the objects in the scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class StepPointArtProcess : MonoBehaviour
{
    /// <summary>
    /// Body material per step point type, and the only map with Play and Explore entries.
    /// </summary>
    Dictionary<StepPointType, Material> m_MatMap = new Dictionary<StepPointType, Material>();

    /// <summary>
    /// Holds Materials despite its name and has no Play or Explore key; Play textures come from the
    /// PlayTexture array, indexed by the item's belong value.
    /// </summary>
    Dictionary<StepPointType, Material> m_TextureMap = new Dictionary<StepPointType, Material>();

    void Awake()
    {
        // Subscribing here and unsubscribing in OnDestroy keeps the controller's event from
        // calling into a destroyed component.
        ModuleController.SetExtraArtCallback += CustomPlaySetArtPresent;
        // Both maps read ModuleDataBase.Instance, so that instance must already exist when this
        // Awake runs.
        m_MatMap = new Dictionary<StepPointType, Material>
        {
            {StepPointType.Play,ModuleDataBase.Instance.PlayMaterial },
            {StepPointType.Empty,ModuleDataBase.Instance.EmptyMaterial },
            {StepPointType.Start,ModuleDataBase.Instance.StartMaterial },
            {StepPointType.Explore,ModuleDataBase.Instance.ExploreMaterial },
            {StepPointType.Class,ModuleDataBase.Instance.ClassMaterial },
            {StepPointType.Wiki,ModuleDataBase.Instance.WikiMaterial },
            {StepPointType.Test,ModuleDataBase.Instance.TestMaterial },
            {StepPointType.Box,ModuleDataBase.Instance.BoxMaterial }
        };

        m_TextureMap = new Dictionary<StepPointType, Material>
        {
            {StepPointType.Empty,ModuleDataBase.Instance.EmptyTexture },
            {StepPointType.Start,ModuleDataBase.Instance.StartTexture },
            {StepPointType.Class,ModuleDataBase.Instance.ClassTexture },
            {StepPointType.Wiki,ModuleDataBase.Instance.WikiTexture },
            {StepPointType.Test,ModuleDataBase.Instance.TestTexture },
            {StepPointType.Box,ModuleDataBase.Instance.BoxTexture }
        };
    }

    void OnDestroy()
    {
        ModuleController.SetExtraArtCallback -= CustomPlaySetArtPresent;
    }

    void CustomPlaySetArtPresent(StepPointConfigItem item,StepPointState _state,Transform tran)
    {
        switch(item.stepPointType)
        {
            case StepPointType.Explore:
                // Explore ignores the state and sets the material on a renderer found by path
                // under the point's parent.
                tran.parent.FindChild("body/GSC_appKuai01").GetComponent<MeshRenderer>().material = m_MatMap[item.stepPointType];
                break;
            case StepPointType.Start:
                tran.GetComponent<MeshRenderer>().material = m_MatMap[item.stepPointType];
                // For Start the point itself takes the body material, while its Texture renderer
                // is a sibling under the parent rather than a child as for Box.
                tran.parent.FindChild("Texture").GetComponent<MeshRenderer>().material = m_TextureMap[item.stepPointType];
                break;
            case StepPointType.Box:
                tran.FindChild("body").GetComponent<MeshRenderer>().material = m_MatMap[item.stepPointType];
                tran.FindChild("Texture").GetComponent<MeshRenderer>().material = m_TextureMap[item.stepPointType];
                break;
            default:
                // Star pass: Unpass, Ready and Finish remove any star, and Pass adds one unless
                // the point is Empty; any other state leaves the star as it is.
                switch (_state)
                {
                    case StepPointState.Unpass:
                    case StepPointState.Ready:
                    case StepPointState.Finish:
                        RefreshPassUnfinishStar(item.id, false, 1);
                        break;
                    case StepPointState.Pass:
                        if (!item.stepPointType.Equals(StepPointType.Empty))
                        {
                            RefreshPassUnfinishStar(item.id, true, 1);
                        }
                        break;
                }

                switch (_state)
                {
                    // Unpass leaves the Texture renderer of an Empty point unchanged but draws
                    // every other type as a generic Play body with the unpass texture, and it
                    // hides all three BlackStar children.
                    case StepPointState.Unpass:
                        if (!item.stepPointType.Equals(StepPointType.Empty))
                        {
                            tran.FindChild("body").GetComponent<MeshRenderer>().material = ModuleDataBase.Instance.PlayMaterial;
                            tran.FindChild("Texture").GetComponent<MeshRenderer>().material = ModuleDataBase.Instance.UnpassTexture;
                        }
                        else
                        {
                            tran.FindChild("body").GetComponent<MeshRenderer>().material = ModuleDataBase.Instance.EmptyMaterial;
                        }
                        tran.FindChild("BlackStar0").gameObject.SetActive(false);
                        tran.FindChild("BlackStar1").gameObject.SetActive(false);
                        tran.FindChild("BlackStar2").gameObject.SetActive(false);
                        break;
                    case StepPointState.Pass:
                    case StepPointState.Ready:
                    case StepPointState.Finish:
                        if (item.stepPointType == StepPointType.Play)
                        {
                            tran.FindChild("body").GetComponent<MeshRenderer>().material = m_MatMap[item.stepPointType];
                            // belong is 1-based here: belong 1 reads PlayTexture[0] and belong 3
                            // reads PlayTexture[2].
                            tran.FindChild("Texture").GetComponent<MeshRenderer>().material = ModuleDataBase.Instance.PlayTexture[(item.belong - 1)];
                        }
                        else
                        {
                            tran.FindChild("body").GetComponent<MeshRenderer>().material = m_MatMap[item.stepPointType];
                            // Empty, Class, Wiki and Test have entries in both maps; a type
                            // missing from either map throws KeyNotFoundException here.
                            tran.FindChild("Texture").GetComponent<MeshRenderer>().material = m_TextureMap[item.stepPointType];
                        }
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// Keeps at most one star per step: showing is skipped if a star exists and hiding is skipped
    /// if none does, so repeating a call with the same arguments changes nothing. GetStepTrans must
    /// hold the step id when a star is created.
    /// </summary>
    public void RefreshPassUnfinishStar(int step,bool isShow,float scale = 1)
    {
        if(isShow)
        {
            if(!ModuleController.Instance.GetStarGameObjects.ContainsKey(step))
            {
                GameObject star = GameObject.Instantiate(ModuleDataBase.Instance.PassUnfinishStar, ModuleController.Instance.GetStepTrans[step].position, Quaternion.identity);
                // Lifts the star 0.8 world units above the step's position.
                star.transform.position += new Vector3(0, 0.8f, 0);
                ModuleController.Instance.GetStarGameObjects.Add(step, star);
            }
        }
        else
        {
            if(ModuleController.Instance.GetStarGameObjects.ContainsKey(step))
            {
                // Destroy comes before Remove so the dictionary never keeps a reference to a
                // destroyed star.
                GameObject.Destroy(ModuleController.Instance.GetStarGameObjects[step]);
                ModuleController.Instance.GetStarGameObjects.Remove(step);
            }
        }

    }
}
