using UnityEngine;

// A prefab of which the scene holds at most one copy.
public class PrefabSingleton<T> : MonoBehaviour where T : PrefabSingleton<T> {
	static T instance;

	// Called on the prefab: the live copy, made from this prefab the first time.
	public T GetOrCreate(){
		if (instance == null)
			instance = Instantiate((T)this);
		return instance;
	}
}
