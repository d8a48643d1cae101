// Part of the stand-in for the Unity engine's player loop (outside code): the physics hooks of the frame loop.
namespace UnityEngine
{
    public static partial class EngineHost
    {
        static partial void PhysicsFixedStep()
        {
            PhysicsWorld.FixedStep();
        }

        static partial void ResetPhysics()
        {
            PhysicsWorld.Reset();
        }
    }
}
