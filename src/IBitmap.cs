/*
 * A read-only boolean grid whose cells are read through the [x, y] indexer.
 */
using UnityEngine;

public interface IBitmap
{
    int Width { get; }
    int Height { get; }
    bool this[int x, int y] { get; }
}
