// Stand-in for the Unity engine's PhysicsMaterial2D (outside code): a named asset; the game tells its surfaces
// apart by the material's name.
namespace UnityEngine
{
    public class PhysicsMaterial2D : Object
    {
        public PhysicsMaterial2D(string name)
        {
            this.name = name;
        }
    }
}
