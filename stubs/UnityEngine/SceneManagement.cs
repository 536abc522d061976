// Stand-in for Unity's UnityEngine.SceneManagement: the game has one scene, built by the host program.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
    }
}
