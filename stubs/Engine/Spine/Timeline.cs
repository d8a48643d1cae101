// Stand-in for the Spine runtime's timelines (outside code): the Timeline interface and TranslateTimeline (with the
// project's UseRootMotion flag; the placeholder data hold no translate keys, so it poses nothing).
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
}
