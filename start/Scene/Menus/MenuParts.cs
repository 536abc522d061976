using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GameHost
{
    // Small pieces the menus are made of, as the editor makes them.
    internal static class MenuParts
    {
        // A plain UI element.
        public static RectTransform Rect(string name, Transform parent)
        {
            return Make.Add<RectTransform>(Make.Object(name, parent));
        }

        // A button whose own Image is its target graphic, as the editor sets it when the button is made.
        public static Button Button(string name, Transform parent, string label = null, UnityAction onClick = null)
        {
            var button = Make.Button(name, parent, label, onClick);
            button.targetGraphic = button.GetComponent<Image>();
            return button;
        }
    }
}
