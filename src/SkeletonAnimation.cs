using UnityEngine;
using System;
using Spine;
using Event = Spine.Event;

/// <summary>
/// Instance-specific SkeletonComponent. 
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
[AddComponentMenu("Spine/SkeletonAnimation")]
public class SkeletonAnimation : SkeletonComponent {
	public delegate void UpdateBonesDelegate(SkeletonAnimation skeleton);
	
	public bool loop;
	public AnimationState state;
	public UpdateBonesDelegate UpdateBones;
	
	[SerializeField]
	public string _animationName;
	int root_bone_index = 0;
	bool bIsComplete = false;

	public Vector2 root_motion = Vector2.zero;

	public string animationName {
		get {
			// Reads track 0 of state rather than _animationName, so it reports what is actually
			// playing.
			TrackEntry entry = state.GetCurrent(0);
			return entry == null ? null : entry.Animation.Name;
		}
		set {
			// Compared against the stored name, not the playing one.
			if (_animationName == value)
				return;
			_animationName = value;

			// Without state the name is only recorded, and Initialize starts it.
			if (state == null) {
				return;
			} else {
				if (value == null || value.Length == 0)
					state.ClearTrack(0);
				else
					state.SetAnimation(0, value, loop);
			}
		}
	}


	public void SetAnimationNameSimple( string anim_name )
	{
		// Records the name without touching state; Initialize plays it, and a later set of the
		// same name is skipped.
		_animationName = anim_name;
	}


	public Color SkeletonTint = Color.white;
	
	public override void Initialize () {
		if (Initialized)
			return;
		base.Initialize();


		// Tint is copied once here; later changes to SkeletonTint are not applied by this method.
		skeleton.A = SkeletonTint.a;
		skeleton.R = SkeletonTint.r;
		skeleton.G = SkeletonTint.g;
		skeleton.B = SkeletonTint.b;

		state = new AnimationState(skeletonDataAsset.GetAnimationStateData());

		if (_animationName != null && _animationName.Length > 0) {
			state.SetAnimation(0, _animationName, loop);
		}

		// State Events.
		state.Complete += HandleStateComplete;
		state.Event += HandleAnimationEvent;

		// EnableRootMotion flags only translate timelines of this bone.
		root_bone_index = skeleton.FindBoneIndex( "root" );
	}

	public override void UpdateSkeleton (float deltaTime) {
		if (state == null) {
			Debug.LogWarning("Trying to Update Skeleton that doesn't have State yet..", this.gameObject);
		}

		TrackEntry entry = state.GetCurrent(0);
		if (entry != null && _animationName != entry.Animation.Name)
		{
			_animationName = entry.Animation.Name;
			bIsComplete = false;
		}
		
		// Apply poses the bones before UpdateBones runs, so callbacks see this frame's pose.
		state.Update(deltaTime * timeScale);
		state.Apply(skeleton);
		
		if (UpdateBones != null) {
			UpdateBones(this);
		}

		base.UpdateSkeleton(deltaTime);
	}


	/// <summary>
	/// Changes the animation_name to an animation with a skin suffix that the current SkeletonData supports, as a string.
	/// Note - this currently *only* works with spider animations.
	/// </summary>
	/// <param name="animation_name">A base animation name, in string form.</param>
	/// <returns>A skin variant of that animation name, in string form. If no variations exist, animation_name, unchanged.</returns>
	private string GetSpiderSkinQualifiedAnimName( string animation_name )
	{
		// Null SkeletonDataAsset probably means that this skeleton hasn't loaded or initialized yet.
		if ( this.skeletonDataAsset == null )
		{
			return animation_name;
		}

		// Append a qualifier to the end of the skel name, and test if an animation exists with that name.
		if ( this.skeletonDataAsset.name.Contains( "HABN" ) )
		{
			string qualified_name = animation_name + "_HABN";
			if ( this.HasAnim( qualified_name ) )
				return qualified_name;
		}
		else if ( this.skeletonDataAsset.name.Contains( "SASS" ) )
		{
			string qualified_name = animation_name + "_SASS";
			if ( this.HasAnim( qualified_name ) )
				return qualified_name;
		}
		else if ( this.skeletonDataAsset.name.Contains( "PHID" ) )
		{
			string qualified_name = animation_name + "_PHID";
			if ( this.HasAnim( qualified_name ) )
				return qualified_name;
		}
		else if ( this.skeletonDataAsset.name.Contains( "MYST" ) )
		{
			string qualified_name = animation_name + "_MYST";
			if ( this.HasAnim( qualified_name ) )
				return qualified_name;
		}

		// Return the original name, if we haven't found a reason to change it.
		return animation_name;
	}


	public void PlayAnim( string anim_id, bool is_looping, float time_scale = 1, bool try_spider_skin_suffix = false )
	{
		if ( anim_id.Length == 0 ) {		// Avoids error spam for "no animation", which is used when stuff doesn't need to change.
			return;
		}

		if ( try_spider_skin_suffix ) {
			anim_id = this.GetSpiderSkinQualifiedAnimName( anim_id );
		}

		// When the animation is already playing, only the time scale changes; it is not restarted
		// and its loop flag stays.
		if ( IsAnimPlaying( anim_id ) ) {
			this.timeScale = time_scale;
			return;
		}

		// Cleared before starting so IsCurrentAnimFinished waits for the new animation's Complete
		// event.
		this.bIsComplete = false;
		this.timeScale = time_scale;
		this.loop = is_looping;
		this.animationName = anim_id;
	}
	
	public void QueueAnim( string anim_id, bool is_looping, float delay = 0)
	{
		// Unknown names are ignored, and the finished flag is not reset for queued animations.
		Spine.Animation requestedAnim = this.skeleton.Data.FindAnimation( anim_id );
		if (requestedAnim != null)
		{
			state.AddAnimation(0, requestedAnim, is_looping, delay);
	    }
	}

    public bool HasAnim(string anim_id )
    {
        Spine.Animation requestedAnim = this.skeleton.Data.FindAnimation(anim_id);
        if (requestedAnim != null)
        {
            return true;
        }
        return false;
    }

	/// <summary>
	/// Returns a bool indicating if the current animation is the one specified, and also currently running.
	/// </summary>
	/// <param name="anim_id">The animation to test if its playing.</param>
	/// <returns>True if the spider is currently playing the animation passed in.</returns>
	public bool IsAnimPlaying( string anim_id )
	{
		if ( state != null )
		{
			TrackEntry entry = state.GetCurrent( 0 );
			if ( entry != null && entry.animation.name == anim_id )
			{
				return true;
			}
		}
		return false;
	}
	
	public bool IsCurrentAnimFinished()
	{
		// Set by the Complete event, which Spine also raises at the end of each loop, so a looping
		// animation reports finished after its first pass.
		return bIsComplete;
	}
	
	public void EnableRootMotion( string anim_name )
	{
		Spine.Animation temp = skeleton.Data.FindAnimation( anim_name );
		if ( temp != null )
		{
			for ( int i=0, count=temp.Timelines.Count; i < count; i++ )
			{
				Timeline timeline = (Timeline) temp.Timelines[i];
				// Exact type match, so subclasses of TranslateTimeline are skipped. Only the root
				// bone's timeline is flagged, and nothing here clears the flag.
				if (timeline.GetType() == typeof(TranslateTimeline)) {
					TranslateTimeline translateTimeline = timeline as TranslateTimeline;
					if ( translateTimeline.BoneIndex != root_bone_index )
						continue;
					translateTimeline.UseRootMotion = true;
				}
			}
		}		
	}
	
	
	/// <summary>
	/// Plays the anim once.
	/// </summary>
	/// <param name="anim_id">Anim_id.</param>
	public void PlayAnimOnce( string anim_id )
	{
		PlayAnim( anim_id, false, 1, false );
	}
	
	/// <summary>
	/// Loops the anim forever.
	/// </summary>
	/// <param name="anim_id">Anim_id.</param>
	public void LoopAnim( string anim_id )
	{
		PlayAnim( anim_id, true, 1, false );
	}
	
	

	void HandleStateComplete (AnimationState state, int trackIndex, int loopCount) {
		bIsComplete = true;

	}
	void HandleAnimationEvent (AnimationState state, int trackIndex, Event e) {
		// Matched by the event's string form. The Insect is looked for on this object and then on
		// its direct parent only; the event is dropped if neither has one.
		if (e.ToString() == "hitweb")
		{
			Insect insect = this.gameObject.GetComponent<Insect>();
			if (insect == null && this.gameObject.transform.parent != null)
			{
				insect = this.gameObject.transform.parent.gameObject.GetComponent<Insect>();
			}
			if ( insect ) {
				insect.NotifyAnimationEvent(e);
			}
		}
	}
}
