using System;
using CharacterModule;
using GameEnvironment;
using Scripts.UI.Menu;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Assets.Scripts
{
    /// <summary>
    /// Connects to Photon at start and pairs two players in a room. The master client (the first in
    /// the room) plays the left fighter and tells the other client both characters and the map
    /// through the NetworkContainer, so both start the same match.
    /// </summary>
    public class PhotonNetworkManager : MonoBehaviour
    {
        // The player property that carries the character the player chose before joining.
        private const string SelectedCharacterKey = "SelectedCharacter";
        private const byte PlayersInRoom = 2;
        // Both clients create their own container, so it gets the same view id on both.
        private const int NetworkContainerViewId = 999;

        private static PhotonNetworkManager _instance;

        [SerializeField]
        private NetworkContainer _networkContainerPrefab;

        private string _selectedCharacterId;
        private bool _isWaitingForPlayers;

        public static PhotonNetworkManager Instance => _instance;

        public bool LoggedIn { get; private set; }

        public event Action<bool> OnAuthResult;

        public event Action<NetworkPlayersData> OnReadyForPlaing;

        private void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
            }
        }

        private void Start()
        {
            PhotonNetwork.ConnectUsingSettings(Application.version);
        }

        private void OnConnectedToMaster()
        {
            LoggedIn = true;
            OnAuthResult?.Invoke(true);
        }

        private void OnFailedToConnectToPhoton(DisconnectCause cause)
        {
            Debug.Log("Photon connection failed: " + cause);
            LoggedIn = false;
            OnAuthResult?.Invoke(false);
        }

        /// <summary>
        /// Looks for an opponent. With no connection nobody is found, so the caller's own timer
        /// decides what happens next.
        /// </summary>
        public void JoinRandomRoom(string characterId)
        {
            _selectedCharacterId = characterId;
            if (!LoggedIn)
            {
                Debug.Log("Photon is not connected: no opponent can be found");
                return;
            }

            _isWaitingForPlayers = true;
            if (NetworkContainer.Instance == null)
            {
                var container = Instantiate(_networkContainerPrefab);
                container.GetComponent<PhotonView>().viewID = NetworkContainerViewId;
            }

            PhotonNetwork.player.NickName = GetPlayerNickName();
            PhotonNetwork.player.SetCustomProperties(new Hashtable { { SelectedCharacterKey, characterId } });
            PhotonNetwork.JoinRandomRoom();
        }

        // A room joined after the search was stopped is left at once.
        private void OnJoinedRoom()
        {
            if (!_isWaitingForPlayers)
            {
                PhotonNetwork.LeaveRoom();
            }
        }

        private void OnPhotonRandomJoinFailed(object[] codeAndMessage)
        {
            if (_isWaitingForPlayers)
            {
                PhotonNetwork.CreateRoom(null, new RoomOptions { MaxPlayers = PlayersInRoom }, null);
            }
        }

        /// <summary>
        /// The master client learns the opponent's character from its player property, then sends
        /// both characters and its map to the other client.
        /// </summary>
        private void OnPhotonPlayerConnected(PhotonPlayer otherPlayer)
        {
            if (!_isWaitingForPlayers || !PhotonNetwork.isMasterClient)
            {
                return;
            }

            _isWaitingForPlayers = false;
            var otherCharacterId = (string)otherPlayer.CustomProperties[SelectedCharacterKey];
            var mapIndex = EnvironmentController.Instance.GetIndexByMap(EnvironmentController.Instance.CurrentMap);
            NetworkContainer.Instance.SendSyncMap(mapIndex);
            NetworkContainer.Instance.SelectCharacter(_selectedCharacterId, otherCharacterId);
            OnReadyForPlaing?.Invoke(new NetworkPlayersData(PhotonNetwork.player, _selectedCharacterId, otherPlayer, otherCharacterId));
        }

        private void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
        {
            if (NetworkContainer.Instance != null)
            {
                NetworkContainer.Instance.PlayerDisconnected();
            }
        }

        /// <summary>
        /// Called on the other client through the NetworkContainer: the master client plays the
        /// left character, this client the right one.
        /// </summary>
        public void SelectCharacters(string leftCharacterId, string rightCharacterId)
        {
            if (!_isWaitingForPlayers)
            {
                return;
            }

            _isWaitingForPlayers = false;
            OnReadyForPlaing?.Invoke(new NetworkPlayersData(PhotonNetwork.otherPlayers[0], leftCharacterId, PhotonNetwork.player, rightCharacterId));
        }

        /// <summary>
        /// Called on both clients through the NetworkContainer, so they fight on the master's map.
        /// </summary>
        public void ClientSetupMap(int mapIndex)
        {
            var map = EnvironmentController.Instance.GetMapByIndex(mapIndex);
            MenuController.Instance.SetTextColors(map.TextsColor);
        }

        /// <summary>
        /// Stops the search and leaves the room, so a late opponent cannot join this player.
        /// </summary>
        public void StopWaitingForPlayers()
        {
            _isWaitingForPlayers = false;
            if (PhotonNetwork.inRoom)
            {
                PhotonNetwork.LeaveRoom();
            }
        }

        public string GetPlayerNickName()
        {
            if (string.IsNullOrEmpty(PhotonNetwork.player.NickName))
            {
                PhotonNetwork.player.NickName = "Player" + UnityEngine.Random.Range(10, 99999);
            }

            return PhotonNetwork.player.NickName;
        }

        public string GetPlayerSelectedCharacterId()
        {
            return _selectedCharacterId;
        }

        /// <summary>
        /// Destroys the containers left from the last search; the next search creates a new one.
        /// </summary>
        public void ClearNetworkContainers()
        {
            var containers = FindObjectsOfType<NetworkContainer>();
            for (int i = 0; i < containers.Length; i++)
            {
                Destroy(containers[i].gameObject);
            }
        }
    }
}
