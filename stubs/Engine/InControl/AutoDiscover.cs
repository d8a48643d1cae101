// Stand-in for the InControl asset's AutoDiscover attribute (outside code): marks a profile; nothing scans for it here.
using System;

namespace InControl
{
    [AttributeUsage(AttributeTargets.Class)]
    public class AutoDiscover : Attribute
    {
    }
}
