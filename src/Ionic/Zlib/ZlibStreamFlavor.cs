namespace Ionic.Zlib
{
    /// <summary>
    /// Stream wrapping formats. All three values are explicit, so zero is not a named member.
    /// </summary>
    enum ZlibStreamFlavor { ZLIB = 1950, DEFLATE = 1951, GZIP = 1952 }
}
