// Stand-in for the Spine runtime's TrackEntry (outside code): one animation playing (or queued) on a track: loop
// flag, time, end time, the delay a queued entry waits for, and the entry queued after it.
namespace Spine
{
    public class TrackEntry
    {
        public Animation animation;
        internal float m_LastTime = -1f, m_AppliedTime = -1f;
        internal bool m_Completed;

        public TrackEntry(Animation animation, bool loop)
        {
            this.animation = animation;
            Loop = loop;
            EndTime = animation.Duration;
        }

        public Animation Animation
        {
            get { return animation; }
        }

        public bool Loop { get; set; }
        public float Time { get; set; }
        public float EndTime { get; set; }
        public float Delay { get; set; }
        public TrackEntry Next { get; internal set; }

        public override string ToString()
        {
            return animation == null ? "<none>" : animation.name;
        }
    }
}
