// Stand-in for the engine's UI (UnityEngine.UI) as the settings page uses it: a dropdown's option picked by its text, as a tap on the open list does.
namespace UnityEngine.UI
{
    public partial class Dropdown
    {
        /// <summary>Picks the option shown with this text; an unknown text leaves the choice as it is.</summary>
        public void PickOption(string text)
        {
            int i = options.FindIndex(o => o.text == text);
            if (i >= 0) value = i;
        }
    }
}
