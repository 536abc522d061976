/// <summary>
/// Byte codes for the mode and two secret entries. Keep 0, 1 and 2 distinct, since each code
/// identifies one entry.
/// </summary>
public static class EncryptionDataParameters
{
    public const byte Mode = 0;
    public const byte Secret1 = 1;
    public const byte Secret2 = 2;
}

/// <summary>
/// Modes to configure Photon encryption
/// </summary>
public enum EncryptionMode
{
    /// <summary> Encrypts all outgoing payloads (not the message headers). Incoming encrypted data will be decrypted. </summary>
    PayloadEncryption = 0,
    /// <summary> Encrypts all datagrams. Headers and payloads. Incoming encrypted data will be decrypted. </summary>
    DatagramEncryption = 10,
}
