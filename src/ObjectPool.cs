/*
 * Preallocates a fixed number of inactive prefab instances under a parent and hands them out with
 * a round-robin scan that starts just after the last one given.
 */
using UnityEngine;
using System.Collections.Generic;
public class ObjectPool : MonoBehaviour {
	private List<GameObject> objs;
	private int avIndex;
	private GameObject prefab;
	private int max;
	public void Init(GameObject prefab, int max, Transform parentTf)
	{
		this.max = max;
		this.objs = new List<GameObject>();
		for(int i = 0; i < max; i++) {
			GameObject obj = Instantiate(prefab) as GameObject;
			obj.transform.parent = parentTf;
			obj.SetActive(false);
			this.objs.Add(obj);
		}
		avIndex = 0;
	}
	public GameObject Create()
	{
		GameObject target = null;
		for(int i = 0; i < max; i++) {
			// avIndex can reach max, but the modulo wraps the scan back to 0.
			int index = (i + avIndex) % max;
			if(!objs[index].activeSelf) {
				target = objs[index];
				avIndex = index + 1;
				break;
			}
		}
		// Create does not activate the object; until the caller does, the same instance comes back
		// again. Returns null when every instance is active.
		return target;
	}
	public void CleanUp()
	{
		objs.Clear();
		avIndex = 0;
	}
}
