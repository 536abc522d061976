/*
 * Serializable pairing of each side's PhotonPlayer with the id of the player chosen for that side.
 * The constructor copies its four arguments into the fields, left pair first and then right pair.
 */
using System;
using UnityEngine;

namespace Assets.Scripts
{
    [Serializable]
    public class NetworkPlayersData
    {
        public PhotonPlayer LeftNetData;
        public string LeftSelectedPlayerId;
        public PhotonPlayer RightNetData;
        public string RightSelectedPlayerId;

        public NetworkPlayersData(PhotonPlayer leftNetData, string selectedLeftPlayerId, PhotonPlayer rightNetData,
            string selectedRightPlayerId)
        {
            LeftNetData = leftNetData;
            LeftSelectedPlayerId = selectedLeftPlayerId;
            RightNetData = rightNetData;
            RightSelectedPlayerId = selectedRightPlayerId;
        }
    }
}
