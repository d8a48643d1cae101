// Stand-in for the Spine runtime's Event (outside code): a named event that an AnimationState raises for
// the event keys its animations pass (the placeholder animations have none).
namespace Spine
{
    public class Event
    {
        public Event(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
