// Stand-in for Unity's KeyCode enum (UnityEngine), only the keys the game reads.
namespace UnityEngine
{
    public enum KeyCode
    {
        P = 112
    }
}
