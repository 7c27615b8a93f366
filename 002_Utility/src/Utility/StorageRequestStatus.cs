/*
 * Lists the states of a storage request: pending, succeeded, failed or required, stored in one
 * byte.
 */
namespace Alretra.Rabbit.Utility
{
    public enum StorageRequestStatus : byte
    {
        Pending,
        Sucess,
        Faild,
        Required
    }
}
