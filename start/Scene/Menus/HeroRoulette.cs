using Scripts.UI.HeroSelection;
using Scripts.UI.Menu;
using UnityEngine;
using UnityEngine.UI;

namespace GameHost
{
    // The hero roulette (HeroSelector) and the purchase dialog it opens.
    internal static class HeroRoulette
    {
        // The plates are made by HeroSelector with the default width 100, which it counts as 125. The spacing
        // 225 gives a step of 350; OrientationController then sets the width to 100 and the spacing to
        // (1500 - 5 * 100) / 4 = 250, the same step. Hero i is centred at x = (2 - i) * 350, so 700 is hero 0.
        private const float SpacingWidth = 225f;
        private const float RouletteWidth = 1500f;
        private const float FirstHeroX = 700f;

        public static HeroSelector Build(Transform canvas, MenuController menu)
        {
            var panel = Make.Panel("\u0421haracterRoulette", canvas).transform;

            var roulette = Make.Rect("Roulette", panel);
            roulette.sizeDelta = new Vector2(RouletteWidth, 400f);
            var content = Make.Rect("Content", roulette);
            content.anchoredPosition = new Vector2(FirstHeroX, 0f);
            Make.Add<HorizontalLayoutGroup>(content);
            Make.Add<ScrollRect>(roulette, ("content", content), ("horizontal", true), ("vertical", false));

            var info = Make.Rect("CharacterInfo", panel);
            Make.Text("CharacterName", info);

            var selector = Make.Add<HeroSelector>(panel,
                ("SnapTime", 0.3f),
                ("CharacterIconSize", new HeroSelector.ElementSize { ContentElementWidth = 125f, SpacingWidth = SpacingWidth }),
                ("BackgroundInactive", Make.Sprite("PlateInactive")),
                ("BackgroundActiveP1", Make.Sprite("PlateP1")),
                ("BackgroundActiveP2", Make.Sprite("PlateP2")),
                ("BackgroundActiveP1P2", Make.Sprite("PlateP1P2")),
                ("CharacterLockIcon", Make.Sprite("Lock")),
                ("currency", ""),
                ("PlayerOneSelection", true),
                ("_content", content.gameObject),
                ("_canvas", canvas.gameObject),
                ("_lowestScrollRectVelocity", 300f),
                ("CharacterPointer", 0f));

            // Selection buttons: the code writes their labels and listeners for the hero in the middle.
            Make.Set(selector, "_firstButton", SelectionButton("Select", panel, true));
            Make.Set(selector, "_secondButton", SelectionButton("Buy", panel, false));
            Make.Set(selector, "_moveToPrevButton", Make.Button("Prev", panel, "<", selector.MoveToPrevCharacter).gameObject);
            Make.Set(selector, "_moveToNextButton", Make.Button("Next", panel, ">", selector.MoveToNextCharacter).gameObject);
            Make.Button("Back", panel, "Back", () => menu.HideСharacterRoulette(false));
            return selector;
        }

        // The label is the button's only text; the first button also has a coin icon beside it.
        private static RectTransform SelectionButton(string name, Transform panel, bool withCoin)
        {
            var button = Make.Button(name, panel);
            if (withCoin)
            {
                Make.Image("Coin", button.transform, "Coin").enabled = false;
            }
            Make.Text("TextMeshPro Text", button.transform, withCoin ? "select" : "");
            return button.GetComponent<RectTransform>();
        }

        // The dialog for buying the hero in the middle (for coins or in the store); and the store's wait panel.
        public static void BuildPurchaseMenu(Transform canvas)
        {
            var panel = Make.Panel("PurchaseMenu", canvas).transform;
            var confirm = Make.Button("Confirm", panel, "Buy");
            var loader = Make.Rect("Loader", panel);
            Make.Text("Text", loader, "Please wait...");
            loader.gameObject.SetActive(false);
            Make.Add<PurchaseHelper>(panel,
                ("_heroIcon", Make.Image("HeroIcon", panel)),
                ("_name", Make.Text("Name", panel)),
                ("_purchaseText", Make.Text("PurchaseText", panel)),
                ("_confirmButton", confirm),
                ("_closeButton", Make.Button("Close", panel, "Close")),
                ("_loader", loader.gameObject));

            var waiting = Make.Panel("PurchaseLoader", canvas);
            Make.Add<PurchaseLoader>(waiting);
            Make.Text("Text", waiting.transform, "Purchasing...");
        }
    }
}
