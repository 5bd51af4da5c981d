using UnityEngine;

public class ModuleStart : MonoBehaviour {

	// Use this for initialization
	void Start () {
        Instantiate(ResourceLoadUtils.Load<GameObject>("Module/Module"));
	}
}
