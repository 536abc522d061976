/*
 * Unity MonoBehaviour that exposes a parameterless public ChangeShowState method for other code to
 * call.
 */
using UnityEngine;

namespace Scripts.UI.Coins
{
    public class CoinsHelper : MonoBehaviour
    {
        public void ChangeShowState()
        {
        }
    }
}
