// Stand-in for the Spine runtime's AnimationState (outside code), the 2013 track-based one: each track plays a
// current TrackEntry followed by the entries queued with AddAnimation. Update advances the tracks, raises Complete
// at the end of every loop (of a non-looping entry: once) and moves to a queued entry once the current one has
// played its delay; Apply poses the skeleton and raises Event for the event keys passed since the last Apply.
using System;
using System.Collections.Generic;

namespace Spine
{
    public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);
    public delegate void EventDelegate(AnimationState state, int trackIndex, Event e);

    /// <summary>
    /// Only Complete and Event are raised, and there is no mixing: setting or moving to an entry
    /// replaces the current one at once, and AddAnimation subtracts no mix time from the delay. The
    /// runtime's AnimationState also raises Start and End and crossfades by the data's mix
    /// durations.
    /// </summary>
    public class AnimationState
    {
        readonly List<TrackEntry> m_Tracks = new List<TrackEntry>();
        readonly List<Spine.Event> m_FiredEvents = new List<Spine.Event>();

        public event CompleteDelegate Complete;
        public event EventDelegate Event;

        public AnimationState(AnimationStateData data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            Data = data;
        }

        public AnimationStateData Data { get; private set; }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex >= 0 && trackIndex < m_Tracks.Count ? m_Tracks[trackIndex] : null;
        }

        public void ClearTrack(int trackIndex)
        {
            if (trackIndex >= 0 && trackIndex < m_Tracks.Count)
            {
                m_Tracks[trackIndex] = null;
            }
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            Animation animation = Data.SkeletonData.FindAnimation(animationName);
            if (animation == null)
            {
                throw new ArgumentException("Animation not found: " + animationName);
            }
            return SetAnimation(trackIndex, animation, loop);
        }

        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            TrackEntry entry = new TrackEntry(animation, loop);
            SetCurrent(trackIndex, entry);
            return entry;
        }

        // A delay <= 0 counts from the end of the entry before (plus the delay); a positive one from its start.
        public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
        {
            TrackEntry entry = new TrackEntry(animation, loop);
            TrackEntry last = GetCurrent(trackIndex);
            if (last == null)
            {
                SetCurrent(trackIndex, entry);
                return entry;
            }
            while (last.Next != null)
            {
                last = last.Next;
            }
            last.Next = entry;
            entry.Delay = delay <= 0f ? delay + last.EndTime : delay;
            return entry;
        }

        public void Update(float delta)
        {
            for (int i = 0; i < m_Tracks.Count; i++)
            {
                TrackEntry current = m_Tracks[i];
                if (current == null)
                {
                    continue;
                }
                current.m_LastTime = current.Time;
                current.Time += delta;
                RaiseComplete(i, current);
                while (current.Next != null && current.Time >= current.Next.Delay)
                {
                    TrackEntry next = current.Next;
                    next.Time = current.Time - next.Delay;
                    next.m_LastTime = 0f;
                    m_Tracks[i] = next;
                    current = next;
                    RaiseComplete(i, current);
                }
            }
        }

        public void Apply(Skeleton skeleton)
        {
            for (int i = 0; i < m_Tracks.Count; i++)
            {
                TrackEntry current = m_Tracks[i];
                if (current == null)
                {
                    continue;
                }
                m_FiredEvents.Clear();
                current.animation.Apply(skeleton, current.m_AppliedTime, current.Time, current.Loop, m_FiredEvents);
                current.m_AppliedTime = current.Time;
                foreach (Spine.Event e in m_FiredEvents)
                {
                    if (Event != null)
                    {
                        Event(this, i, e);
                    }
                }
            }
        }

        void SetCurrent(int trackIndex, TrackEntry entry)
        {
            while (m_Tracks.Count <= trackIndex)
            {
                m_Tracks.Add(null);
            }
            m_Tracks[trackIndex] = entry;
        }

        void RaiseComplete(int trackIndex, TrackEntry entry)
        {
            float end = entry.EndTime;
            int loopCount;
            if (entry.Loop && end > 0f)
            {
                loopCount = (int)(entry.Time / end);
                if (loopCount <= (int)(Math.Max(entry.m_LastTime, 0f) / end))
                {
                    return;
                }
            }
            else
            {
                if (entry.m_Completed || entry.Time < end)
                {
                    return;
                }
                entry.m_Completed = true;
                loopCount = 1;
            }
            if (Complete != null)
            {
                Complete(this, trackIndex, loopCount);
            }
        }
    }
}
