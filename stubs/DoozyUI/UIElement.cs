// Stand-in for DoozyUI, not the plug-in itself: a UI panel that shows by activating its object and
// hides by deactivating it, with no animation, with the members that src/ and Player/ use.
namespace DoozyUI
{
    public class UIElement : UnityEngine.Component
    {
        public bool isVisible => gameObject.activeSelf;
        public void Show(bool instantAction) => gameObject.SetActive(true);
        public void Hide(bool instantAction) => gameObject.SetActive(false);
    }
}
