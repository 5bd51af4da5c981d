/*
 * Erases Play3 tracks: in the eraser status, a track the pointer enters is deleted unless it is a
 * preset one. Deletion is chosen by tag. Round tracks and props are destroyed, and their count in
 * the prop bar rises by one. Ordinary tracks also take neighbouring supplement tracks with them,
 * and when one is removed from the middle of a chain, the following pieces move into a new real
 * track group. DestroyOrbitalAndBracket keeps RollercoasterPlay3Orbital's track and bracket lists
 * in step with what is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RollercoasterPlay3Eraser : MonoBehaviour 
{
	void Start () 
	{
        UGUIEventListener.Get(gameObject).onEnter = (go) =>
        {
            if (RollercoasterPlay3GameManagerNode.instance.playingStatu == (int)RollercoasterPlay3GameStatuType.eraser &&
                transform.parent != RollercoasterPlay3Orbital.instance.presetOrbitalListGb)
            {
                DeleteAnyTypeOrbital(gameObject);
            }
        };
	}

    //删除任何类型的轨道
    public static void DeleteAnyTypeOrbital(GameObject orbital)
    {
        // Tags other than these three are ignored.
        if (orbital.tag == "Play3_roundOrbital")
        {
           DeleteProp(true, orbital);
        }
        else if (orbital.tag == "Play3_prop")
        {
            DeleteProp(false, orbital);
        }
        else if (orbital.tag == "Play3_ordinaryOrbital")
        {
            DeleteOrdinaryOrbital(orbital);
        }
    }

    //删除道具
    private static void DeleteProp(bool isRoundOrbital, GameObject orbital)
    {
        if (isRoundOrbital)
        {
            Destroy(orbital);
        }
        else
        {
            DestroyOrbitalAndBracket(orbital);
        }
        // Destroy is deferred to the end of the frame, so the name can still be read here; its
        // part before the first '_' names the prop bar entry, whose count text rises by one, from
        // "2" to "3" for example.
        var levelBar = RollercoasterPlay3GameManagerNode.instance.propBar.Find(orbital.name.Substring(0, orbital.name.IndexOf("_")));
        var number = levelBar.GetComponent<RollercoasterPlay3Prop>().number;
        number.text = (int.Parse(number.text) + 1).ToString();
    }

    //删除平行轨道(如果是两条平行轨道，两条一起删)
    public static void DeleteOrdinaryOrbital(GameObject orbital)
    {
        var siblingIndex = orbital.transform.GetSiblingIndex();
        int count = 0;
        var parent = orbital.transform.parent;
        Transform childBefore = null;
        Transform childAfterOne = null;
        Transform childAfterTwo = null;
        if (siblingIndex > 0)
        {
            childBefore = parent.GetChild(siblingIndex - 1);
        }
        if (siblingIndex < parent.childCount - 1)
        {
            childAfterOne = parent.GetChild(siblingIndex + 1);
        }
        if (siblingIndex < parent.childCount - 2)
        {
            childAfterTwo = parent.GetChild(siblingIndex + 2);
        }
        // count is the number of neighbours present on either side; a value of 2 means the track
        // sat inside a chain.
        if (childBefore != null)
        {
            if (childBefore.tag == "Play3_supplementOrbital")
            {
                DestroyOrbitalAndBracket(childBefore.gameObject);
            }
            count ++;
        }
        if (childAfterOne != null)
        {
            if (childAfterOne.tag == "Play3_supplementOrbital")
            {
                DestroyOrbitalAndBracket(childAfterOne.gameObject);
                // When a supplement comes next, the pieces to move start two slots on, past that
                // supplement, whose Destroy has not yet taken effect; otherwise they start one
                // slot on.
                if (childAfterTwo != null)
                {
                    siblingIndex += 2;
                }
            }
            else
            {
                siblingIndex ++;
            }
            count ++;
        }
        // Example: with children A, S1, X, S2, B, where S1 and S2 are supplements and X at index 2
        // is erased, both supplements are destroyed, the move starts at index 4, and B goes to a
        // new group from CreateRealOrbitalGroup.
        if (count == 2)
        {
            var RealOrbitalParent = RollercoasterPlay3Orbital.instance.CreateRealOrbitalGroup(RollercoasterPlay3Orbital.instance.realOrbitalListGb);
            List<Transform> afterObjList = new List<Transform>();
            for (int i = siblingIndex; i < parent.childCount; i++)
            {
                afterObjList.Add(parent.GetChild(i));
            }
            foreach (Transform childAfter in afterObjList)
            {
                childAfter.SetParent(RealOrbitalParent);
            }
        }
        DestroyOrbitalAndBracket(orbital);
    }

    //销毁轨道和对应的连接点
    private static void DestroyOrbitalAndBracket(GameObject go)
    {
        // Any bracket whose name contains the track's name is treated as attached to it; because
        // Destroy is deferred, this loop over the children is not disturbed.
        foreach (Transform bracket in RollercoasterPlay3Orbital.instance.bracketListGb)
        {
            if (bracket.name.IndexOf(go.name) >= 0)
            {
                RollercoasterPlay3Orbital.instance.allBracketList.Remove(bracket.gameObject);
                Destroy(bracket.gameObject);
            }
        }
        RollercoasterPlay3Orbital.instance.allRealOrbitalList.Remove(go);
        Destroy(go);
    }

    /// <summary>
    /// End point of a track: its position plus the GetNormalized direction times its RectTransform
    /// width.
    /// </summary>
    public static Vector2 GetOrbitalEndPoint(Transform orbital)
    {
        return RollercoasterPlay3Orbital.GetNormalized(orbital.localEulerAngles.z) *
            orbital.GetComponent<RectTransform>().rect.width + (Vector2)orbital.position;
    }

    //给list类型添加误差
    static bool AdsorbListContains(List<Vector2> lv2, Vector2 v2)
    {
        // Checks for an exact match first, then for any point within 1 unit (squared distance
        // under 1); (0.6,0.7) is within reach of (0,0) at a squared distance of 0.85.
        if (lv2.Contains(v2))
        {
            return true;
        }
        foreach (var lv in lv2)
        {
            if ((lv - v2).sqrMagnitude < 1)
            {
                return true;
            }
        }
        return false;
    }
}
