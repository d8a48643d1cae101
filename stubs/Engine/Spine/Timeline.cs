// Stand-in for the Spine runtime's timelines (outside code): the Timeline interface, TranslateTimeline (with the
// project's UseRootMotion flag; the placeholder data hold no translate keys, so it poses nothing) and
// EventTimeline, which fires its events as the animation time passes their keys.
using System.Collections.Generic;

namespace Spine
{
    public interface Timeline
    {
        void Apply(Skeleton skeleton, float lastTime, float time, List<Event> firedEvents);
    }

    public class TranslateTimeline : Timeline
    {
        public int BoneIndex { get; set; }
        public bool UseRootMotion;

        public void Apply(Skeleton skeleton, float lastTime, float time, List<Event> firedEvents)
        {
        }
    }

    public class EventTimeline : Timeline
    {
        public EventTimeline(int frameCount)
        {
            Frames = new float[frameCount];
            Events = new Event[frameCount];
        }

        public float[] Frames { get; private set; }
        public Event[] Events { get; private set; }

        public void SetFrame(int frameIndex, float time, Event e)
        {
            Frames[frameIndex] = time;
            Events[frameIndex] = e;
        }

        // Fires the keys in (lastTime, time]; a lastTime past time means the loop wrapped.
        public void Apply(Skeleton skeleton, float lastTime, float time, List<Event> firedEvents)
        {
            if (lastTime > time)
            {
                Apply(skeleton, lastTime, float.MaxValue, firedEvents);
                lastTime = -1f;
            }
            for (int i = 0; i < Frames.Length; i++)
            {
                if (Frames[i] > lastTime && Frames[i] <= time && Events[i] != null)
                {
                    firedEvents.Add(Events[i]);
                }
            }
        }
    }
}
