/*
 * Keeps a GameObject alive across scene loads and drops duplicates that share a tag. It can also
 * parent the object under a root tagged MasterPrefabsRoot, which is created on demand and made
 * persistent the same way.
 */
using UnityEngine;

public class MakePersistent : MonoBehaviour {

		public bool IsChildOfPersistentRoot = false;
		public bool DestroySelfIfTagAlreadyExists = true;
	
		private void Awake()
		{
			if (DestroySelfIfTagAlreadyExists && this.gameObject.tag.Length > 0)
			{
				GameObject[] obj = GameObject.FindGameObjectsWithTag(this.gameObject.tag);
				// The search includes this object, so more than one match means another already
				// exists and this one is destroyed.
				if (obj.Length > 1)
				{
					DestroyImmediate(this.gameObject);
					return;
				}
			}
			
			Debug.Log( Time.realtimeSinceStartup + "PERSISTENT PREFAB COMING ONLINE:  "+this.gameObject);
			
			if( IsChildOfPersistentRoot )
			{
				GameObject root = GameObject.FindGameObjectWithTag("MasterPrefabsRoot");
				if( !root )
				{
					root = new GameObject();
					root.name = "_MasterPrefabsRoot";
					root.tag = "MasterPrefabsRoot";
					
					root.AddComponent<MakePersistent>();
				}
					
				transform.parent = root.transform;
			
			}
			
			DontDestroyOnLoad(this.gameObject);
		}
		
}
