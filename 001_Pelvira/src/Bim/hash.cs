/*
 * Names five hash algorithms, numbered from 1 so that 0 has no name.
 */
namespace Pelvira.Bim
{
    public static class Hash
    {
        public enum HashAlgorithm
        {
            SHA2_512 = 1,
            XXH32 = 2,
            XXH64 = 3,
            XXH3_64 = 4,
            XXH3_128 = 5,
        }
    }
}
