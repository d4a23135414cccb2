using System.Diagnostics;
using System.IO;
using System.Net;

namespace Drasavio
{
    /// <summary>
    /// 选网址、起浏览器。被 <see cref="Program"/> 调用。
    /// </summary>
    internal static class Entry
    {
        /// <summary>主地址（以后两个都不通时用它打开，由浏览器自己提示）。</summary>
        public const string PrimaryHost = "primary-site.example";
        public const string BackupHost  = "backup-site.example";
        public const string PagePath    = "/default.asp?ly=";

        /// <summary>每个地址最多等这么久（毫秒），连不上就算不通，避免卡好几分钟才开。</summary>
        public const int ProbeTimeout = 2500;

        /// <summary>按给的域名和 ly= 拼出完整网址。</summary>
        public static string BuildUrl(string host, string ly)
        {
            return "http://" + host + PagePath + ly;
        }

        /// <summary>
        /// “能不能连上”的探测：只要对方有回应（哪怕返回 404、跳转）就算通。
        /// 这样只剩“域名不通 / 超时没反应”两种情况算不通。
        /// </summary>
        public static bool IsAlive(string host)
        {
            try
            {
                // Probes the site root, not PagePath, so a host can count as alive while the page
                // itself fails.
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create("http://" + host + "/");
                req.Method            = "HEAD";
                req.Timeout           = ProbeTimeout;
                // Both limits are set so neither connecting nor reading can hang; each host costs
                // about 2.5 s.
                req.ReadWriteTimeout  = ProbeTimeout;
                req.AllowAutoRedirect = false;          // 这里只关心连没连上，不用跟跳转
                req.UserAgent         = "Mozilla/5.0 (Windows NT 10.0; Win64; x64) DrasavioDesktop/1.0";
                HttpWebResponse resp = (HttpWebResponse)req.GetResponse();
                int code = (int)resp.StatusCode;
                resp.Close();
                // Any response that came back has a positive code, so reaching here always means
                // alive.
                return code > 0;
            }
            catch (WebException wex)
            {
                if (wex.Response != null)   // 有响应就是通了，no matter 4xx/3xx
                {
                    wex.Response.Close();
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 交给 Program 先走个流程：先试主域名，主域名不通且备用能通 → 备用；都不通 → 返回主域名（由浏览器显示错误）。
        /// </summary>
        public static string ResolveUrl(string ly, out bool anyAlive)
        {
            if (IsAlive(PrimaryHost))
            {
                anyAlive = true;
                return BuildUrl(PrimaryHost, ly);
            }
            // The backup is probed only after the primary fails; with both down the wait is about
            // 5 s.
            if (IsAlive(BackupHost))
            {
                anyAlive = true;
                return BuildUrl(BackupHost, ly);
            }
            anyAlive = false;
            return BuildUrl(PrimaryHost, ly);
        }

        /// <summary>用系统默认浏览器打开某个网址，等同双击网址链接。</summary>
        public static void Open(string url)
        {
            ProcessStartInfo psi = new ProcessStartInfo(url);
            psi.UseShellExecute = true;      // 走 Windows 的默认关联，用默认浏览器打开
            Process.Start(psi);
        }
    }
}
