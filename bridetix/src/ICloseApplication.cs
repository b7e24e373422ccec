/*
 * Platform contract for ending the app, implemented on Android by MainActivity.
 */
namespace bridetix
{
    public interface ICloseApplication
    {
        void CloseApplication();
    }
}
