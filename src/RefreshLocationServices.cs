/*
 * Has the location service singleton refresh its condition data on Start.
 */
using UnityEngine;

public class RefreshLocationServices : MonoBehaviour
{
	void Start()
	{
		TSLocationService.Singleton.RefreshConditionData();
	}
}
