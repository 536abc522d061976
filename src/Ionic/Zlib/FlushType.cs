/*
 * Zlib flush modes. None is zero, and the later members count upward.
 */
namespace Ionic.Zlib
{
    public enum FlushType
    {
        None = 0,
        Partial,
        Sync,
        Full,
        Finish
    }
}
