/*
 * Relays match events between players through Photon RPCs and applies them to the local PvP game
 * mode and network manager. Each Send method calls an RPC by its method-name string. The target is
 * either all clients, sender included, or only the other clients. The matching [PunRPC] method
 * then runs on each receiver and forwards the call to PvPGameMode or PhotonNetworkManager. Those
 * two targets are found lazily with FindObjectOfType and cached after the first successful lookup.
 * The first instance to wake becomes the static Instance.
 */
using Assets.Scripts;
using GameManagment.GameModeModule.Enums;
using GameManagment.GameModeModule.TypeOfGameMode;
using UnityEngine;

namespace CharacterModule
{
    [RequireComponent(typeof(PhotonView))]
    public class NetworkContainer : MonoBehaviour
    {
        private static NetworkContainer _instance;
        private PhotonView _view;
        private PvPGameMode _gameMode;
        private PhotonNetworkManager _punManager;

        public static NetworkContainer Instance => _instance;

        private void Awake()
        {
            // The first instance wins; later ones still run their RPCs but cannot be reached
            // through Instance.
            if (_instance == null)
            {
                _instance = this;
            }

            _view = GetComponent<PhotonView>();
        }

        private void OnApplicationPause(bool pause)
        {
            // On resume from pause, a client that is no longer in a room ends the match as if the
            // opponent had left.
            if (!pause)
            {
                if (!PhotonNetwork.inRoom)
                {
                    FindGameMode();
                    if(_gameMode == null)
                    {
                        Debug.LogWarning("Game mode not found!");
                        return;
                    }

                    _gameMode.FinishGameWhenOpponentLeave();
                }
            }
        }

        /// <summary>
        /// [PunRPC] methods are invoked by name from the Send methods below, so renaming one
        /// without changing its string breaks the call.
        /// </summary>
        [PunRPC]
        private void BeginGame()
        {
            FindGameMode();

            if (_gameMode == null)
            {
                Debug.LogWarning("Game mode not found!");
                return;
            }

            _gameMode.StartGame();
        }

        [PunRPC]
        private void ChangeCharacterTags(int leftCharacterId, int rightCharacterId)
        {
            FindGameMode();

            _gameMode.SetTagsForCharacters(leftCharacterId, rightCharacterId);
        }

        [PunRPC]
        private void SelectCharater(string leftCharacterId, string rightCharacterId)
        {
            FindPunManager();
            _punManager.SelectCharacters(leftCharacterId, rightCharacterId);
        }

        [PunRPC]
        private void SyncMap(int mapIndex)
        {
            FindPunManager();
            _punManager.ClientSetupMap(mapIndex);
        }

        [PunRPC]
        private void ChangeSide(GameModeSide side)
        {
            Debug.Log("change side rpc");
            FindGameMode();
            _gameMode.ChangeSide(side);
        }

        private void FindGameMode()
        {
            // Cached once found; while no game mode exists, the scene is searched again on every
            // call.
            if(_gameMode == null)
            {
                _gameMode = FindObjectOfType<PvPGameMode>();
            }
        }

        private void FindPunManager()
        {
            if(_punManager == null)
            {
                _punManager = FindObjectOfType<PhotonNetworkManager>();
            }
        }
        
        public void SendStartGame()
        {
            // PhotonTargets.All runs BeginGame on every client, this one included, so the sender
            // also starts the game through the RPC.
            _view.RPC("BeginGame", PhotonTargets.All);
        }
        
        public void SendChangeCharacerTags(int leftCharacterId, int rightCharacterId)
        {
            // Others only, so this client does not run ChangeCharacterTags from this call.
            _view.RPC("ChangeCharacterTags", PhotonTargets.Others, leftCharacterId, rightCharacterId);
        }

        public void SelectCharacter(string leftCharacterId, string rightCharacterId)
        {
            // Targets the RPC spelled SelectCharater, which matches the method name above.
            _view.RPC("SelectCharater", PhotonTargets.Others, leftCharacterId, rightCharacterId);
        }

        public void SendSyncMap(int mapIndex)
        {
            // Every client, sender included, sets up the map from the same index.
            _view.RPC("SyncMap", PhotonTargets.All, mapIndex);
        }

        public void SendChangeSide(GameModeSide side)
        {
            _view.RPC("ChangeSide", PhotonTargets.All, side);
        }

        /// <summary>
        /// Ends the match locally through the game mode, if one exists; no RPC is sent.
        /// </summary>
        public void PlayerDisconnected()
        {
            FindGameMode();
            if(_gameMode != null)
            {
                _gameMode.FinishGameWhenOpponentLeave();
            }
        }
    }
}
