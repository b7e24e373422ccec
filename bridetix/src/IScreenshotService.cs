/*
 * Platform contract that renders a Forms view into image bytes asynchronously.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace bridetix
{
    public interface IScreenshotService
    {
        Task<byte[]> CaptureScrollViewAsync(View view);
    }
}
