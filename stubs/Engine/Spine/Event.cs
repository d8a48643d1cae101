// Stand-in for the Spine runtime's Event (outside code): a named event fired by an animation's EventTimeline.
namespace Spine
{
    public class Event
    {
        public Event(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        public int Int;
        public float Float;
        public string String;

        public override string ToString()
        {
            return Name;
        }
    }
}
