// Stand-in for TextMeshPro (TMPro), not the plug-in itself: a text component that only holds its
// text, with the members that src/ and Player/ use.
namespace TMPro
{
    public class TMP_Text : UnityEngine.Component
    {
        public string text = "";
    }
}
