/*
 * Computes the checksum by table lookup. The static table is built once from the polynomial,
 * HashCore folds each byte into crc, and HashFinal inverts the result and emits it big-endian. The
 * constructor calls Initialize, so the first hash starts from the proper value.
 */
using System.Security.Cryptography;

namespace SingleFeeder
{
    /// <summary>
    /// CRC-32 checksum (IEEE 802.3, polynomial 0xEDB88320) as a hash algorithm; the hash is the
    /// four bytes of the checksum, most significant first.
    /// </summary>
    public class CRC32 : HashAlgorithm
    {
        private const uint polynomial = 0xEDB88320;
        private static readonly uint[] table = BuildTable();
        private uint crc;

        public CRC32()
        {
            HashSizeValue = 32;
            Initialize();
        }

        private static uint[] BuildTable()
        {
            var result = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint value = i;
                for (int bit = 0; bit < 8; bit++)
                    value = (value & 1) != 0 ? (value >> 1) ^ polynomial : value >> 1;
                result[i] = value;
            }
            return result;
        }

        public override void Initialize()
        {
            // The CRC-32 standard starts from all ones.
            crc = 0xFFFFFFFF;
        }

        protected override void HashCore(byte[] array, int ibStart, int cbSize)
        {
            for (int i = ibStart; i < ibStart + cbSize; i++)
                crc = (crc >> 8) ^ table[(crc ^ array[i]) & 0xFF];
        }

        protected override byte[] HashFinal()
        {
            // Final inversion. For example, "123456789" gives CBF43926, emitted as CB F4 39 26.
            uint value = ~crc;
            return new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }
    }
}
