namespace Veltenex.Net.Server
{
    /// <summary>
    /// Syslog facilities in their numeric order; the priority is facility*8 + severity.
    /// </summary>
    public enum SyslogFacility
    {
        /// <summary>
        /// Values start at 0 with no gaps; inserting or reordering members changes the facility
        /// decoded.
        /// </summary>
        Kernel,     //kernel messages
        User,       //user-level messages
        Mail,       //mail system
        Daemon,     //system daemons
        Auth,       //security/authorization messages
        Syslog,     //messages generated internally by syslogd
        Printer,    //line printer subsystem
        News,       //network news subsystem
        UUCP,       //UUCP subsystem
        Cron,       //clock daemon (cron)
        AuthPriv,   //security/authorization messages
        FTP,        //FTP daemon
        NTP,        //NTP subsystem
        Audit,      //log audit
        Alert,      //log alert
        Clock,      //clock daemon
        /// <summary>
        /// Local0 is value 16 and Local7 is 23, so priority 191 is Local7 with severity 7.
        /// </summary>
        Local0,
        Local1,
        Local2,
        Local3,
        Local4,
        Local5,
        Local6,
        Local7
    }
}
