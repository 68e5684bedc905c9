/*
 * Integration tests that run the site as a separate process and check the default page over HTTP.
 * Site is an xUnit class fixture: its constructor launches start.sh, reads the base address and
 * polls it until it answers, and Dispose stops the process, so every test in DefaultPageTests
 * shares one running site. The tests inspect the page markup, fetch each referenced file, and post
 * the form back with hidden fields copied from a fresh GET.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace WebCtrls.Tests
{
    // Starts the site with the README's start command (start.sh) and stops it after the tests.
    public class Site : IDisposable
    {
        private Process m_Start;
        public string Address;

        public Site()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binary folder to the one holding start.sh; TrimEnd matters
            // because GetDirectoryName of a path ending in a slash only drops the slash instead of
            // moving up.
            while (!File.Exists(Path.Combine(root, "start.sh")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            ProcessStartInfo info = new ProcessStartInfo("bash", Path.Combine(root, "start.sh"));
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.EnvironmentVariables["PORT"] = "8091";
            m_Start = Process.Start(info);
            // ReadLine blocks until the script prints its first output line, which is taken as the
            // site address.
            Address = m_Start.StandardOutput.ReadLine();
            // Retries every second for three minutes; after the deadline the filter no longer
            // matches, so the WebException leaves the constructor.
            for (DateTime end = DateTime.Now.AddMinutes(3); ; System.Threading.Thread.Sleep(1000))
            {
                try
                {
                    Get(Address);
                    return;
                }
                catch (WebException) when (DateTime.Now < end)
                {
                }
            }
        }

        public string Get(string address)
        {
            return new WebClient { Encoding = Encoding.UTF8 }.DownloadString(address);
        }

        public void Dispose()
        {
            // kill sends its default termination signal to the bash process; the second wait makes
            // sure it has exited.
            Process.Start("kill", m_Start.Id.ToString()).WaitForExit();
            m_Start.WaitForExit();
        }
    }

    public class DefaultPageTests : IClassFixture<Site>
    {
        private Site m_Site;

        public DefaultPageTests(Site site)
        {
            m_Site = site;
        }

        private static string Field(string page, string name)
        {
            // Captures the value attribute of the tag with that name, and expects name to come
            // before value; a failed match yields an empty group, so the result is then an empty
            // string.
            return WebUtility.HtmlDecode(Regex.Match(page, "name=\"" + name + "\"[^>]*value=\"([^\"]*)\"").Groups[1].Value);
        }

        [Fact]
        public void FirstLoadShowsDemoUserWithItsReferencesAndStartupScript()
        {
            string page = m_Site.Get(m_Site.Address);

            Assert.Contains("<input id=\"myCTB\" class=\"ComboxTextBoxClass\" name=\"myCTB\" type=\"text\" value=\"DemoUser\" />", page);
            string head = page.Substring(0, page.IndexOf("</head>"));
            foreach (string reference in new[] { "src=\"/jquery/jquery.min.js\"", "src=\"/stubs/jquery.combobox.js\"", "href=\"/stubs/jquery.combobox.css\"" })
            {
                // Each reference must appear exactly once in the head.
                Assert.Single(Regex.Matches(head, Regex.Escape(reference)));
                // Splitting on quotes leaves the path at index 1, for example
                // /jquery/jquery.min.js; Get throws if that file cannot be fetched.
                m_Site.Get(new Uri(new Uri(m_Site.Address), reference.Split('"')[1]).ToString());
            }
            Assert.Contains("$('#myCTB').combobox(['china','japan','usa','russia'],{showImage:true,imageUrl : '/stubs/dropdown.gif'});", page);
        }

        [Theory]
        [InlineData("Tom & Jerry's", "Tom &amp; Jerry&#39;s")]
        [InlineData("", "")]
        public void PostShowsTheTextHtmlEncodedInTheLabel(string text, string encoded)
        {
            string page = m_Site.Get(m_Site.Address);
            NameValueCollection form = new NameValueCollection();
            // The view state and event validation come from the preceding GET so the server treats
            // the post as a postback of that page.
            form["__VIEWSTATE"] = Field(page, "__VIEWSTATE");
            form["__EVENTVALIDATION"] = Field(page, "__EVENTVALIDATION");
            form["myCTB"] = text;
            // Naming the button marks it as the control that triggered the postback.
            form["btnClick"] = "OK";

            page = Encoding.UTF8.GetString(new WebClient().UploadValues(m_Site.Address, form));

            Assert.Contains("<span id=\"lblTip\">" + encoded + "</span>", page);
            // The posted text must come back unchanged as the input's value once decoded.
            Assert.Equal(text, Field(page, "myCTB"));
        }
    }
}
