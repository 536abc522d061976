namespace Ionic.Zlib
{
    /// <summary>
    /// Compress is zero, so it is the default if the value is left unset.
    /// </summary>
    public enum CompressionMode
    {
        /// <summary>
        /// Used to specify that the stream should compress the data.
        /// </summary>
        Compress,

        /// <summary>
        /// Used to specify that the stream should decompress the data.
        /// </summary>
        Decompress,
    }
}
