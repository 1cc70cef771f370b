using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands out copies of the prefabs the scene gives it, found by the prefab's name; a copy carries
/// the prefab's name, and a copy given back is kept inactive and handed out again.
/// </summary>
public class ObjectPool : MonoBehaviour {
	public static ObjectPool instance;

	/// <summary>
	/// The prefabs, set up by the scene.
	/// </summary>
	public List<GameObject> objectPrefabs = new List<GameObject>();

	private Dictionary<string, List<GameObject>> _pooled = new Dictionary<string, List<GameObject>>();

	void Awake() {
		instance = this;
	}

	public bool isInitialized {
		get { return instance == this; }
	}

	public bool HasType(string objectType) {
		return objectPrefabs.Exists(p => p != null && p.name == objectType);
	}

	/// <summary>
	/// A pooled copy if there is one, else a new copy of the prefab (none when onlyPooled). Returns
	/// null when no prefab has that name.
	/// </summary>
	public GameObject GetObjectForType(string objectType, bool onlyPooled = false, Vector3 position = default(Vector3), bool active = true) {
		GameObject obj = null;
		List<GameObject> pooled;
		if (_pooled.TryGetValue(objectType, out pooled)) {
			pooled.RemoveAll(o => o == null);
			if (pooled.Count > 0) {
				obj = pooled[pooled.Count - 1];
				pooled.RemoveAt(pooled.Count - 1);
			}
		}
		if (obj == null) {
			GameObject prefab = objectPrefabs.Find(p => p != null && p.name == objectType);
			if (prefab == null) {
				Debug.LogWarning("ObjectPool has no prefab named " + objectType);
				return null;
			}
			if (onlyPooled) {
				return null;
			}
			obj = (GameObject)Instantiate(prefab);
			obj.SetActive(false);
			obj.name = objectType;
		}
		obj.transform.parent = null;
		obj.transform.position = position;
		obj.SetActive(active);
		return obj;
	}

	/// <summary>
	/// A copy as GetObjectForType gives it; callers passing false get it inactive, set it up and then
	/// activate it.
	/// </summary>
	public T GetObjectByComponent<T>(string objectType, bool active = true) where T : Component {
		GameObject obj = GetObjectForType(objectType, false, default(Vector3), active);
		return obj == null ? null : obj.GetComponent<T>();
	}

	/// <summary>
	/// A copy of the prefab at a Resources path; a prefab the pool has under the path's last part
	/// is used first.
	/// </summary>
	public static T GetObjectFromResource<T>(string path, Vector3 position, bool active = true) where T : Component {
		string objectType = path.Substring(path.LastIndexOf('/') + 1);
		if (instance != null && instance.HasType(objectType)) {
			return instance.GetObjectForType(objectType, false, position, active).GetComponent<T>();
		}
		GameObject prefab = Resources.Load<GameObject>(path);
		if (prefab == null) {
			Debug.LogWarning("No resource at " + path);
			return null;
		}
		GameObject obj = (GameObject)Instantiate(prefab);
		obj.name = objectType;
		obj.transform.position = position;
		obj.SetActive(active);
		return obj.GetComponent<T>();
	}

	public static void PoolObject(GameObject obj) {
		PoolObject2(obj);
	}

	/// <summary>
	/// Deactivates the object and keeps it for reuse; with reparent it also moves under the pool,
	/// otherwise it stays where it is in the hierarchy.
	/// </summary>
	public static void PoolObject2(GameObject obj, bool reparent = true) {
		obj.SetActive(false);
		if (instance == null) {
			return;
		}
		if (reparent) {
			obj.transform.parent = instance.transform;
		}
		List<GameObject> pooled;
		if (!instance._pooled.TryGetValue(obj.name, out pooled)) {
			pooled = new List<GameObject>();
			instance._pooled[obj.name] = pooled;
		}
		if (!pooled.Contains(obj)) {
			pooled.Add(obj);
		}
	}
}
