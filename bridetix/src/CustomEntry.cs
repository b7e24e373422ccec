/*
 * Declares an Entry subclass that adds nothing to Xamarin.Forms.Entry.
 */
using Xamarin.Forms;

namespace bridetix
{
    public class CustomEntry : Xamarin.Forms.Entry
    {
        public CustomEntry()
        {
        }
    }
}
