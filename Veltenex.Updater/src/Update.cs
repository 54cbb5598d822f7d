/*
 * Checks a remote XML feed for a newer version and, if the user agrees, opens the download link in
 * the browser. Run counts launches in persisted settings, asks once for consent, and polls at most
 * every seven days unless forced. RunBackGround queues the same unforced check on the thread pool.
 * The feed's first Updates element is scanned for Version and URL children. A newer version plus a
 * URL triggers a download prompt.
 */
using System;
using System.Windows.Forms;
using System.Net;
using System.Threading;
using System.Xml;

namespace Veltenex.Updater
{
    public static class Update
    {
        public static void Run(UpdateProfile Profile) { Run(Profile, false); }
        public static void RunBackGround(UpdateProfile Profile) { ThreadPool.QueueUserWorkItem(RunBack, Profile); }
        /// <summary>
        /// Exceptions escaping the background check are discarded so they do not end the worker
        /// thread.
        /// </summary>
        private static void RunBack(object Profile)
        {
            try
            {
                Run((UpdateProfile)Profile);
            }
            catch (Exception) { }
        }

        public static void Run(UpdateProfile Profile, bool Force)
        {
            // The counter persists through the Save calls below. Checks begin at the fifth launch
            // and, since nothing here resets the counter, stay eligible afterwards.
            Properties.Settings.Default.RunCount++;
            if (Properties.Settings.Default.RunCount >= 5 || Force)
            {
                if (!Properties.Settings.Default.CheckForUpdates && !Force)
                {
                    // Consent is recorded only on Yes, so a No leaves CheckForPrompted false and
                    // the question returns on the next eligible launch.
                    if (!Properties.Settings.Default.CheckForPrompted)
                    {
                        DialogResult answer = MessageBox.Show(
                        "Do you want this program to check for updates?",
                        SConfig.Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                        if (answer == DialogResult.Yes)
                        {
                            Properties.Settings.Default.CheckForPrompted = true;
                            Properties.Settings.Default.CheckForUpdates = true;
                        }
                    }
                    Properties.Settings.Default.Save();
                }
                if (Properties.Settings.Default.CheckForUpdates || Force) 
                {
                    // Unforced checks run only when the last one is at least seven days old. For
                    // example, a LastCheck on day 1 allows the next check from day 8.
                    if (Properties.Settings.Default.LastCheck <= DateTime.Now.AddDays(-7) || Force)    
                    {
                        try
                        {
                            HttpWebRequest Request = (HttpWebRequest)HttpWebRequest.Create(Profile.UpdateURL);
                            HttpWebResponse Response = (HttpWebResponse)Request.GetResponse();

                            XmlDocument doc = new XmlDocument();
                            // Stops the parser from resolving external entities or DTDs that the
                            // downloaded feed references.
                            doc.XmlResolver = null;
                            doc.Load(Response.GetResponseStream());
                            Response.Close();

                            XmlNodeList Updates = doc.GetElementsByTagName("Updates");
                            // Returns without stamping LastCheck or saving, so the next launch
                            // checks again.
                            if (Updates.Count < 1) return;
                            XmlNode Update = Updates[0];


                            bool HasUpdate = false;
                            string URL = null;
                            // Any newer Version child sets HasUpdate, and the last URL child wins.
                            // A malformed version string makes the Version constructor throw,
                            // which lands in the catch below.
                            for (int i = 0; i < Update.ChildNodes.Count; i++)
                            {
                                switch (Update.ChildNodes[i].Name)
                                {
                                    case "Version":
                                        string verstr = Update.ChildNodes[i].InnerText;
                                        // Compares numerically by component, so a current 1.2
                                        // against a feed value of 1.10 counts as newer.
                                        Version version = new Version(verstr);
                                        if (Profile.Version < version) HasUpdate = true;
                                        break;
                                    case "URL":
                                        URL = Update.ChildNodes[i].InnerText;
                                        break;
                                    default:
                                        break;
                                }
                            }
                            if (HasUpdate && URL!=null)
                            {
                                DialogResult result = MessageBox.Show(
                                "A Version is avilable. Do you want to download it now?",
                                SConfig.Title, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                                if (result == DialogResult.Yes)
                                {
                                    Uri downloadUri;
                                    // Only absolute http or https addresses are handed to the
                                    // shell to open.
                                    if (Uri.TryCreate(URL, UriKind.Absolute, out downloadUri)
                                        && (downloadUri.Scheme == Uri.UriSchemeHttp || downloadUri.Scheme == Uri.UriSchemeHttps))
                                    {
                                        System.Diagnostics.Process.Start(downloadUri.AbsoluteUri);
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            if (Properties.Settings.Default.ShowError)
                            {
                                MessageBox.Show(string.Format("Update Error: {0}", e.Message), SConfig.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                        // Stamped after success or failure alike, so a failing feed is retried
                        // only after another seven days.
                        Properties.Settings.Default.LastCheck = DateTime.Now;
                        Properties.Settings.Default.Save();
                    }
                }
                else
                {
                    // Persists the incremented RunCount even when checks are off.
                    Properties.Settings.Default.Save();
                }
            }
            else
            {
                Properties.Settings.Default.Save();
            }
        }
    }
}
