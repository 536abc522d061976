using UnityEngine;

namespace Scripts.UI.OponentPointer
{
    /// <summary>
    /// Marks the fighter being aimed at: _pointer follows the target (the opponent's head) at
    /// _offset and is hidden while there is no target or the target is gone.
    /// </summary>
    public class OponentPointer : MonoBehaviour
    {
        [SerializeField] private Transform _pointer;
        [SerializeField] private Vector3 _offset;

        private Transform _opponent;

        public void SetOpponent(Transform opponent)
        {
            _opponent = opponent;
            LateUpdate();
        }

        private void LateUpdate()
        {
            bool hasOpponent = _opponent != null;
            if (_pointer.gameObject.activeSelf != hasOpponent)
            {
                _pointer.gameObject.SetActive(hasOpponent);
            }
            if (hasOpponent)
            {
                _pointer.position = _opponent.position + _offset;
            }
        }
    }
}
