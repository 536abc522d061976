/*
 * Deflate configurations: store only, fast or slow.
 */
namespace Ionic.Zlib
{
    enum DeflateFlavor
    {
        Store,
        Fast,
        Slow
    }
}
