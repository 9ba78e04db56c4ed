/*
 * Runs LandaLixService.exe as a child process in a fresh temporary folder and checks the host's
 * HTTP answers on localhost. MakeFolder writes the config.xml, and optionally the layouts file,
 * that the host is pointed at. StartHost launches the host, through mono when the tests themselves
 * run on Mono. GetWhenUp polls until the host answers, and Stop ends it by writing a line to its
 * redirected standard input. Each test stops its host in a finally block, so the next test can
 * bind the same port again.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using Xunit;

namespace LandaLix.Tests
{
    // The service's host on its fixed port, started as its own process; the tests share the port.
    public class ServiceTests
    {
        /// <summary>
        /// Every request appends its path to this base address.
        /// </summary>
        private const string BaseUrl = "http://localhost:8733/LandaLixService/";

        private static string MakeFolder(bool withLayouts)
        {
            // A Guid in "N" format gives each call its own folder, so two hosts never share a
            // config or report file.
            string folder = Path.Combine(Path.GetTempPath(), "landalix-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "config.xml"),
                "<Configuration><InputsCount>12</InputsCount><NetIP>127.0.0.1</NetIP><NetPort>5005</NetPort>" +
                "<CBDCardIndex>2</CBDCardIndex><LayoutsFileName>walls.xml</LayoutsFileName></Configuration>");
            // Without layouts, the folder holds only config.xml.
            if (withLayouts)
                File.WriteAllText(Path.Combine(folder, "walls.xml"), "<ArrayOfLayoutModel><LayoutModel><Name>Morning</Name></LayoutModel></ArrayOfLayoutModel>");
            return folder;
        }

        private static Process StartHost(string folder)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LandaLixService.exe");
            // Mono.Runtime is a type that only Mono defines; on Mono the exe is started by passing
            // its quoted path to mono.
            bool mono = Type.GetType("Mono.Runtime") != null;
            // Standard input is redirected so that Stop can write to it, and .NET allows that
            // redirection only with UseShellExecute set to false.
            var info = new ProcessStartInfo(mono ? "mono" : exe, mono ? "\"" + exe + "\"" : "")
            {
                WorkingDirectory = folder,
                UseShellExecute = false,
                RedirectStandardInput = true
            };
            // Both the working directory and XDG_CONFIG_HOME point at the temporary folder.
            info.EnvironmentVariables["XDG_CONFIG_HOME"] = folder;
            return Process.Start(info);
        }

        private static string Get(string path)
        {
            // Proxy is set to null so the localhost request is not routed through any configured
            // proxy.
            using (var client = new WebClient { Proxy = null })
                return client.DownloadString(BaseUrl + path);
        }

        // waits for the host to answer, then returns its answer
        private static string GetWhenUp(Process host, string path)
        {
            // The host needs time to start listening, so each failure sleeps 200 ms and retries.
            // After 101 tries, about 20 s of sleeping, or at once if the process has already
            // exited, the last WebException is rethrown.
            for (int i = 0; ; i++)
            {
                try
                {
                    return Get(path);
                }
                catch (WebException)
                {
                    if (host.HasExited || i == 100)
                        throw;
                    Thread.Sleep(200);
                }
            }
        }

        private static void Stop(Process host)
        {
            // An empty line on the redirected input is the host's stop signal; WaitForExit returns
            // false if the host is still running after 20 s.
            host.StandardInput.WriteLine();
            Assert.True(host.WaitForExit(20000), "a line on the console stops the host");
        }

        [Fact]
        public void WallSettingsComeFromConfigAndALineStopsTheHost()
        {
            Process host = StartHost(MakeFolder(true));
            try
            {
                // The port in the answer is the 5005 from config.xml, not the fixed 8733 the host
                // listens on.
                Assert.Equal("<response><hdmi>12</hdmi><ip>127.0.0.1</ip><port>5005</port><cbdcardindex>2</cbdcardindex></response>",
                    GetWhenUp(host, "GetWallSettings/clientId=1"));
            }
            finally
            {
                Stop(host);
            }
        }

        [Fact]
        public void AllLayersServeTheLayoutsFileOrTheErrorWhenItIsMissing()
        {
            string folder = MakeFolder(true);
            Process host = StartHost(folder);
            try
            {
                Assert.Equal("<response><ArrayOfLayoutModel><LayoutModel><Name>Morning</Name></LayoutModel></ArrayOfLayoutModel></response>",
                    GetWhenUp(host, "GetAllLayers/clientId=1"));

                // Rewriting the file while the host runs changes the next answer, so the content
                // served reflects the file at request time; the braces in the name pass through as
                // written.
                File.WriteAllText(Path.Combine(folder, "walls.xml"), "<ArrayOfLayoutModel><LayoutModel><Name>{Evening}</Name></LayoutModel></ArrayOfLayoutModel>");
                // Plain Get is enough here because the host is already up.
                Assert.Equal("<response><ArrayOfLayoutModel><LayoutModel><Name>{Evening}</Name></LayoutModel></ArrayOfLayoutModel></response>",
                    Get("GetAllLayers/clientId=1"));

                // With the file gone, the answer is still wrapped in a response element and names
                // the missing file instead of carrying layouts.
                File.Delete(Path.Combine(folder, "walls.xml"));
                string answer = Get("GetAllLayers/clientId=1");
                Assert.StartsWith("<response>", answer);
                Assert.Contains("walls.xml", answer);
                Assert.DoesNotContain("ArrayOfLayoutModel", answer);
            }
            finally
            {
                Stop(host);
            }
        }

        [Fact]
        public void AStartOnATakenPortWritesReport()
        {
            Process host = StartHost(MakeFolder(true));
            try
            {
                // Waits until the first host holds the port before the second one starts.
                GetWhenUp(host, "GetWallSettings/clientId=1");
                string folder = MakeFolder(true);
                Process second = StartHost(folder);
                // The second host, in its own folder, must exit by itself within 20 s and leave a
                // non-empty report.txt in its working folder.
                Assert.True(second.WaitForExit(20000));
                Assert.NotEqual("", File.ReadAllText(Path.Combine(folder, "report.txt")).Trim());
            }
            finally
            {
                Stop(host);
            }
        }
    }
}
