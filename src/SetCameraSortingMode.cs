/*
 * Sets this object's camera transparency sort mode from sortMode once at Start, which also runs in
 * the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SetCameraSortingMode : MonoBehaviour 
{
    public TransparencySortMode sortMode;
    
	// Use this for initialization
	void Start () 
    {
        UpdateSortMode();
	}
	
    void Update()
    {
    }
    
    private void UpdateSortMode()
    {
        GetComponent<Camera>().transparencySortMode = sortMode;
    }
}
