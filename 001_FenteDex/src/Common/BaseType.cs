/*
 * Holds a shared constant that marks an invalid dataset index.
 */
namespace Common
{
    public class BaseType
    {
        public const uint INVALID_DATASET_INDEX = 0xFFFFFF;
    }
}
