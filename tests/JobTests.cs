using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Drasavio.Tests
{
    /// <summary>
    /// 每个任务一个测试：像用户那样启动编好的程序，带上 stubs/ 里的替身（浏览器、消息框、两个网站）。
    /// </summary>
    public class JobTests
    {
        private static readonly string Stubs = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs"));

        /// <summary>
        /// 起网站替身（sites 是它的主机参数），再运行程序，input 是消息框的回答；返回程序打印的一切。
        /// browser 为 false 时 PATH 上没有 xdg-open，浏览器起不来。
        /// </summary>
        private static string Run(string sites, string args, string input, bool browser)
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();

            ProcessStartInfo server = new ProcessStartInfo("python3", Path.Combine(Stubs, "sites.py") + " " + port + " " + sites);
            server.RedirectStandardError = true;
            using (Process sitesProcess = Process.Start(server))
            {
                try
                {
                    WaitForPort(port);
                    ProcessStartInfo psi = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Drasavio.dll") + " " + args);
                    psi.RedirectStandardInput  = true;
                    psi.RedirectStandardOutput = true;
                    psi.Environment["PATH"]            = browser ? Stubs + ":" + Environment.GetEnvironmentVariable("PATH") : Path.Combine(Stubs, "none");
                    psi.Environment["LD_LIBRARY_PATH"] = Stubs;
                    psi.Environment["http_proxy"]      = "http://127.0.0.1:" + port;
                    using (Process program = Process.Start(psi))
                    {
                        program.StandardInput.Write(input);
                        program.StandardInput.Close();
                        string output = program.StandardOutput.ReadToEnd();
                        program.WaitForExit();
                        return output;
                    }
                }
                finally
                {
                    sitesProcess.Kill();
                }
            }
        }

        /// <summary>等网站替身开始监听。</summary>
        private static void WaitForPort(int port)
        {
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (TcpClient client = new TcpClient("127.0.0.1", port))
                    {
                        return;
                    }
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new TimeoutException("sites.py did not start on port " + port);
        }

        [Fact]
        public void OpensPrimaryWithDefaultTag()
        {
            string output = Run("primary-site.example backup-site.example", "", "", true);

            Assert.Contains("browser: http://primary-site.example/default.asp?ly=exe\n", output);
            Assert.DoesNotContain("backup-site", output);
        }

        [Fact]
        public void FallsBackToBackupThatAnswers404()
        {
            string output = Run("backup-site.example=404", "LY=abc ly=", "", true);

            Assert.Contains("browser: http://backup-site.example/default.asp?ly=abc\n", output);
            Assert.DoesNotContain("primary-site", output);
        }

        [Fact]
        public void AsksWhenNeitherAnswersAndOpensPrimaryOnlyOnOk()
        {
            string ok = Run("", "", "ok\n", true);
            string cancel = Run("", "", "\n", true);

            Assert.Contains("网络好像没有连上。", ok);
            Assert.Contains("browser: http://primary-site.example/default.asp?ly=exe\n", ok);
            Assert.Contains("网络好像没有连上。", cancel);
            Assert.DoesNotContain("browser:", cancel);
        }

        [Fact]
        public void ShowsErrorWithReasonAndPrimaryAddressWhenBrowserFails()
        {
            string output = Run("primary-site.example", "ly=abc", "", false);

            Assert.Contains("打开网站时出错了：\r\nAn error occurred trying to start process 'http://primary-site.example/default.asp?ly=abc'", output);
            Assert.Contains("可以手动在浏览器里输入：\r\nhttp://primary-site.example\n", output);
        }
    }
}
