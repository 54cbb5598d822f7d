/*
 * Holds a single title for the whole process in static state; reading it gives an empty string
 * while it is unset or null.
 */
namespace Veltenex
{
    public static class SConfig
    {
        public static string Title
        {
            get
            {
                return (_Title == null) ? string.Empty : _Title;
            }
            set
            {
                _Title = value;
            }
        }
        private static string _Title = null;
    }
}
