// Stand-in for the MK Glow plug-in (MKGlowSystem): the game only names the namespace in a using,
// and no glow is drawn.
namespace MKGlowSystem
{
    // A namespace with no type isn't written to the assembly, and the game's using would then not
    // compile; this type keeps it.
    internal static class NamespaceMarker
    {
    }
}
