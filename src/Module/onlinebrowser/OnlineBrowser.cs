/*
 * Picks and launches a web browser for a URL, and raises a script event that loads the URL inside
 * the main window when no browser can be started. Installed browsers are found through registry
 * lookups. A bundled browser can be supplied by downloading a hash-checked zip, extracting it and
 * reporting progress. The user's choice is kept as a small JSON file in the config folder:
 * setDefaultAndOpenBrowser writes it and StartBroswerOne reads it back. The static browserlist and
 * store_bw fields are shared across calls, and initBrowser sets store_bw while downloading so that
 * getInsideProcess can report progress from elsewhere.
 */
using Alphaleonis.Win32.Filesystem;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using TorreLor.Client.Common;
using TorreLor.Client.Common.store;
using TorreLor.Client.UC;
using TorreLor.Client.Util;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace TorreLor.Client.Module.onlinebrowser
{
    public class OnlineBrowser
    {
        /// <summary>
        /// Each type key is both a value of the "type" field in the config file and a key in the
        /// dictionary built by getBrowserList, except rdcloudChromeKey, which names the bundled
        /// browser and is never added to that dictionary.
        /// </summary>
        public static String chromeKey = "chrome";
        public static String firefoxKey = "firefox";
        public static String se360seKey = "se360se";
        public static String chrome360Key = "chrome360";
        public static String QQBrowserKey = "QQBrowser";
        public static String SafariKey = "Safari";
        public static String SogouExplorerKey = "SogouExplorer";
        public static String rdcloudChromeKey = "rdcloudChrome";

        /// <summary>
        /// File name of the saved choice, resolved under the config folder; its content is a JSON
        /// object whose "type" holds one of the keys above.
        /// </summary>
        public static String defaultbrowser_cfg = "default_browser.ini";

        /// <summary>
        /// Last result of getBrowserList, replaced on each lookup by StartBroswerOne,
        /// setDefaultAndOpenBrowser and initBrowser.
        /// </summary>
        public static Dictionary<String, String> browserlist = new Dictionary<string, string>();
        /// <summary>
        /// Store used by the latest download attempt in initBrowser; it stays null until a download
        /// starts, which getInsideProcess reports as 0% progress.
        /// </summary>
        public static Store store_bw = null;

        public String getInsideBrowserUrl()
        {
            // Returns a fixed download URL; no method in this class calls it, and initBrowser
            // names its download by bucket and key instead.
            String url = "http://download.example/update/ext/Chrome_58.0.3029.81.zip";
            return url;
        }
        public Boolean isInstallInsideBrowser()
        {
            
            // The bundled browser counts as installed only once its executable exists under the
            // tools folder; the zip alone is not enough.
            String browserexe = Global.getPath("tools\\Chrome\\chrome.exe");
            Boolean lresult = File.Exists(browserexe);
            return lresult;
        }

        //启动指定浏览器
        public void StartBroswerOne(String url)
        {
            // Reads the saved choice and launches that browser with the URL. It raises
            // cstojs_doLoadOnlineServer with the URL instead when there is no config file, the
            // file is unreadable, the type is unknown, or the executable is gone, so the page
            // still opens in the main window. Only the bundled-browser case also shows an alert
            // when its executable is missing.
            try
            {
                String typec = "";
                //判断是否有配置浏览器
                String browser_cfg = Global.getPath("config\\" + OnlineBrowser.defaultbrowser_cfg);
                if (!Alphaleonis.Win32.Filesystem.File.Exists(browser_cfg)){
                    FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_doLoadOnlineServer", new Object[] { url });
                    return;
                }
                string text = File.ReadAllText(browser_cfg, Encoding.UTF8);
                // A parse failure is swallowed and leaves typec empty; no key in getBrowserList is
                // empty, so such a file ends in the fallback event below.
                try
                {
                    //转换JsonObject
                    JObject jsonObj = ToolUtils.getJsonObj(text);
                    typec = jsonObj["type"] == null ? "" : jsonObj["type"].ToString();
                }
                catch (Exception wl)
                {
                   
                }
                // The bundled browser is checked by its fixed path rather than through the
                // registry list, since getBrowserList never adds this key.
                if (typec.Equals(OnlineBrowser.rdcloudChromeKey)){
                    String browserexe = Global.getPath("tools\\Chrome\\chrome.exe");
                    if (!Alphaleonis.Win32.Filesystem.File.Exists(browserexe))
                    {
                        ExAlert.GetInstance().ShowAlert("找不到内置浏览器!", FrmMain.GetInstance());
                        FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_doLoadOnlineServer", new Object[] { url });
                        return;
                    }
                    StartBroswerTwo(browserexe, url);
                }
                else
                {
                    // The list is rebuilt from the registry on every call, so a browser installed
                    // or removed since startup is seen here.
                    browserlist = getBrowserList();
                    if (browserlist.ContainsKey(typec))
                    {
                        String browserexe = browserlist[typec];
                        if (!Alphaleonis.Win32.Filesystem.File.Exists(browserexe))
                        {
                            FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_doLoadOnlineServer", new Object[] { url });
                            return;
                        }
                        StartBroswerTwo(browserexe, url);
                    }
                    else
                    {
                        FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_doLoadOnlineServer", new Object[] { url });
                        return;
                    }
                }

            }
            catch (Exception ex)
            {
                Log.error("[StartBroswerOne]", ex);
            }
        }
         

        /// <summary>
        /// Optionally saves typec as the default, then launches that browser. The saved text has
        /// the same {"type":...} shape that StartBroswerOne parses. isselect is lowercased first,
        /// so "True" or "TRUE" also save. A null isselect, or any other exception, is swallowed
        /// without logging.
        /// </summary>
        public void setDefaultAndOpenBrowser(String isselect, String typec, String url) {
            try
            {
                isselect = isselect.ToLower();
                if (isselect.Equals("true"))
                {
                    String temp = "{\"type\":\"" + typec + "\"}";
                    String browser_cfg = Global.getPath("config\\" + OnlineBrowser.defaultbrowser_cfg);
                    File.WriteAllText(browser_cfg, temp, Encoding.UTF8);
                }
                // When the bundled executable is missing, it is rebuilt from the local zip, but
                // only while the extraction folder does not exist yet; with no zip the URL goes to
                // the main window.
                if (typec.Equals(OnlineBrowser.rdcloudChromeKey))
                {
                    String browserexe = Global.getPath("tools\\Chrome\\chrome.exe");
                    if (File.Exists(browserexe))
                    {
                        StartBroswerTwo(browserexe, url);
                    }
                    else
                    {
                        //检测本地是否存在压缩包 
                        String inside_browser = Global.getPath("tools\\Chrome.zip");
                        bool isunzip = false;
                        if (File.Exists(inside_browser))
                        {
                            String b_unzip = Global.getPath("tools\\Chrome");
                            if (!Alphaleonis.Win32.Filesystem.Directory.Exists(b_unzip))
                            {
                                isunzip= UnZipFile(inside_browser);  //解压
                                // On failure the partly written folder is removed so that a later
                                // call finds it absent and extracts again; on success the
                                // executable is launched from its fixed path.
                                if (isunzip==false)
                                {
                                    ExAlert.GetInstance().ShowAlert("内置浏览器解压失败!", FrmMain.GetInstance());
                                    try
                                    {
                                        Alphaleonis.Win32.Filesystem.Directory.Delete(b_unzip, true);
                                        Alphaleonis.Win32.Filesystem.Directory.Delete(b_unzip, true);
                                    }
                                    catch (Exception ex2) { }
                                    FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_doLoadOnlineServer", new Object[] { url });
                                }
                                else
                                {
                                    StartBroswerTwo(browserexe, url);
                                }

                            }
                        }
                        else
                        {
                            FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_doLoadOnlineServer", new Object[] { url });
                        }
                    }
                }
                else
                {
                    // A browser found in the registry is launched only if its recorded file still
                    // exists; otherwise the URL goes to the main window.
                    browserlist = getBrowserList();
                    if (browserlist.ContainsKey(typec))
                    {
                        String browserexe = browserlist[typec];
                        if (File.Exists(browserexe))
                        {
                            StartBroswerTwo(browserexe, url);
                        }
                        else
                        {
                            FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_doLoadOnlineServer", new Object[] { url });
                        }
                    }
                }
            }
            catch (Exception ex) { }
        }

        public void initBrowser()
        {
            // Supplies the bundled browser only when the registry lookup finds no installed
            // browser. It makes up to three passes (c = 3, 2, 1). A local zip whose hash differs
            // from the expected one is deleted and downloaded again. A matching zip is extracted
            // if its folder is missing, and the method returns if the folder already exists.
            // Exceptions end the method and are logged.
            try
            {
                browserlist = getBrowserList();
                if (browserlist == null || browserlist.Count <= 0)
                {
                    String tempBucket = "rd-test1";
                    String zipssPath = "update/ext/Chrome_58.0.3029.81.zip";
                    // The "N" format gives a 32-digit hex GUID without hyphens, so each call
                    // downloads through its own temporary path under the folders named by
                    // ConstOperation.file and ConstOperation.temp.
                    String filename = Guid.NewGuid().ToString("N");
                    String loaclPath = Global.getPath(ConstOperation.file + new string(Path.DirectorySeparatorChar, 1) + ConstOperation.temp + new string(Path.DirectorySeparatorChar, 1) + filename);

                    String insideBrowserZipPath = Global.getPath("tools\\Chrome.zip");
                    String unZipPath2 = Global.getPath("tools\\Chrome");


                    //判断文件是否存在
                    String browserHashKey = "f9f0f076a25eebf391c239f9b53bbd1451c5b827";

                    for (int c = 3; c > 0; c--)
                    {
                        //插件下载
                        if (File.Exists(insideBrowserZipPath))
                        {
                            // The hash is computed with HashFileUtil.HashType and compared as an
                            // exact, case-sensitive string.
                            String browserHashKey2 = HashFileUtil.HashFile(insideBrowserZipPath, HashFileUtil.HashType);
                            if (!browserHashKey2.Equals(browserHashKey))
                            {
                                File.Delete(insideBrowserZipPath);
                            }
                            else
                            {
                                if (!Alphaleonis.Win32.Filesystem.Directory.Exists(unZipPath2))
                                {
                                    //2.压缩包存在 判断解压文件是否存在
                                    bool lresult = UnZipFile(insideBrowserZipPath);  //解压
                                    // A failed extraction deletes the partial folder and moves on
                                    // to the next pass, which finds the same zip and tries to
                                    // extract it again; a successful extraction leaves the loop.
                                    if (lresult==false)
                                    {
                                        ExAlert.GetInstance().ShowAlert("内置浏览器解压失败!", FrmMain.GetInstance());
                                        try
                                        {
                                            Alphaleonis.Win32.Filesystem.Directory.Delete(unZipPath2, true);
                                            Alphaleonis.Win32.Filesystem.Directory.Delete(unZipPath2, true);
                                        }
                                        catch (Exception ex2) { }
                                        continue;
                                    }else
                                    {
                                        break;
                                    }
                                }else
                                {
                                    return;
                                }

                            }
                        }
                        //下载内置浏览器插件
                        store_bw = new Store();
                        JObject jsonObj = store_bw.ossDownloadChunkedFile(tempBucket, zipssPath, insideBrowserZipPath, loaclPath, browserHashKey);
                        bool status = (Boolean)jsonObj["status"];
                        // After a successful download and extraction the loop goes on; the next
                        // pass finds the zip with a matching hash and returns if the extracted
                        // folder exists. A failed extraction stops all passes, while a failed
                        // download only alerts and retries as long as passes remain.
                        if (status)
                        {
                            //解压
                            bool lresult = UnZipFile(insideBrowserZipPath);  //解压
                            if (!lresult)
                            {
                                ExAlert.GetInstance().ShowAlert("内置浏览器解压失败!", FrmMain.GetInstance());
                                Alphaleonis.Win32.Filesystem.Directory.Delete(unZipPath2, true);
                                break;     //解压失败直接退出
                            }
                        }
                        else
                        {
                            ExAlert.GetInstance().ShowAlert("内置浏览器下载失败，正在重试!", FrmMain.GetInstance());
                        }

                    }

                }
            }
            catch (Exception ex)
            {
                Log.error("[initBrowser] initBrowser", ex);
            }
        }

        public static String getInsideProcess()
        {
            try
            {
                // Reports 100% once the bundled executable exists; otherwise it reports the
                // download progress of store_bw as a percentage string, so a progress of 42
                // becomes "42%". With no download started, or on any error, it reports "0%".
                String insidebrowser = Global.getPath("tools\\Chrome\\chrome.exe");
                if (File.Exists(insidebrowser))
                {
                    return "100%";
                }
                else
                {
                    if (store_bw != null)
                    {
                        return store_bw.getDownloadProcess().ToString() + "%";
                    }
                    else
                    {
                        return "0%";
                    }

                }
            }
            catch (Exception e)
            {
                return "0%";
            }

        }

        public Dictionary<String, String> getBrowserList()
        {
            // Builds a fresh dictionary from type key to executable path and adds a key only when
            // a lookup yields a path to an existing file. For every browser it reads the default
            // value of the App Paths entry in HKLM, then in HKCU, and two browsers also check a
            // vendor key. A missing key makes OpenSubKey return null, and the resulting exception
            // is swallowed, so the earlier value stays. Each key is added at most once per call,
            // so Add never meets a duplicate.
            Dictionary<String, String> browserlist = new Dictionary<string, string>();

            //Chrome
            String chromebrowserpath = "";
            try
            {
                RegistryKey key3 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\chrome.exe");
                chromebrowserpath = key3.GetValue(string.Empty).ToString();
                if (!File.Exists(chromebrowserpath))
                {
                    chromebrowserpath = "";
                }
            }
            catch (Exception ex) { }

            try
            {
                RegistryKey key3 = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\chrome.exe");
                chromebrowserpath = key3.GetValue(string.Empty).ToString();
                if (!File.Exists(chromebrowserpath))
                {
                    chromebrowserpath = "";
                }
            }
            catch (Exception ex) { }
            if (chromebrowserpath!=null&& chromebrowserpath.Length>0)
            {
                browserlist.Add(OnlineBrowser.chromeKey, chromebrowserpath);
            }

            //firefox
            String firefoxbrowserpath = "";
            try
            {
                RegistryKey key3 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\firefox.exe");
                firefoxbrowserpath = key3.GetValue(string.Empty).ToString();
                if (!File.Exists(firefoxbrowserpath))
                {
                    firefoxbrowserpath = "";
                }
            }
            catch (Exception ex) { }

            try
            {
                RegistryKey key3 = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\firefox.exe");
                firefoxbrowserpath = key3.GetValue(string.Empty).ToString();
                if (!File.Exists(firefoxbrowserpath))
                {
                    firefoxbrowserpath = "";
                }
            }
            catch (Exception ex) { }
            if (firefoxbrowserpath != null && firefoxbrowserpath.Length > 0)
            {
                browserlist.Add(OnlineBrowser.firefoxKey, firefoxbrowserpath);
            }
            //360se
            String _360sebrowserpath = "";
            try
            {
                RegistryKey key3 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\360se6.exe");
                _360sebrowserpath = key3.GetValue(string.Empty).ToString();
                if (!File.Exists(_360sebrowserpath))
                {
                    _360sebrowserpath = "";
                }
            }
            catch (Exception ex) { }

            try
            {
                RegistryKey key3 = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\360se6.exe");
                _360sebrowserpath = key3.GetValue(string.Empty).ToString();
                if (!File.Exists(_360sebrowserpath))
                {
                    _360sebrowserpath = "";
                }
            }
            catch (Exception ex) { }
            if (_360sebrowserpath != null && _360sebrowserpath.Length > 0)
            {
                browserlist.Add(OnlineBrowser.se360seKey, _360sebrowserpath);
            }
            //chrome360
            String chrome360browserpath = "";
            try
            {
                RegistryKey key3 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\360chrome.exe");
                chrome360browserpath = key3.GetValue(string.Empty).ToString();
                if (!File.Exists(chrome360browserpath))
                {
                    chrome360browserpath = "";
                }
            }
            catch (Exception ex) { }

            try
            {
                RegistryKey key3 = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\360chrome.exe");
                chrome360browserpath = key3.GetValue(string.Empty).ToString();
                if (!File.Exists(chrome360browserpath))
                {
                    chrome360browserpath = "";
                }
            }
            catch (Exception ex) { }
            if (chrome360browserpath != null && chrome360browserpath.Length > 0)
            {
                browserlist.Add(OnlineBrowser.chrome360Key, chrome360browserpath);
            }
            //QQBrowser

            String QQBrowserpath = "";
            try
            {
                RegistryKey key3 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\QQBrowser.exe");
                QQBrowserpath = key3.GetValue(string.Empty).ToString();
                if (!File.Exists(QQBrowserpath))
                {
                    QQBrowserpath = "";
                }
            }
            catch (Exception ex) { }

            try
            {
                RegistryKey key3 = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\QQBrowser.exe");
                QQBrowserpath = key3.GetValue(string.Empty).ToString();
                if (!File.Exists(QQBrowserpath))
                {
                    QQBrowserpath = "";
                }
            }
            catch (Exception ex) { }
            // A third source for this browser is the Exe value under a vendor key in the 32-bit
            // registry view of HKLM; when that value names an existing file, it replaces the App
            // Paths result.
            try
            {
                RegistryKey key3 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Tencent\QQBrowser");
                QQBrowserpath = key3.GetValue("Exe").ToString();
                if (!File.Exists(QQBrowserpath))
                {
                    QQBrowserpath = "";
                }
            }
            catch (Exception ex) { }

            if (QQBrowserpath!=null&& QQBrowserpath.Length>0)
            {
                browserlist.Add(OnlineBrowser.QQBrowserKey, QQBrowserpath);
            }

            //Safari
            String Safaribrowserpath = "";
            try
            {
                RegistryKey key3 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\Safari.exe");
                Safaribrowserpath = key3.GetValue(string.Empty).ToString();
                if (!File.Exists(Safaribrowserpath))
                {
                    Safaribrowserpath = "";
                }
            }
            catch (Exception ex) { }

            try
            {
                RegistryKey key3 = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\Safari.exe");
                Safaribrowserpath = key3.GetValue(string.Empty).ToString();
                if (!File.Exists(Safaribrowserpath))
                {
                    Safaribrowserpath = "";
                }
            }
            catch (Exception ex) { }
            if (Safaribrowserpath != null && Safaribrowserpath.Length > 0)
            {
                browserlist.Add(OnlineBrowser.SafariKey, Safaribrowserpath);
            }
            //搜狗浏览器
            String SogouExplorerpath = "";
            try
            {
                RegistryKey key3 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\SogouExplorer.exe");
                SogouExplorerpath = key3.GetValue(string.Empty).ToString();
                if (!File.Exists(SogouExplorerpath))
                {
                    SogouExplorerpath = "";
                }
            }
            catch (Exception ex) { }

            try
            {
                RegistryKey key3 = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\SogouExplorer.exe");
                SogouExplorerpath = key3.GetValue(string.Empty).ToString();
                if (!File.Exists(SogouExplorerpath))
                {
                    SogouExplorerpath = "";
                }
            }
            catch (Exception ex) { }
            // Here the vendor key in HKCU holds the install folder rather than the executable, so
            // a fixed file name is appended; for example, a folder value dir becomes dir\ followed
            // by that name.
            try
            {
                RegistryKey key3 = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\SogouExplorer");
                String temppath = key3.GetValue(string.Empty).ToString();
                SogouExplorerpath = temppath +"\\"+ "SogouExplorer.exe";
                if (!File.Exists(SogouExplorerpath))
                {
                    SogouExplorerpath = "";
                }
            }
            catch (Exception ex) { }
            if (SogouExplorerpath != null && SogouExplorerpath.Length > 0)
            {
                browserlist.Add(OnlineBrowser.SogouExplorerKey, SogouExplorerpath);
            }

            return browserlist;
        }

        private bool UnZipFile(string zipFilePath)
        {
            // Extracts every entry of the zip and returns true. It returns false as soon as the
            // archive can't be opened or any entry fails, and files already written stay in place
            // for the caller to delete.
            if (!File.Exists(zipFilePath))
            {
                Log.error("[zipFilePath error] not exist", null);
                return false;
            }
            ZipInputStream s = null;
            ZipEntry theEntry = null;
            try
            {

                using (s = new ZipInputStream(File.OpenRead(zipFilePath)))
                {

                    while ((theEntry = s.GetNextEntry()) != null)
                    {
                        String directoryName = "";
                        String pathToZip = "";
                        try
                        {
                            // Entry names are resolved through GetExtractPath, so files land under
                            // the process's current directory rather than beside the zip. For
                            // example, "dir/app.exe" becomes <cwd>\dir\app.exe, while a directory
                            // entry "dir/" has an empty file name, so only its folder is created.
                            String targetPath = GetExtractPath(theEntry.Name);
                            directoryName = Path.GetDirectoryName(theEntry.Name);
                            pathToZip = Path.GetFileName(theEntry.Name);
                            if (directoryName.Length > 0)
                            {
                                // The parent folder is created here because a zip may list a file
                                // before its directory entry, or without one.
                                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(targetPath));
                            }
                            if (pathToZip != string.Empty)
                            {
                                System.IO.FileStream streamWriter = null;
                                using (streamWriter = File.Create(targetPath))
                                {
                                    // Copies the entry in chunks of 1 MiB (2048 × 512 = 1,048,576
                                    // bytes). Read returns 0 at the end of the current entry,
                                    // which ends this loop before GetNextEntry moves on.
                                    int size = 2048 * 512;
                                    byte[] data = new byte[size];
                                    while (true)
                                    {
                                        size = s.Read(data, 0, data.Length);
                                        if (size > 0)
                                        {
                                            streamWriter.Write(data, 0, size);
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                }
                                streamWriter.Close();
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.error("[zipFilePath error] unzip error", ex);
                            // One bad entry, including one rejected by GetExtractPath, fails the
                            // whole extraction.
                            return false;
                        }
                        finally
                        {

                        }
                    }
                }
                return true;
            }
            catch (Exception ex) {
                Log.error("[unzip error] OpenRead(zipFilePath) inside browser", ex);
                return false;
            }
            finally
            {
                try
                {
                    if (s != null)
                    {
                        s.Close();
                    }
                }
                catch (Exception ex) { }
            }
        }

        private static string GetExtractPath(string entryName)
        {
            // Maps an entry name to an absolute path under the current directory and throws
            // IOException when normalization takes it outside. The trailing separator on the
            // prefix keeps a sibling folder such as <cwd>2 from passing the prefix test, and
            // "../x.dll" resolves to the parent folder and is rejected. The comparison ignores
            // case, as Windows paths do.
            string baseDir = System.IO.Path.GetFullPath(System.IO.Directory.GetCurrentDirectory());
            string sep = System.IO.Path.DirectorySeparatorChar.ToString();
            string basePrefix = baseDir.EndsWith(sep) ? baseDir : baseDir + sep;
            string fullPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(baseDir, entryName));
            if (!fullPath.StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase))
            {
                throw new System.IO.IOException("Zip entry is outside of the extraction folder: " + entryName);
            }
            return fullPath;
        }

        public void StartBroswerTwo(String browserexe,String args)
        {
            try
            {
                // Launches the executable directly rather than through the shell. The URL is
                // wrapped in double quotes, with any embedded quote turned into %22, so it reaches
                // the browser as one argument even with spaces; for example, a"b becomes "a%22b".
                // A null argument starts the browser with no arguments, and failures are logged,
                // not rethrown.
                Process proc = new Process();
                proc.StartInfo.FileName = browserexe;
                proc.StartInfo.Arguments = args == null ? null : "\"" + args.Replace("\"", "%22") + "\"";
                proc.StartInfo.UseShellExecute = false;
                proc.Start();

            }
            catch (Exception ex)
            {
                Log.error("[StartBroswerTwo]", ex);
            }
        }

    }
}
