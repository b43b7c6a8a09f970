// Stand-in for the HighlightingSystem library: src/ only names the namespace (PopupSubMissionStar's using); nothing of it is called.
namespace HighlightingSystem
{
    public class Highlighter : UnityEngine.MonoBehaviour { }
}
