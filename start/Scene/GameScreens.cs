using System;
using System.Collections.Generic;
using Scripts.UI.InGame;
using Scripts.UI.InGame.BirdHunt;
using Scripts.UI.InGame.DiedPanel;
using Scripts.UI.InGame.HpBar;
using Scripts.UI.Menu;
using Scripts.UI.OponentPointer;
using Scripts.UI.Versus;
using UnityEngine;
using UnityEngine.UI;

namespace GameHost
{
    // The screens around a match, on the menu canvas: versus, health bars, messages, died panel, timers, the aim
    // indicator; and the rewards: daily reward, chest panels, the chest roulette, achievements (RewardScreens).
    public static class GameScreens
    {
        public static void Build(GameAssets assets, MenuController menu)
        {
            var canvas = menu.transform;

            BuildVersusPanel(canvas);
            BuildHealthBar("PlayerOne", canvas);
            BuildHealthBar("PlayerTwo", canvas);
            BuildPointer(canvas);
            var turnMessages = BuildMessages("TurnMessage", canvas);
            var actionMessages = BuildMessages("ActionMessages", canvas);
            BuildDiedPanel(canvas);
            BuildCountdown(canvas);
            var applesCounter = BuildAppleShootingItems(canvas);
            var birdsCounter = BuildBirdsHuntItems(canvas);
            var p1Timer = BuildStepTimer("P1Timer", canvas);
            var p2Timer = BuildStepTimer("P2Timer", canvas);
            var dragHelper = BuildDragHelper();

            Make.Set(menu, "_dragHelper", dragHelper);
            Make.Set(menu, "_p1Timer", p1Timer);
            Make.Set(menu, "_p2Timer", p2Timer);
            Make.Set(menu, "_applesHitCounter", applesCounter);
            Make.Set(menu, "_birdsHitCounter", birdsCounter);
            // Only AddMessageToIncomeMessages (no caller) uses the income panel: it shares the action messages.
            Make.Set(menu, "_incomeMessages", actionMessages.gameObject);
            Make.Set(menu, "_actionMessages", actionMessages.gameObject);

            RewardScreens.Build(menu);
        }

        // Shown before a match with both fighters; VersusHelper.Instance is read before the panel is shown,
        // so the panel is active (alpha 0) from the start.
        private static void BuildVersusPanel(Transform canvas)
        {
            var panel = Make.Panel("VersusPanel", canvas).transform;
            Make.Text("Title", panel, "VS");
            Make.Add<VersusHelper>(panel,
                ("_firstCharacterIcon", Make.Image("FirstIcon", panel)),
                ("_firstCharacterName", Make.Text("FirstName", panel)),
                ("_secondCharacterIcon", Make.Image("SecondIcon", panel)),
                ("_secondCharacterName", Make.Text("SecondName", panel)));
        }

        // The bar's object name is the panel name the menu shows it by; FindObjectsOfType needs it active.
        private static void BuildHealthBar(string name, Transform canvas)
        {
            var panel = Make.Panel(name, canvas).transform;
            Make.Add<HPBar>(panel,
                ("_icon", Make.Image("Icon", panel)),
                ("_nameText", Make.Text("Name", panel)),
                ("_healthFill", Make.Image("Health", panel, "HealthFill")));
        }

        // Never shown or hidden by the menu: visible, and the marker hides itself while there is no target.
        private static void BuildPointer(Transform canvas)
        {
            var panel = Make.Panel("Pointer", canvas, true);
            panel.interactable = false;
            panel.blocksRaycasts = false;
            var marker = Make.Image("Marker", panel.transform, "OpponentPointer");
            marker.gameObject.SetActive(false);
            Make.Add<OponentPointer>(panel, ("_pointer", marker.transform), ("_offset", new Vector3(0f, 1.5f, 0f)));
        }

        // A message queue fades its own panel in and out, so the panel stays active at alpha 0.
        private static MessageHelper BuildMessages(string name, Transform canvas)
        {
            var panel = Make.Panel(name, canvas);
            return Make.Add<MessageHelper>(panel,
                ("Messages", new List<string>()),
                ("_textMesh", Make.Text("Text", panel.transform)),
                ("_canvasGroup", panel),
                ("_showTime", 1f),
                ("_hideTime", 0.5f));
        }

        private static void BuildDiedPanel(Transform canvas)
        {
            var panel = Make.Panel("DiedPanel", canvas).transform;
            Make.Text("Title", panel, "You died");
            Make.Add<DiedPanelHelper>(panel,
                ("_reviveButton", Make.Button("Revive", panel, "Revive")),
                ("_priceText", Make.Text("Price", panel)),
                ("_declineButton", Make.Button("Decline", panel, "Decline")),
                ("_buybackPrice", 100));
        }

        private static void BuildCountdown(Transform canvas)
        {
            var panel = Make.Panel("Countdown", canvas).transform;
            Make.Add<BirdHuntCountdown>(panel, ("_countdownText", Make.Text("Text", panel)), ("_startValue", 3));
        }

        // Three miss signs, as many as the apple shooting mode allows.
        private static HitCounter BuildAppleShootingItems(Transform canvas)
        {
            var panel = Make.Panel("AppleShootingItems", canvas).transform;
            var counter = Make.Rect("ApplesCounter", panel).gameObject;
            var hits = Make.Add<HitCounter>(counter, ("_counterText", Make.Text("Text", counter.transform, "0")));
            var signs = Make.Rect("MissedSigns", panel).gameObject;
            var toggles = new List<Toggle>();
            for (int i = 1; i <= 3; i++)
            {
                toggles.Add(Make.Add<Toggle>(Make.Object("Miss" + i, signs.transform)));
            }
            Make.Add<MissedCounter>(signs, ("_missedSigns", toggles));
            return hits;
        }

        private static HitCounter BuildBirdsHuntItems(Transform canvas)
        {
            var panel = Make.Panel("BirdsHuntItems", canvas).transform;
            var counter = Make.Rect("BirdsCounter", panel).gameObject;
            var hits = Make.Add<HitCounter>(counter, ("_counterText", Make.Text("Text", counter.transform, "0")));
            var timer = Make.Rect("Timer", panel).gameObject;
            Make.Add<UITimer>(timer,
                ("_textComponent", Make.Text("Text", timer.transform, "00:00")),
                ("_scale", 1.3f),
                ("_scaleTime", 0.5f),
                ("_addColor", Color.green),
                ("_lowTimeColor", Color.red));
            return hits;
        }

        private static PVPTimer BuildStepTimer(string name, Transform canvas)
        {
            var panel = Make.Panel(name, canvas).transform;
            return Make.Add<PVPTimer>(panel, ("_timeCircle", Make.Image("Circle", panel, "TimerCircle")));
        }

        // The aim indicator lives in the world, at the shooting fighter; MenuController.Start hides it.
        private static DragHelper BuildDragHelper()
        {
            var helper = Make.Object("DragHelper");
            return Make.Add<DragHelper>(helper,
                ("_angleText", Make.Text("Angle", helper.transform)),
                ("_powerText", Make.Text("Power", helper.transform)),
                ("_highlightColor", Color.green));
        }

        // A panel the menus build that these screens sit in or refer to.
        internal static Transform Required(MenuController menu, string name)
        {
            var found = menu.transform.Find(name);
            if (found == null)
            {
                throw new InvalidOperationException($"MenuCanvas has no '{name}' (built by MenuScreens)");
            }
            return found;
        }
    }
}
