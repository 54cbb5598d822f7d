/*
 * Holds what Update.Run reads: the feed address and the running version.
 */
using System;

namespace Veltenex.Updater
{
    public class UpdateProfile
    {
        public string UpdateURL = "";
        public Version Version = null;
        public int InterValDays = 7;
    }
}
