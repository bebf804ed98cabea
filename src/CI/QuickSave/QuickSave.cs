namespace CI.QuickSave
{
    /// <summary>
    /// Encoding types
    /// </summary>
    public enum CompressionType
    {
        /// <summary>
        /// No encoding is performed
        /// </summary>
        None = 0,

        /// <summary>
        /// Gzip is used to compress the data
        /// </summary>
        Gzip
    }

    /// <summary>
    /// Encryption types
    /// </summary>
    public enum EncryptionType
    {
        /// <summary>
        /// No encryption is performed
        /// </summary>
        None = 0,

        /// <summary>
        /// AES encryption is performed
        /// </summary>
        Aes,

        /// <summary>
        /// Encode the data using Base64
        /// </summary>
        Base64
    }
}
