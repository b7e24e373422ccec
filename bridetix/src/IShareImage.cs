/*
 * Platform contract for sharing an image's bytes or a text message.
 */
using System.Threading.Tasks;

namespace bridetix
{
    public interface IShareImage
    {
        Task Share(byte[] bitmapData);
        Task ShareToFriend(string message);
    }
}
