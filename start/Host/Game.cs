using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Assets.Scripts.WeaponModule;
using BirdsModule;
using CharacterModule;
using CharacterModule.Interfaces;
using FruitsModule;
using Scripts.UI.InGame;
using Scripts.UI.Menu;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameHost
{
    // The game as a user meets it: started once, then driven by typed commands (see README.md).
    public sealed class Game
    {
        private const int DragFrames = 12;

        // What the first frame showed (the loader, before the sign-in answers).
        public string StartupScreen { get; private set; }

        public static Game Start()
        {
            EngineHost.Clear();
            SceneBuilder.Build();
            var game = new Game();
            EngineHost.Frame();
            game.StartupScreen = game.Describe();
            EngineHost.RunFor(0.5f);
            return game;
        }

        // Runs one command line and returns what it printed.
        public string Execute(string line)
        {
            var parts = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return "";
            }
            switch (parts[0].ToLowerInvariant())
            {
                case "screen":
                    return Describe();
                case "tap" when parts.Length > 1:
                    return Tap(string.Join(" ", parts.Skip(1)));
                case "drag" when parts.Length == 5 && TryNumbers(parts.Skip(1), out var n):
                    return Drag(new Vector2(n[0], n[1]), new Vector2(n[2], n[3]));
                case "wait" when parts.Length == 2 && TryNumbers(parts.Skip(1), out var s):
                    Wait(s[0]);
                    return $"waited {s[0].ToString(CultureInfo.InvariantCulture)} s";
                case "help":
                    return "commands: screen | tap NAME | drag X1 Y1 X2 Y2 | wait SECONDS | quit";
                default:
                    return $"unknown command: {line.Trim()} (try help)";
            }
        }

        private static bool TryNumbers(IEnumerable<string> texts, out float[] numbers)
        {
            numbers = texts.Select(t => float.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : float.NaN).ToArray();
            return numbers.All(v => !float.IsNaN(v));
        }

        public void Wait(float seconds)
        {
            EngineHost.RunFor(seconds);
        }

        public void Quit()
        {
            EngineHost.SendApplicationMessage("OnApplicationQuit");
        }

        // Presses a visible, interactable button, found by its object name or its label.
        public string Tap(string name)
        {
            WaitForTheSplash();
            var visible = UnityEngine.Object.FindObjectsOfType<Button>().Where(b => IsShown(b.gameObject)).ToList();
            var matches = visible.Where(b => Matches(b, name, true)).ToList();
            if (matches.Count == 0)
            {
                matches = visible.Where(b => Matches(b, name, false)).ToList();
            }
            if (matches.Count == 0)
            {
                return $"no visible button '{name}'";
            }
            var button = matches[0];
            if (!CanPress(button))
            {
                return $"button '{name}' is not interactable";
            }
            // A finger on the screen: pressed on one frame, lifted on the next, and the click arrives in the lift's
            // frame before the scripts' Update, as Unity's event system delivers it.
            var point = new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
            EngineInput.SetPointer(point, true, true);
            foreach (var handler in button.GetComponents<IPointerDownHandler>())
            {
                handler.OnPointerDown(new PointerEventData(null));
            }
            EngineHost.Frame();
            EngineInput.SetPointer(point, false, true);
            void Click()
            {
                EngineHost.BeforeUpdate -= Click;
                button.onClick.Invoke();
            }
            EngineHost.BeforeUpdate += Click;
            EngineHost.Frame();
            return $"tapped {Path(button.transform)}";
        }

        // The splash between two menus covers the screen and takes every tap while it is up: a tap waits for it to
        // lift (a few seconds at most).
        private static void WaitForTheSplash()
        {
            var menu = MenuController.Instance;
            var splash = menu == null ? null : menu.transform.Find("SplashScreen")?.GetComponent<CanvasGroup>();
            for (int i = 0; splash != null && splash.blocksRaycasts && i < 300; i++)
            {
                EngineHost.Frame();
            }
        }

        private static bool Matches(Button button, string name, bool byObjectName)
        {
            if (byObjectName)
            {
                return string.Equals(button.name, name, StringComparison.OrdinalIgnoreCase)
                    || Path(button.transform).EndsWith("/" + name, StringComparison.OrdinalIgnoreCase);
            }
            var label = button.GetComponentInChildren<TextMeshProUGUI>();
            return label != null && string.Equals(label.text?.Trim(), name, StringComparison.OrdinalIgnoreCase);
        }

        // A pointer drag in world units, spread over frames, as a finger on the touch screen.
        public string Drag(Vector2 from, Vector2 to)
        {
            var camera = Camera.main;
            Vector2 ToScreen(Vector2 world) => camera.WorldToScreenPoint(new Vector3(world.x, world.y, 0f));
            EngineInput.SetPointer(ToScreen(from), true);
            EngineHost.Frame();
            for (int i = 1; i <= DragFrames; i++)
            {
                EngineInput.SetPointer(ToScreen(Vector2.Lerp(from, to, i / (float)DragFrames)), true);
                EngineHost.Frame();
            }
            var aim = DescribeAim();
            EngineInput.SetPointer(ToScreen(to), false);
            EngineHost.Frame();
            return aim == null ? "dragged" : "dragged; " + aim;
        }

        private static string DescribeAim()
        {
            var aiming = UnityEngine.Object.FindObjectsOfType<Character>().FirstOrDefault(c => c.CurrentCharacterState == CharacterModule.Enums.CharacterState.Aiming);
            var helper = UnityEngine.Object.FindObjectOfType<DragHelper>();
            if (aiming == null || helper == null || !helper.IsShown)
            {
                return null;
            }
            return "aim: " + string.Join(" ", helper.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text));
        }

        // What a user sees: the visible panels with their buttons and texts, the coins, and the world.
        public string Describe()
        {
            var text = new StringBuilder();
            var menu = MenuController.Instance;
            var panels = menu == null ? new List<Transform>() : menu.transform.Cast<Transform>().Where(p => IsShown(p.gameObject)).ToList();
            foreach (var panel in panels)
            {
                var buttons = panel.GetComponentsInChildren<Button>().Where(b => IsShown(b.gameObject)).ToList();
                var texts = panel.GetComponentsInChildren<TextMeshProUGUI>().Where(t => IsShown(t.gameObject)
                    && !string.IsNullOrWhiteSpace(t.text) && t.GetComponentInParent<Button>() == null).ToList();
                var toggles = panel.GetComponentsInChildren<Toggle>().Where(t => IsShown(t.gameObject)).ToList();
                if (buttons.Count == 0 && texts.Count == 0 && toggles.Count == 0)
                {
                    continue;
                }
                text.AppendLine($"[{panel.name}]");
                if (buttons.Count > 0)
                {
                    text.AppendLine("  buttons: " + string.Join(", ", buttons.Select(DescribeButton)));
                }
                if (texts.Count > 0)
                {
                    text.AppendLine("  texts: " + string.Join(" | ", texts.Select(t => t.text.Replace("\n", " ").Trim())));
                }
                if (toggles.Count > 0)
                {
                    text.AppendLine("  toggles: " + string.Join(", ", toggles.Select(t => t.name + (t.isOn ? " on" : " off"))));
                }
            }
            var logWindow = UnityEngine.Object.FindObjectOfType<RuntimeLogWindow>();
            if (logWindow != null && logWindow.IsShown)
            {
                text.AppendLine("[LogWindow]");
                foreach (var line in logWindow.Lines.Skip(Math.Max(0, logWindow.Lines.Count - 5)))
                {
                    text.AppendLine("  " + line);
                }
            }
            if (CurrencyManager.Instance != null)
            {
                text.AppendLine($"coins: {CurrencyManager.Instance.CurrentCurrency}");
            }
            foreach (var character in UnityEngine.Object.FindObjectsOfType<Character>())
            {
                text.AppendLine("fighter " + DescribeCharacter(character));
            }
            foreach (var fruit in UnityEngine.Object.FindObjectsOfType<FruitController>())
            {
                text.AppendLine($"fruit {fruit.name} at {Format(fruit.transform.position)}");
            }
            foreach (var bird in UnityEngine.Object.FindObjectsOfType<BirdController>())
            {
                text.AppendLine($"bird {bird.BirdType} at {Format(bird.transform.position)}");
            }
            foreach (var projectile in UnityEngine.Object.FindObjectsOfType<ProjectileController>().Where(InFlight))
            {
                text.AppendLine($"projectile {projectile.name} at {Format(projectile.transform.position)}");
            }
            return text.ToString().TrimEnd();
        }

        private static bool InFlight(ProjectileController projectile)
        {
            var body = projectile.GetComponent<Rigidbody2D>();
            return body != null && body.simulated && body.velocity.magnitude > 0.1f;
        }

        private static string DescribeCharacter(Character character)
        {
            ICharacter fighter = character;
            var health = fighter.HealthComponent;
            var turn = fighter.CanShoot ? ", to shoot" : "";
            return $"{character.transform.root.name} ({character.transform.root.tag}) at {Format(character.transform.position)}: health {health.CurrentCharacterHealth:0.#}/{Make.Get<float>(health, "_maxCharacterHealth"):0.#}, {fighter.CurrentCharacterState}{turn}";
        }

        private static string DescribeButton(Button button)
        {
            var label = button.GetComponentInChildren<TextMeshProUGUI>();
            var described = button.name;
            if (label != null && !string.IsNullOrWhiteSpace(label.text) && label.text.Trim() != button.name)
            {
                described += $" \"{label.text.Replace("\n", " ").Trim()}\"";
            }
            return CanPress(button) ? described : described + " (disabled)";
        }

        private static string Format(Vector3 position)
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:0.0}, {1:0.0})", position.x, position.y);
        }

        // Shown: active and not faded out by a CanvasGroup above it.
        private static bool IsShown(GameObject gameObject)
        {
            if (!gameObject.activeInHierarchy)
            {
                return false;
            }
            for (var t = gameObject.transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && group.alpha <= 0f)
                {
                    return false;
                }
            }
            return true;
        }

        private static bool CanPress(Button button)
        {
            if (!button.interactable || !button.enabled)
            {
                return false;
            }
            for (var t = button.transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && (!group.interactable || !group.blocksRaycasts))
                {
                    return false;
                }
            }
            return true;
        }

        private static string Path(Transform transform)
        {
            return transform.parent == null ? transform.name : Path(transform.parent) + "/" + transform.name;
        }
    }
}
