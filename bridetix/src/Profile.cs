/*
 * Holds a digit count plus register and temporary ID strings as plain properties.
 */
namespace bridetix
{
    public class Profile
    {
        public int numberDigit { get;set; }
        public string registerID { get; set; }
        public string tmpID { get; set; }
    }
}
