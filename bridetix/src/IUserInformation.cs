/*
 * Platform contract giving a device ID, a primary email and a user ID.
 */
using System.Threading.Tasks;

namespace bridetix
{
    public interface IUserInformation
    {
        Task<string> GetDeviceID();
        Task<string> GetPrimaryemail();
        string Id { get; }
    }
}
