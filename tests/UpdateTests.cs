/*
 * Runs Update.Run against a local HTTP feed that answers one request, then uses the listener's
 * task and the shared settings to check whether the feed was fetched. A forced run fetches it and
 * moves LastCheck forward; an unforced first run only counts itself.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Veltenex.Updater;
using Xunit;

public class UpdateTests
{
    // Serves one request of a feed whose version is not newer than the profile's, so no dialog opens.
    static Task ServeFeed(HttpListener listener, out UpdateProfile profile)
    {
        // Binding port 0 and then stopping finds a free port for HttpListener, which cannot pick
        // one itself.
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        string url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
        free.Stop();
        listener.Prefixes.Add(url);
        listener.Start();
        profile = new UpdateProfile { UpdateURL = url + "feed.xml", Version = new Version(1, 0) };
        return Task.Run(() =>
        {
            HttpListenerContext ctx = listener.GetContext();
            byte[] feed = Encoding.UTF8.GetBytes("<Updates><Version>1.0</Version><URL>http://127.0.0.1/</URL></Updates>");
            ctx.Response.OutputStream.Write(feed, 0, feed.Length);
            ctx.Response.Close();
        });
    }

    [Fact]
    public async Task ForcedRunFetchesTheFeed()
    {
        UpdateProfile profile;
        using (var listener = new HttpListener())
        {
            Task served = ServeFeed(listener, out profile);
            DateTime before = DateTime.Now;
            Update.Run(profile, true);
            // WhenAny returns the served task only if the request came within 5 seconds.
            Assert.Same(served, await Task.WhenAny(served, Task.Delay(5000)));
            Assert.True(Veltenex.Updater.Properties.Settings.Default.LastCheck >= before);
        }
    }

    [Fact]
    public void UnforcedRunBeforeTheFifthFetchesNothing()
    {
        var settings = Veltenex.Updater.Properties.Settings.Default;
        // The settings instance is shared, so these values are reset to make this run the first
        // one counted.
        settings.RunCount = 0;
        settings.CheckForUpdates = false;
        UpdateProfile profile;
        using (var listener = new HttpListener())
        {
            Task served = ServeFeed(listener, out profile);
            Update.Run(profile);
            Assert.Equal(1, settings.RunCount);
            // The listener's task is still waiting, so no request was made.
            Assert.False(served.IsCompleted);
        }
    }
}
