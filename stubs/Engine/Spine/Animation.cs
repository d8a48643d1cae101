// Stand-in for the Spine runtime's Animation (outside code): a name, a duration and timelines. The placeholder
// skeleton data make them on demand with no timelines.
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        public string name;

        public Animation(string name, List<Timeline> timelines, float duration)
        {
            this.name = name;
            Timelines = timelines ?? new List<Timeline>();
            Duration = duration;
        }

        public string Name
        {
            get { return name; }
        }

        public List<Timeline> Timelines { get; private set; }
        public float Duration { get; set; }

        // Poses the skeleton at time and collects the events keyed in (lastTime, time].
        public void Apply(Skeleton skeleton, float lastTime, float time, bool loop, List<Event> firedEvents)
        {
            if (loop && Duration > 0f)
            {
                time %= Duration;
                if (lastTime > 0f)
                {
                    lastTime %= Duration;
                }
            }
            else if (time > Duration)
            {
                time = Duration;
                if (lastTime > Duration)
                {
                    return;
                }
            }
            foreach (Timeline timeline in Timelines)
            {
                timeline.Apply(skeleton, lastTime, time, firedEvents);
            }
        }
    }
}
