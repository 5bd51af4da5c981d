/*
 * Describes one rail piece and places it on the track. Init derives a curve radius and centripetal
 * direction from the piece type, moves the piece onto the previous piece's end transform, reads
 * its world-space path nodes, picks the end the next piece attaches to, and registers its child
 * pillars. With reverse set, the piece attaches by its EndPoint and is run backward, so its nodes
 * and end are flipped.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 配置的单个轨道种类
/// </summary>
public class ExploreComponent : MonoBehaviour
{
	/// <summary>
	/// 方块的类型
	/// </summary>
	public enum ComponentType
	{
		Straight_Line = 0,// 直道
		Big_Left_Turn,
		Small_Left_Turn,//弯道
		Big_Right_Turn,
		Small_Right_Turn,//弯道
		Big_Up_Hill,//上坡
		Small_Up_Hill,
		Big_Down_Hill,//下坡
		Small_Down_Hill,
		Big_Horizontal_Helix,//水平旋转
		Middle_Horizontal_Helix,
		Small_Horizontal_Helix,
		Big_Vertical_Helix,//垂直旋转
		Middle_Vertical_Helix,
		Small_Vertical_Helix,
		Big_Power_Up_Hill,//大喷泉上坡
		Small_Power_Up_Hill,//小喷泉上坡
		Resistance,//阻力
		EndRail,//终点轨道
	}

	public bool Editing = false;

	public bool PointToCenter = false;
	public Vector3 DefaultUpDirection;

	public ComponentType m_Type;
	public ComponentType Type
	{
		get{ return m_Type; }
		set{ m_Type = value; }
	}

	public int NodeNumber;

	/// <summary>
	/// 方块移动的路径点列表
	/// </summary>
	private List<PathNode> m_PathNodeList = new List<PathNode> ();
	public List<PathNode> PathNodeList {
		get {
			return m_PathNodeList;
		}
	}

	/// <summary>
	/// 终点位置
	/// </summary>
	private Transform m_EndPoint;
	public Transform EndPoint
	{
		get{ return m_EndPoint; }
		set{ m_EndPoint = value; }
	}

	/// <summary>
	/// 部件运动轨迹的半径
	/// </summary>
	private float m_R;
	public float R
	{
		get{ return m_R; }
	}

	/// <summary>
	/// 车体的公转方向
	/// </summary>
	private FCentripetalDirection m_FCentripetal;
	public FCentripetalDirection FCentripetal
	{
		get{ return m_FCentripetal; }
	}

	/// <summary>
	/// 车体的公转方向
	/// </summary>
	public enum FCentripetalDirection
	{
		None = 0,
		UP,
		Right,
		Down,
		Left
	}

	/// <summary>
	/// 轨道运动路径点
	/// </summary>
	public struct PathNode
	{
		public Vector3 Position;
		public Vector3 UpDirection;
	}

	private int m_LevelID;
	public int LevelID{
		get{ return m_LevelID; }
		set{ m_LevelID = value; }
	}

	/// <summary>
	/// Keep this order: path nodes and pillars read world positions, so they are taken only after
	/// SetPosition has moved the piece. EndRail has no case and keeps whatever radius and direction
	/// it had, which are zero and None on a fresh piece.
	/// </summary>
	public void Init(Transform comPosition, int levelID, bool reverse = false)
	{
		m_LevelID = levelID;
		// Turns and hills use radius 10 for big pieces and 5 for small ones, and helices use 8, 4
		// and 2; for example, Small_Left_Turn gives R = 5 and Left.
		switch (m_Type) {
		case ComponentType.Straight_Line:
		case ComponentType.Big_Power_Up_Hill:
		case ComponentType.Small_Power_Up_Hill:
		case ComponentType.Resistance:
			{
				m_R = 0;
				m_FCentripetal = FCentripetalDirection.None;
			}
			break;
		case ComponentType.Big_Down_Hill:
			{
				m_R = 10.0f;
				m_FCentripetal = FCentripetalDirection.Down;
			}
			break;
		case ComponentType.Small_Down_Hill:
			{
				m_R = 5.0f;
				m_FCentripetal = FCentripetalDirection.Down;
			}
			break;
		case ComponentType.Big_Up_Hill:
			{
				m_R = 10.0f;
				m_FCentripetal = FCentripetalDirection.UP;
			}
			break;
		case ComponentType.Small_Up_Hill:
			{
				m_R = 5.0f;
				m_FCentripetal = FCentripetalDirection.UP;
			}
			break;
		case ComponentType.Big_Left_Turn:
			{
				m_R = 10.0f;
				m_FCentripetal = FCentripetalDirection.Left;
			}
			break;
		case ComponentType.Small_Left_Turn:
			{
				m_R = 5.0f;
				m_FCentripetal = FCentripetalDirection.Left;
			}
			break;
		case ComponentType.Big_Right_Turn:
			{
				m_R = 10.0f;
				m_FCentripetal = FCentripetalDirection.Right;
			}
			break;
		case ComponentType.Small_Right_Turn:
			{
				m_R = 5.0f;
				m_FCentripetal = FCentripetalDirection.Right;
			}
			break;
		case ComponentType.Big_Horizontal_Helix:
			{
				m_R = 8.0f;
				m_FCentripetal = FCentripetalDirection.Right;
			}
			break;
		case ComponentType.Middle_Horizontal_Helix:
			{
				m_R = 4.0f;
				m_FCentripetal = FCentripetalDirection.Right;
			}
			break;
		case ComponentType.Small_Horizontal_Helix:
			{
				m_R = 2.0f;
				m_FCentripetal = FCentripetalDirection.Right;
			}
			break;
		case ComponentType.Big_Vertical_Helix:
			{
				m_R = 8.0f;
				m_FCentripetal = FCentripetalDirection.UP;
			}
			break;
		case ComponentType.Middle_Vertical_Helix:
			{
				m_R  = 4.0f;
				m_FCentripetal = FCentripetalDirection.UP;
			}
			break;
		case ComponentType.Small_Vertical_Helix:
			{
				m_R = 2.0f;
				m_FCentripetal = FCentripetalDirection.UP;
			}
			break;
		}
		SetPosition (comPosition,reverse);
		GetAllPathNode (reverse);
		// A reversed piece is run backward, so its StartPoint becomes the exit where the next
		// piece attaches.
		if (reverse) {
			m_EndPoint = transform.Find ("StartPoint");
		} else {
			m_EndPoint = transform.Find ("EndPoint");	
		}

		SetPillars ();
	}

	private List<GameObject> m_Pillars = new List<GameObject>();
	public List<GameObject> Pillars
	{
		get{ return m_Pillars; }
	}
	/// <summary>
	/// Each ExploreEndPosSetting child is initialised with its world position, its yaw and this
	/// piece, then kept in m_Pillars; clearing first stops a repeat call from listing pillars
	/// twice.
	/// </summary>
	private void SetPillars()
	{
		m_Pillars.Clear ();
		ExploreEndPosSetting[] endPoss = GetComponentsInChildren<ExploreEndPosSetting>();
		if (endPoss.Length > 0) {
			foreach (ExploreEndPosSetting endPos in endPoss) {
				endPos.Init (endPos.transform.position,endPos.transform.eulerAngles.y,this);
				m_Pillars.Add(endPos.gameObject);
			}
		}
	}

	/// <summary>
	/// Only pillars listed by this piece are removed and destroyed; a repeat call for the same
	/// pillar finds nothing and does nothing.
	/// </summary>
	public void PillarTrigger(ExploreEndPosSetting endPos)
	{
		if (m_Pillars.Contains (endPos.gameObject)) {
			m_Pillars.Remove (endPos.gameObject);
			Destroy (endPos.gameObject);
		}
	}

	/// <summary>
	/// 获得路径点
	/// </summary>
	private void GetAllPathNode(bool reverse)
	{
		// Node order follows the child order under PathRoot; if PathRoot is missing, Find returns
		// null and the loop throws.
		Transform node = transform.Find ("PathRoot");
		PathNodeList.Clear ();
		foreach (Transform child in node) {
			PathNode pNode;
			pNode = new PathNode ();
			pNode.Position = child.position;
			pNode.UpDirection = child.up;
			PathNodeList.Add (pNode);
		}
		if (reverse) {
			// Reversing puts the node that sat at EndPoint first, matching the reversed attach
			// point.
			PathNodeList.Reverse();
		}
	}

	/// <summary>
	/// 根据前一个方块的终点位置设置当前的部件
	/// </summary>
	private void SetPosition(Transform comPosition,bool reverse = false)
	{
		if (reverse) {
			// Wraps the piece in a new parent posed at its EndPoint, so moving and turning that
			// parent pivots the piece about its end; the EndPoint lands on comPosition, and the
			// piece stays a child of the new parent.
			GameObject tempParent = new GameObject ();
            tempParent.name = transform.name;
			GameObject endPoint = transform.FindChild ("EndPoint").gameObject;
			tempParent.transform.position = endPoint.transform.position;
            tempParent.transform.rotation = endPoint.transform.rotation;
            transform.SetParent (tempParent.transform);
			tempParent.transform.position = comPosition.position;
			tempParent.transform.rotation = ExploreUtils.CheckLookRotation(-comPosition.forward,comPosition.up,tempParent.transform.rotation);
		} else
        {
            transform.position = comPosition.position;
			// The piece is aimed along the reverse of comPosition's forward, with comPosition's up
			// as reference, through ExploreUtils.CheckLookRotation.
			transform.rotation = ExploreUtils.CheckLookRotation(-comPosition.forward,comPosition.up,transform.rotation);
		}
	}
}
