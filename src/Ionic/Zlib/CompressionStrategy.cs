namespace Ionic.Zlib
{
    /// <summary>
    /// Describes the strategy the compressor uses.
    /// </summary>
    public enum CompressionStrategy
    {
        /// <summary>
        /// The default strategy. This is suitable for most compression scenarios.
        /// </summary>
        Default = 0,

        /// <summary>
        /// The Filtered strategy is intended to be used most effectively with data produced by a
        /// filter or predictor.
        /// </summary>
        Filtered = 1,

        /// <summary>
        /// Using HuffmanOnly will force the compressor to do Huffman encoding only, with no
        /// string matching.
        /// </summary>
        HuffmanOnly = 2,
    }
}
