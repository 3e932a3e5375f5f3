using System.IO;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters;

/// <summary>
/// Encrypts the short secrets that documents keep, as the password of a macro, with the coder the
/// project data is stored by.
/// </summary>
internal static class CryptoService
{
    private static readonly IEncryptor Coder = new AesCoder();

    public static byte[] Encrypt(byte[] data)
    {
        using var input = new MemoryStream(data);
        using var output = new MemoryStream();
        Coder.Encrypt(input, output);
        return output.ToArray();
    }

    public static byte[] Decrypt(byte[] data)
    {
        using var input = new MemoryStream(data);
        using var output = new MemoryStream();
        Coder.Decrypt(input, output);
        return output.ToArray();
    }
}
