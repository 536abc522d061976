/*
 * Builds, on the canvas passed in, the options menu and five popup panels, and fills each helper
 * component's private fields by name through Make.Add. Build creates the options menu and the
 * leave-battle popup first and returns nothing for them. It then builds the other four and hands
 * their helpers back in a Parts object for MenuController to hold. Each panel is a child of the
 * canvas under a fixed object name.
 */
using GameManagment;
using Scripts.UI.Messages;
using Scripts.UI.Options;
using TMPro;
using UnityEngine;

namespace GameHost
{
    // The options menu and the popups: Facebook, new version, leave battle, message, looking for players.
    internal static class MenuPopups
    {
        // The popups MenuController holds.
        public sealed class Parts
        {
            public FacebookPopupPresenter Facebook;
            public UpdateVersionPopup UpdateVersion;
            public PopupMessage Popup;
            public FindingPlayersPanel FindingPlayers;
        }

        /// <summary>
        /// The object initializer runs its calls in the order written, so the canvas gets its
        /// panels in this order: options, leave battle, Facebook, new version, message, finding
        /// players.
        /// </summary>
        public static Parts Build(Transform canvas)
        {
            BuildOptionsMenu(canvas);
            BuildLeaveBattlePopup(canvas);
            return new Parts
            {
                Facebook = BuildFacebookPopup(canvas),
                UpdateVersion = BuildUpdateVersionPopup(canvas),
                Popup = BuildPopupMenu(canvas),
                FindingPlayers = BuildFindingPlayersPanel(canvas),
            };
        }

        // The helper places and wires the buttons for the main menu or for a match. The four corner buttons
        // are the cheat sequence that opens the log window.
        private static void BuildOptionsMenu(Transform canvas)
        {
            var panel = Make.Panel("OptionsMenu", canvas).transform;
            Make.Text("Title", panel, "Options");

            // One SocialItems rect serves twice: it carries the SocialNetworks component and is
            // also handed to OptionsHelper as _socialItemsRoot.
            var social = Make.Rect("SocialItems", panel);
            var facebook = Make.Button("Facebook", social, "Connect to Facebook");
            Make.Add<SocialNetworks>(social,
                ("_fbButton", facebook),
                ("_connectImage", Make.Sprite("FacebookConnect")),
                ("_disconnectImage", Make.Sprite("FacebookDisconnect")),
                ("_fbLabel", facebook.GetComponentInChildren<TextMeshProUGUI>()));

            // OptionsHelper takes RectTransforms, not Buttons, for its buttons. Its
            // _continueButton field receives the LeaveBattle button.
            Make.Add<OptionsHelper>(panel,
                ("_continueButton", Make.Button("LeaveBattle", panel, "Leave battle").GetComponent<RectTransform>()),
                ("_closeButton", Make.Button("Close", panel, "Close").GetComponent<RectTransform>()),
                ("_exitButton", Make.Button("Exit", panel, "X").GetComponent<RectTransform>()),
                ("_socialItemsRoot", social),
                ("_resotrePurchasesButton", Make.Button("RestorePurchases", panel, "Restore purchases").GetComponent<RectTransform>()),
                ("_versionText", Make.Text("VersionText", panel)));

            // Each array index pairs a button with its corner. For example, index 0 is the button
            // "CornerLeftUpper" with RectType.LeftUpper. CheatOptions gets the containers in this
            // order.
            var corners = new[] { RectType.LeftUpper, RectType.RightUpper, RectType.LeftBottom, RectType.RightBottom };
            var containers = new CheatSecretContainer[corners.Length];
            for (int i = 0; i < corners.Length; i++)
            {
                // The corner buttons get no label, unlike the other buttons on the panel.
                containers[i] = new CheatSecretContainer
                {
                    ContainerButton = Make.Button("Corner" + corners[i], panel),
                    RectType = corners[i],
                };
            }
            Make.Add<CheatOptions>(panel, ("_containers", containers));
        }

        private static FacebookPopupPresenter BuildFacebookPopup(Transform canvas)
        {
            var panel = Make.Panel("FacebookPopup", canvas).transform;
            // The connected and disconnected messages are separate subpanels under one panel. Each
            // has its own OK button, and the presenter gets both.
            var connected = Make.Rect("ConnectedPopup", panel);
            Make.Text("Text", connected, "Connected to Facebook");
            var disconnected = Make.Rect("DisconnectedPopup", panel);
            Make.Text("Text", disconnected, "Disconnected from Facebook");
            return Make.Add<FacebookPopupPresenter>(panel,
                ("_connectedPopup", connected.gameObject),
                ("_disconnectedPopup", disconnected.gameObject),
                ("_connectedConfirmButton", Make.Button("ConnectedOK", connected, "OK")),
                ("_disconnectedConfirmButton", Make.Button("DisconnectedOK", disconnected, "OK")));
        }

        // Opened when the store page holds a newer version; the store link stays on this machine.
        private static UpdateVersionPopup BuildUpdateVersionPopup(Transform canvas)
        {
            var panel = Make.Panel("UpdateVersionPopup", canvas).transform;
            // In _messageText, {0} and {1} are format placeholders: by their wording, the new
            // version first, then the installed one.
            return Make.Add<UpdateVersionPopup>(panel,
                ("_textConponent", Make.Text("Message", panel)),
                ("_skipButton", Make.Button("Skip", panel, "Skip")),
                ("_storeButton", Make.Button("Update", panel, "Update")),
                ("_iosStorePath", "http://127.0.0.1/store"),
                ("_androidStorePath", "http://127.0.0.1/store"),
                ("_messageText", "New version {0} is available (yours: {1})"));
        }

        private static void BuildLeaveBattlePopup(Transform canvas)
        {
            var panel = Make.Panel("LeaveBattlePopup", canvas).transform;
            Make.Text("Text", panel, "Leave the battle?");
            Make.Add<PvpLeaveBattlePopup>(panel,
                ("_leaveButton", Make.Button("Leave", panel, "Leave")),
                ("_stayInGameButton", Make.Button("Stay", panel, "Stay")));
        }

        // A message with OK. The chest picture behind it is shown with every message.
        private static PopupMessage BuildPopupMenu(Transform canvas)
        {
            var panel = Make.Panel("PopupMenu", canvas).transform;
            var chest = Make.Image("ChestSpriteMask", panel, "ChestMask");
            // The chest picture starts inactive, so an unused popup does not show it.
            chest.gameObject.SetActive(false);
            return Make.Add<PopupMessage>(panel,
                ("_okButton", Make.Button("OK", panel, "OK")),
                ("ChestSpriteMask", chest.gameObject),
                ("_messageTMUGUI", Make.Text("Message", panel)));
        }

        // Shown while an online match is looked for; Cancel stops the search without a battle against the AI.
        private static FindingPlayersPanel BuildFindingPlayersPanel(Transform canvas)
        {
            var panel = Make.Panel("FindingPlayersPanel", canvas).transform;
            Make.Text("Title", panel, "Looking for an opponent...");
            // The lambda reads GameManager.Instance only when Cancel is clicked, not while the
            // panel is built. So GameManager does not have to exist yet when this runs.
            Make.Button("Cancel", panel, "Cancel", () => GameManager.Instance.StopLookingForOpponent(false));
            // The panel's _formattedText takes the waiting time as {0}, in seconds, and the result
            // is written into the Timer text.
            return Make.Add<FindingPlayersPanel>(panel,
                ("_formattedText", "Estimated waiting time: {0} sec."),
                ("_timerTextComponent", Make.Text("Timer", panel)));
        }
    }
}
