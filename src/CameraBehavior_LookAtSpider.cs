/*
 * Look-at behavior aimed at the spider. When the target transform or plane is missing, both are
 * filled from the object tagged "Spider". On disable, it can turn off update_immediately on the
 * main camera's follow-spider behavior.
 */
using UnityEngine;

public class CameraBehavior_LookAtSpider : CameraBehavior_LookAt
{
	// Declarations
	public bool m_CancelSpiderUpdateImmediate = true;
	
	public override void OnEnable()
	{
		// This must run before base.OnEnable, which reads both fields.
		if (this.target_transform == null || this.target_game_plane == null)
		{
			Spider spider = GameObject.FindWithTag("Spider").GetComponent<Spider>();
			this.target_transform = spider.transform;
			this.target_game_plane = spider.CurrentGamePlane;
		}
		base.OnEnable();
	}

	public void OnDisable()
	{
		if (m_CancelSpiderUpdateImmediate && Camera.main)
		{
			CameraBehavior_FollowSpider follow_spider = Camera.main.GetComponent<CameraBehavior_FollowSpider>();
			if (follow_spider)
			{
				follow_spider.update_immediately = false;
			}
		}
	}
}
