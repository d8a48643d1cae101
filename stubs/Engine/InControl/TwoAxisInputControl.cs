// Stand-in for the InControl asset's TwoAxisInputControl (outside code): a stick or the d-pad as one vector, set by its
// device on each InputManager.Update.
using UnityEngine;

namespace InControl
{
    public class TwoAxisInputControl
    {
        public float X { get; private set; }

        public float Y { get; private set; }

        public ulong UpdateTick { get; private set; }

        public bool HasChanged { get; private set; }

        public Vector2 Vector
        {
            get { return new Vector2(X, Y); }
        }

        public void UpdateWithAxes(float x, float y, ulong updateTick)
        {
            HasChanged = x != X || y != Y;
            X = x;
            Y = y;
            if (HasChanged)
            {
                UpdateTick = updateTick;
            }
        }
    }
}
