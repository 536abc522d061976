// Stand-in for Unity's Slider (UnityEngine.UI): the game only holds a reference to one.
namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
    }
}
