/*
 * Progress results of a deflate step, with explicit values from zero to three.
 */
namespace Ionic.Zlib
{
    enum BlockState
    {
        NeedMore = 0,
        BlockDone = 1,
        FinishStarted = 2,
        FinishDone = 3,
    }
}
