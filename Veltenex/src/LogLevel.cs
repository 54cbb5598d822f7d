/// <summary>
/// Emergency is 0 and Debug is 7; lower values mean more severe.
/// </summary>
public enum LogLevel
{
    Emergency,  //system is unusable
    Alert,      //should be corrected immediately
    Critical,   //critical conditionals
    Error,      //some error
    Warning,    //There's something the user should know
    Notice,     //Something is happening that is infrequent but not an error
    Information,//Generally informational messages
    Debug       //debugging information
}
