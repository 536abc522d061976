// Stand-in for Unity's Sprite (UnityEngine): a named blank placeholder, since no art is loaded.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        // Not Unity API (Unity makes sprites with Sprite.Create): the host program makes named placeholders.
        public Sprite(string name)
        {
            this.name = name;
        }
    }
}
