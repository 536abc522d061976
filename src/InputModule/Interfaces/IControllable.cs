/*
 * An object driven by UserInputManager. The manager binds and unbinds it and passes the pointer
 * positions for drag begin, update and end. It can also trigger a skill.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace InputModule.Interfaces
{
    public interface IControllable
    {
        void Bineded(UserInputManager manager);
        void Unbineded(UserInputManager manager);
        void BeginDrag(Vector2 pointerPosition);
        void UpdatePointerPosition(Vector2 pointerPosition);
        void EndDrag(Vector2 pointerPosition);

        void ActivateSkill();
    }
}
