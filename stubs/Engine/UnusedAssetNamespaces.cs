// Stand-in for two assets whose namespaces the game imports without using anything from them (outside code):
// TigerForge and TranslationWithSwing. A namespace exists only where a type is declared in it, so each gets one
// internal placeholder, enough for `using TigerForge;` and `using TranslationWithSwing;` to compile.
namespace TigerForge
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace TranslationWithSwing
{
    internal static class NamespacePlaceholder
    {
    }
}
