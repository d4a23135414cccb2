using System;
using System.Runtime.InteropServices;

namespace Drasavio
{
    /// <summary>
    /// 程序入口：选地址、拉起浏览器。带双击兜底提示，出错时弹窗说明而不是直接消失。
    /// </summary>
    internal static class Program
    {
        private const uint MB_OK           = 0x00000000U;
        private const uint MB_OKCANCEL     = 0x00000001U;
        private const uint MB_ICONERROR    = 0x00000010U;
        private const uint MB_ICONQUESTION = 0x00000020U;
        private const uint MB_ICONINFORMATION = 0x00000040U;
        private const uint MB_DEFBUTTON2   = 0x00000100U;
        private const uint MB_TOPMOST      = 0x00040000U;

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int MessageBoxW(IntPtr hWnd, string text, string caption, uint type);

        [STAThread]
        private static void Main(string[] args)
        {
            try
            {
                // 参数 ly=，不传时用默认值 exe
                string ly = "exe";
                if (args != null)
                {
                    for (int i = 0; i < args.Length; i++)
                    {
                        string arg = args[i];
                        if (arg == null) continue;
                        arg = arg.Trim();
                        // Case-insensitive, so "LY=abc" gives "abc". Length > 3 skips a bare
                        // "ly=", and a later non-empty tag overrides earlier ones.
                        if (arg.Length > 3 && arg.ToLower().StartsWith("ly="))
                        {
                            string val = arg.Substring(3).Trim();
                            if (val.Length > 0) ly = val;
                        }
                    }
                }

                bool anyAlive;
                string url = Entry.ResolveUrl(ly, out anyAlive);

                if (!anyAlive)
                {
                    // Cancel is the default button, so pressing Enter does not open the page.
                    int r = MessageBoxW(
                        IntPtr.Zero,
                        "网络好像没有连上。" + "\r\n\r\n" +
                        "请检查一下网络，然后再双击打开。" + "\r\n" +
                        "若确定网络正常，也可以点“确定”，直接用浏览器访问。",
                        "selvefen",
                        MB_OKCANCEL | MB_ICONQUESTION | MB_DEFBUTTON2 | MB_TOPMOST);
                    // 1 is IDOK; Cancel or closing the box returns something else, and nothing
                    // opens.
                    if (r != 1) return;
                }

                Entry.Open(url);
            }
            catch (Exception ex)
            {
                // Shows only the host, without path or tag, as an address to type by hand.
                MessageBoxW(
                    IntPtr.Zero,
                    "打开网站时出错了：" + "\r\n" + ex.Message + "\r\n\r\n" +
                    "可以手动在浏览器里输入：" + "\r\n" + "http://" + Entry.PrimaryHost,
                    "selvefen",
                    MB_OK | MB_ICONERROR | MB_TOPMOST);
            }
        }
    }
}
