/*
 * Stores collision flags on a graph edge, colors its gizmo by them, and keeps a set of SilkThreads
 * attached to it. Threads are added through RegisterSilkThread. A set keeps one entry per thread.
 * Threads are broken on request when the edge moves, or all of them when its GameObject is
 * deactivated during play.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[ExecuteInEditMode]
public class SpiderCollisionGraphEdge : TSGraphEdgeData
{
	[BitMask(typeof(CollisionType))]
	public CollisionType m_CollisionType = CollisionType.Blocking;

	private HashSet<SilkThread> attachedThreads = new HashSet<SilkThread>();

	public SilkThread[] AttachedThreads { get { return attachedThreads.ToArray(); } }

	public bool isJumpable { get { return (m_CollisionType & CollisionType.TopDownJumpable) != 0; } }

	public override bool GetEdgeColor(out Color newColor) {
		// The flags are checked in this order, so an edge that is both slippery and jumpable shows
		// yellow; stone appears only for exactly Unknown.
		if((m_CollisionType & CollisionType.Slippery) != 0) newColor = MoreColors.Yellow;
		else if((m_CollisionType & CollisionType.TopDownJumpable) != 0) newColor = MoreColors.Orange;
		else if((m_CollisionType & CollisionType.LevelSpecificA) != 0) newColor = MoreColors.PinkyPurple;
		else if((m_CollisionType & CollisionType.LevelSpecificB) != 0) newColor = MoreColors.PlumPurple;
		else if(m_CollisionType == CollisionType.Unknown) newColor = MoreColors.Stone;
		else newColor = MoreColors.AquaGreen;
		return true;
	}

	public override bool ShouldDrawEdgeGizmos() { return SpiderToolsProperties.m_bShowCollisionPaths; }

	void OnDisable() {
		// activeSelf is false only when this GameObject itself is deactivated, so disabling just
		// the component or a parent breaks nothing.
		if(!gameObject.activeSelf && Application.isPlaying)
			BreakAllThreads();
	}

	void OnDestroy() {
		attachedThreads.Clear();
	}

	public void RegisterSilkThread(SilkThread thread) {
		attachedThreads.Add(thread);
	}

	public void BreakThreadsOnMove() {
		// A first pass looks for any thread to break, so the common case allocates no list.
		bool breakThreads = false;
		foreach(SilkThread thread in attachedThreads) {
			// A thread qualifies when it is not destroyed, has finished, and its start and end
			// dynamic paths differ.
			if(thread && thread.IsFinished() && thread.StartDynamicPath != thread.EndDynamicPath) {
				breakThreads = true;
				break;
			}
		}
		if(!breakThreads) return;

		List<SilkThread> threadsToRemove = new List<SilkThread>();
		foreach(SilkThread thread in attachedThreads) {
			if(thread && thread.IsFinished() && thread.StartDynamicPath != thread.EndDynamicPath) {
				thread.BreakThread();
				threadsToRemove.Add(thread);
			}
		}
		// Removal waits until after the loop because a HashSet cannot be changed while it is being
		// enumerated.
		foreach(SilkThread thread in threadsToRemove) attachedThreads.Remove(thread);
	}

	public void BreakAllThreads() {
		if(attachedThreads.Count <= 0) return;

		foreach(SilkThread thread in attachedThreads) {
			if(thread) thread.BreakThread();
		}
		attachedThreads.Clear();
	}
}
