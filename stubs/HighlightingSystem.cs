// Stand-in for HighlightingSystem (an asset-store highlighting renderer): plain component, no rendering; not its code.
namespace HighlightingSystem
{
    public class HighlightingRenderer : UnityEngine.MonoBehaviour
    {
    }
}
