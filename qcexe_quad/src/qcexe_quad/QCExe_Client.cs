/*
 * Shows a grid of launcher panels for configured external programs and apps inside the quad
 * display framework, and checks a per-system license before starting any of them. onDesignData and
 * onProjectData parse XML into layout values and a list of QuadApp entries. run must come after
 * both: it builds the grid, registers tags, checks the license, auto-starts programs and creates
 * one panel per app plus empty fillers. show chooses between the panel view drawn by myShow and an
 * error message, and the scroll handlers move the first visible panel in steps of two before
 * redrawing. A one-shot timer refreshes the run status every 10 s on the UI dispatcher; without
 * license data, a ten-minute demo timer ends all interaction.
 */
using GAG.WindowsTools.Taskbar;
using hs_client_framework;
using hs_client_framework.UI;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Xml;

namespace qcexe_quad
{
    public class QCExe_Client : IQuadContent
    {
        /// <summary>
        /// Appended to the reversed system id before hashing in run, so the hash depends on both
        /// the machine and this constant.
        /// </summary>
        private const string LicenseSalt = "LICENSE-SALT-PLACEHOLDER-000";
        /// <summary>
        /// Splits the decoded license text into hash and three fields; run also checks app paths
        /// for it to choose how an app-id entry is started.
        /// </summary>
        private const string LicenseSeparator = "%";
        /// <summary>
        /// UDP port used by writeInfo and writeError when broadcast logging is switched on in the
        /// project data.
        /// </summary>
        private const int LogBroadcastPort = 9876;

        private string m_title = "";
        private int m_id;
        /// <summary>
        /// Holds the app panels first, in the same order as m_apps, followed by empty filler
        /// panels; myShow depends on this order to index a panel by app position.
        /// </summary>
        private List<QuadPanel> m_panels = new List<QuadPanel>();
        private Canvas m_display;
        private Canvas m_buttonCanvas = new Canvas();
        /// <summary>
        /// The six slot canvases match the 2 columns by 3 rows of m_grid, so six panels are visible
        /// at a time.
        /// </summary>
        private Canvas m_slot1 = new Canvas();
        private Canvas m_slot2 = new Canvas();
        private Canvas m_slot3 = new Canvas();
        private Canvas m_slot4 = new Canvas();
        private Canvas m_slot5 = new Canvas();
        private Canvas m_slot6 = new Canvas();
        private UniformGrid m_grid = new UniformGrid();
        /// <summary>
        /// Kept so that run can pass the same design XML to every QuadPanel it creates.
        /// </summary>
        private byte[] m_designData;
        private int m_gridWidth;
        private int m_gridHeight;
        private int m_gridTop;
        private int m_gridLeft;
        private int m_buttonsTop;
        private CButton m_btnLineUp;
        private CButtonData m_btnLineUpData;
        private CButton m_btnLineDown;
        private CButtonData m_btnLineDownData;
        private CButton m_btnPageUp;
        private CButtonData m_btnPageUpData;
        private CButton m_btnPageDown;
        private CButtonData m_btnPageDownData;
        private CButton m_btnTaskbar;
        private CButtonData m_btnTaskbarData;
        private CIconVector m_backgroundIcon;
        private CIconVectorData m_backgroundIconData;
        /// <summary>
        /// Owns the slots and panels and the index of the first visible panel, which the scroll
        /// handlers change in steps of two, one grid row.
        /// </summary>
        private QuadPanelManager m_panelManager = new QuadPanelManager();
        private CIconVector m_errorIcon;
        private CIconVectorData m_errorIconData;
        private CText m_errorText;
        private CTextData m_errorTextData;
        private string m_licenseField1 = "";
        private string m_licenseField2 = "";
        private string m_licenseField3 = "";
        /// <summary>
        /// Expected hash, taken from the first part of the decoded license; show compares it again
        /// with m_computedHash.
        /// </summary>
        private string m_licenseHash = "";
        private string m_licenseData = "";
        private bool m_licensed;
        /// <summary>
        /// Set when the license text cannot be decoded or split, and also on any other exception
        /// during the check; run then logs a read error instead of the license fields.
        /// </summary>
        private bool m_licenseError;
        /// <summary>
        /// Filled only when the computed hash matched, so it stays empty for an unlicensed client.
        /// </summary>
        private string m_computedHash = "";
        private bool m_showPanels = true;
        private System.Timers.Timer m_demoTimer;
        /// <summary>
        /// Once set, it blocks tag triggers, the taskbar button and timer refreshes, and show
        /// displays only the expiry message.
        /// </summary>
        private bool m_demoStopped;
        /// <summary>
        /// True while the panel view is on screen; clear resets it so that timer refreshes do not
        /// draw panels over an error message, while clear_active leaves it set.
        /// </summary>
        private bool m_shown;
        private bool m_broadcastLog;
        public List<CListeDataItem> app_QuadListe = new List<CListeDataItem>();
        private List<QuadApp> m_apps;
        private List<CQuadPanelClick> m_clickHandlers;
        private bool m_hideTaskbar;
        private bool m_panelFlag;
        private int m_panelValue;
        private System.Timers.Timer m_checkTimer;
        /// <summary>
        /// Read in the check timer's finally block so that a halted plugin does not restart the
        /// timer.
        /// </summary>
        private bool m_halted;

        /// <summary>
        /// user32 entry points; the two with public access can be called from outside this class.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        public static extern bool ShowWindow(IntPtr hWnd, int wFlags);

        [DllImport("user32.dll", EntryPoint = "keybd_event")]
        private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);

        /// <summary>
        /// Registers the six slot canvases with the panel manager in a fixed order, before any
        /// panels are added in run.
        /// </summary>
        public QCExe_Client()
        {
            m_panelManager.addSlot(m_slot1);
            m_panelManager.addSlot(m_slot2);
            m_panelManager.addSlot(m_slot3);
            m_panelManager.addSlot(m_slot4);
            m_panelManager.addSlot(m_slot5);
            m_panelManager.addSlot(m_slot6);
            m_apps = new List<QuadApp>();
            m_clickHandlers = new List<CQuadPanelClick>();
        }

        /* Interface-Eigenschaften  */
        public int _id
        {
            get { return m_id; }
            set { m_id = value; }
        }

        public string _title
        {
            get { return m_title; }
            set { m_title = value; }
        }

        /* Interface-Methoden */

        public void onBroadcast(string _msg, string _value) { }

        public void onAbortAction() { }

        public void onHaltPlugin()
        {
            // Set before the timer stops, so that a check already running sees the flag in its
            // finally block and does not restart the timer.
            m_halted = true;
            m_checkTimer.Stop();

            // Restores the taskbar only if it is currently hidden, whether project data or the
            // taskbar button hid it.
            if (m_hideTaskbar)
            {
                Taskbar.Show();
            }

            // Writes 0 to the tag of every app, including apps with TagId 0 that run never
            // registered.
            for (int i = 0; i < m_apps.Count; i++)
            {
                CQuadEnvironment._item.writeTagNum(m_apps[i].TagId, 0);
            }
        }

        public void onSetConfigState(bool _state)
        {
        }

        /// <summary>
        /// Reads every element anywhere below the root, not only direct children, and fills the
        /// fields that run and myShow need later; an empty root leaves all layout values at 0.
        /// </summary>
        public void onDesignData(byte[] _data)
        {
            m_designData = _data;
            XmlReader reader = XmlReader.Create(new MemoryStream(_data));

            reader.MoveToContent();

            // A self-closing root has no children, so there is nothing to read.
            if (reader.IsEmptyElement)
            {
                return;
            }

            string rootName = reader.Name;
            while (reader.Read())
            {
                // Reaching the root's end tag ends parsing; any content after it is ignored.
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == rootName)
                {
                    return;
                }
                if (reader.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                switch (reader.Name)
                {
                    case "grid":
                        // Attributes are read one by one; names not listed below are skipped, and
                        // a missing attribute keeps its old value.
                        if (reader.HasAttributes)
                        {
                            while (reader.MoveToNextAttribute())
                            {
                                switch (reader.Name)
                                {
                                    case "left":
                                        // Convert.ToInt16 limits each value to -32768..32767; a
                                        // larger or non-numeric value throws, and this method does
                                        // not catch it.
                                        m_gridLeft = Convert.ToInt16(reader.Value);
                                        break;
                                    case "top":
                                        m_gridTop = Convert.ToInt16(reader.Value);
                                        break;
                                    case "width":
                                        m_gridWidth = Convert.ToInt16(reader.Value);
                                        break;
                                    case "height":
                                        m_gridHeight = Convert.ToInt16(reader.Value);
                                        break;
                                }
                            }
                        }
                        break;
                    case "buttons":
                        if (reader.HasAttributes)
                        {
                            while (reader.MoveToNextAttribute())
                            {
                                if (reader.Name == "top")
                                {
                                    m_buttonsTop = Convert.ToInt16(reader.Value);
                                }
                            }
                        }
                        break;
                    case "background":
                        // From here on, each element is handed to its data class; if an element
                        // appears twice, the later one wins.
                        m_backgroundIconData = new CIconVectorData(reader);
                        break;
                    case "lineUp":
                        m_btnLineUpData = new CButtonData(reader);
                        break;
                    case "lineDown":
                        m_btnLineDownData = new CButtonData(reader);
                        break;
                    case "pageUp":
                        m_btnPageUpData = new CButtonData(reader);
                        break;
                    case "pageDown":
                        m_btnPageDownData = new CButtonData(reader);
                        break;
                    case "taskbar":
                        m_btnTaskbarData = new CButtonData(reader);
                        break;
                    case "errorIcon":
                        m_errorIconData = new CIconVectorData(reader);
                        break;
                    case "errorText":
                        m_errorTextData = new CTextData(reader);
                        break;
                }
            }
        }

        /// <summary>
        /// Reads license and option attributes from "property" elements and adds a QuadApp for each
        /// "item" element; items are added to m_apps without clearing it, so a second call adds the
        /// apps again.
        /// </summary>
        public void onProjectData(byte[] _data)
        {
            XmlReader reader = XmlReader.Create(new MemoryStream(_data));

            reader.MoveToContent();

            if (!reader.IsEmptyElement) // Wenn es nicht leer ist
            {
                string rootName = reader.Name;
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.EndElement: // Haben wir ein Element-Ende 
                            if (reader.Name == rootName)
                                return;
                            break;
                        case XmlNodeType.Element: // Haben wir ein Element? 
                            switch (reader.Name)
                            {
                                case "property":      // Haben wir das Element "property"?
                                    m_licenseData = reader.GetAttribute("license");
                                    // Only the exact strings "true" and "false" change a flag; a
                                    // missing or other value keeps the previous setting.
                                    if (reader.GetAttribute("broadcastLog") == "true")
                                        m_broadcastLog = true;
                                    else if (reader.GetAttribute("broadcastLog") == "false")
                                        m_broadcastLog = false;
                                    if (reader.GetAttribute("hideTaskbar") == "true")
                                        m_hideTaskbar = true;
                                    else if (reader.GetAttribute("hideTaskbar") == "false")
                                        m_hideTaskbar = false;
                                    if (reader.GetAttribute("panelFlag") == "true")
                                        m_panelFlag = true;
                                    else if (reader.GetAttribute("panelFlag") == "false")
                                        m_panelFlag = false;
                                    // A missing panelValue attribute gives null, which
                                    // Convert.ToInt32 turns into 0; a non-numeric value throws.
                                    m_panelValue = Convert.ToInt32(reader.GetAttribute("panelValue"));
                                    break;
                                case "item":      // Haben wir das Element "item"?
                                    QuadApp app = new QuadApp();
                                    app.readItem(reader);
                                    m_apps.Add(app);
                                    break;
                            }
                            break;
                    }
                }
            }
        }

        public void onUserDefData(byte[] _data) { }

        public void init(int _id, string _titel)
        {
            m_id = _id;
            m_title = _titel;
        }

        /// <summary>
        /// Needs the design and project data to be loaded first. Any exception in the outer try is
        /// logged and skips every later step, including creating the panels.
        /// </summary>
        public void run(Canvas _display)
        {
            try
            {
                m_display = _display;

                m_grid.Height = m_gridHeight;
                m_grid.Width = m_gridWidth;
                // A 2×3 grid of six cells, which matches the six slots and the step sizes used by
                // the scroll handlers.
                m_grid.Columns = 2;
                m_grid.Rows = 3;
                m_grid.SetValue(Canvas.TopProperty, Convert.ToDouble(m_gridTop));
                m_grid.SetValue(Canvas.LeftProperty, Convert.ToDouble(m_gridLeft));
                m_grid.HorizontalAlignment = HorizontalAlignment.Center;
                m_grid.VerticalAlignment = VerticalAlignment.Center;
                m_panelManager.setGrid(ref m_grid);
                m_buttonCanvas.SetValue(Canvas.TopProperty, Convert.ToDouble(m_buttonsTop));

                for (int i = 0; i < m_apps.Count; i++)
                {
                    // Tag id 0 or less means the app is not bound to a tag, so no change
                    // notification is registered for it.
                    if (m_apps[i].TagId > 0)
                    {
                        CQuadEnvironment._item.registerTag(m_apps[i].TagId,
                                                      new CQuadEnvironment.DelegateOnTagChanged(onTagChanged));
                    }
                }

                // The check timer is one-shot (AutoReset false) and onCheckApps restarts it in
                // finally. A refresh every 10 s therefore never overlaps the previous one, and it
                // keeps running even after an error, until the plugin halts or the demo ends.
                m_halted = false;
                m_checkTimer = new System.Timers.Timer(10000);
                m_checkTimer.AutoReset = false;
                m_checkTimer.Elapsed += new ElapsedEventHandler(onCheckApps);
                m_checkTimer.Start();

                // The path is relative, so it is resolved against the current working directory.
                FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo("qcexe_quad.exe");
                writeInfo("QCExe_Client started! Version " + versionInfo.ProductVersion + ".");

                try
                {
                    // The license is Base64 of UTF-8 text with at least four parts separated by
                    // LicenseSeparator; fewer parts throw an index error, which sets
                    // m_licenseError.
                    string licenseText = Encoding.UTF8.GetString(Convert.FromBase64String(m_licenseData));
                    string[] licenseParts = licenseText.Split(new string[] { LicenseSeparator }, StringSplitOptions.None);
                    m_licenseHash = licenseParts[0];
                    m_licenseField1 = licenseParts[1];
                    m_licenseField2 = licenseParts[2];
                    m_licenseField3 = licenseParts[3];

                    string reversedId = "";
                    // Builds the system id backwards, e.g. "AB12" becomes "21BA".
                    for (int i = CQuadEnvironment._item.systemId.Length - 1; i >= 0; i--)
                    {
                        reversedId = reversedId + CQuadEnvironment._item.systemId[i];
                    }

                    List<char> chars = new List<char>();
                    // Only the first 28 characters of the reversed id followed by the salt are
                    // used; the reversed id always fills the front, and the salt fills the rest
                    // when the id is shorter.
                    for (int i = 0; i < 28; i++)
                    {
                        chars.Add((reversedId + LicenseSalt)[i]);
                    }

                    List<int> codes = new List<int>();
                    foreach (char c in chars)
                    {
                        codes.Add(c);
                    }

                    string mixed = "";
                    int factor = 5;
                    foreach (int code in codes)
                    {
                        // Evaluated as ((code*code) % factor) * (code + factor), with factor going
                        // 5, 6, 7 and so on; e.g. code 67 with factor 5 gives 4489 % 5 = 4, then 4
                        // * 72 = 288, which appends "288".
                        int value = code * code % factor * (code + factor);
                        factor += 1;
                        mixed += value.ToString();
                    }

                    StringBuilder hash = new StringBuilder();
                    using (SHA256 sha = SHA256.Create())
                    {
                        // The digit string is hashed with SHA-256 and written as 64 lowercase hex
                        // characters, so the stored hash must match exactly, case included.
                        byte[] hashBytes = sha.ComputeHash(Encoding.UTF8.GetBytes(mixed));
                        for (int i = 0; i < hashBytes.Length; i++)
                        {
                            hash.Append(hashBytes[i].ToString("x2"));
                        }
                    }

                    if (hash.ToString() == m_licenseHash)
                    {
                        m_licensed = true;
                        m_computedHash = hash.ToString();
                    }
                }
                catch (Exception)
                {
                    m_licenseError = true;
                    m_licensed = false;
                }

                // Demo mode starts only when license data is empty; in that case no program is
                // auto-started, but show still draws the panels until the timer ends.
                if (m_licenseData == "")
                {
                    // 600000 ms is ten minutes; the timer fires once.
                    m_demoTimer = new System.Timers.Timer(600000);
                    m_demoTimer.AutoReset = false;
                    m_demoTimer.Elapsed += new ElapsedEventHandler(onDemoTimer_timed_out);
                    m_demoTimer.Start();
                    writeInfo("Demo mode started");
                }

                if (m_licenseError)
                {
                    writeInfo("License could not be read");
                }
                else
                {
                    writeInfo("License: " + m_licenseField1 + ", " + m_licenseField2 + ", " + m_licenseField3 + " valid: " + m_licensed.ToString());
                }

                if (m_hideTaskbar)
                {
                    Taskbar.Hide();
                }

                // Auto-start runs only for a license whose hash matched; a start failure for one
                // app is logged, and the remaining apps are still tried.
                if (m_licensed)
                {
                    foreach (QuadApp app in m_apps)
                    {
                        try
                        {
                            if (!app.IsAppId)
                            {
                                if (File.Exists(app.Path))
                                {
                                    if (app.AutoStart)
                                    {
                                        FileInfo file = new FileInfo(app.Path);
                                        // The process name is the file name up to its first dot,
                                        // e.g. "tool.v2.exe" is looked up as "tool", so an app
                                        // that is already running is not started again.
                                        string[] nameParts = Regex.Split(file.Name, "\\.");
                                        Process[] running = Process.GetProcessesByName(nameParts[0]);
                                        if (running.Length <= 0)
                                        {
                                            Process process = new Process();
                                            process.StartInfo.FileName = app.Path;
                                            process.StartInfo.Arguments = app.Arguments;
                                            process.StartInfo.WorkingDirectory = file.Directory.ToString();
                                            process.StartInfo.WindowStyle = ProcessWindowStyle.Minimized;
                                            process.Start();
                                        }
                                    }
                                }
                                else
                                {
                                    // A missing file marks the app unavailable; its panel then
                                    // gets the missing icon and the "%NOITEM" caption, and this
                                    // flag is passed to its click handler.
                                    app.Available = false;
                                }
                            }
                            else if (app.AutoStart)
                            {
                                // App-id entries that contain the separator are started as a plain
                                // process; the others are passed by their path to the activation
                                // manager.
                                if (app.Path.Contains(LicenseSeparator))
                                {
                                    Process process = new Process();
                                    process.StartInfo.FileName = app.Path;
                                    process.Start();
                                }
                                else
                                {
                                    ApplicationActivationManager activationManager = new ApplicationActivationManager();
                                    uint processId;
                                    activationManager.ActivateApplication(app.Path, null, ActivateOptions.None, out processId);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            writeError(ex.ToString());
                            writeError("Could not start " + app.Title);
                        }
                    }
                    // SendKeys treats "%" as Alt, so this sends Alt+Tab once after the starts.
                    System.Windows.Forms.SendKeys.SendWait("%{TAB}");
                }

                foreach (QuadApp app in m_apps)
                {
                    // Each handler gets a copy of the app's settings at this moment and is kept in
                    // m_clickHandlers alongside its panel.
                    CQuadPanelClick clickHandler = new CQuadPanelClick(app.Path, app.Arguments, app.Available, app.IsAppId, this, m_panelFlag, m_panelValue);
                    QuadPanel panel = new QuadPanel(m_designData, 4, true, new CButton.DelegateOnClick(clickHandler.click));
                    m_panels.Add(panel);
                    m_clickHandlers.Add(clickHandler);
                    m_panelManager.addPanel(panel);
                }

                // Pads to at least six panels so that the grid is full, e.g. 3 apps get 3 empty
                // panels.
                if (m_panels.Count < 6)
                {
                    int existing = m_panels.Count;
                    for (int i = 1; i <= 6 - existing; i++)
                    {
                        QuadPanel emptyPanel = new QuadPanel(m_designData, 5, true, null);
                        m_panels.Add(emptyPanel);
                        m_panelManager.addPanel(emptyPanel);
                    }
                }

                // Keeps the count even so that every row of two is complete, e.g. 7 apps get one
                // more empty panel, for 8 in total.
                if (m_panels.Count % 2 != 0)
                {
                    QuadPanel emptyPanel = new QuadPanel(m_designData, 5, true, null);
                    m_panels.Add(emptyPanel);
                    m_panelManager.addPanel(emptyPanel);
                }
            }
            catch (Exception ex)
            {
                writeError(ex.ToString());
            }
        }

        /// <summary>
        /// The order of the checks matters: an ended demo comes first, then a failed license (only
        /// when license data was given), then the panel view. Any exception clears the display and
        /// shows a generic error.
        /// </summary>
        public void show(int _pos)
        {
            try
            {
                if (m_demoStopped)
                {
                    m_errorIcon = CIconVector.create(m_errorIconData, m_display);
                    m_errorText = CText.create(m_errorTextData, m_display);
                    m_errorText._text = CTranslate.translate("%DEMO_EXPIRED");
                    return;
                }

                // Empty license data skips this block, so a demo session reaches the panel view
                // even though it is not licensed.
                if (!m_licensed || m_computedHash != m_licenseHash)
                {
                    if (m_licenseData != "")
                    {
                        m_errorIcon = CIconVector.create(m_errorIconData, m_display);
                        m_errorText = CText.create(m_errorTextData, m_display);
                        m_errorText._text = CTranslate.translate("%LICENSE_INVALID");
                        return;
                    }
                }

                if (m_showPanels)
                {
                    myShow(_pos);
                    return;
                }

                m_errorIcon = CIconVector.create(m_errorIconData, m_display);
                m_errorText = CText.create(m_errorTextData, m_display);
                m_errorText._text = CTranslate.translate("%PANELS_DISABLED");
            }
            catch (Exception ex)
            {
                writeError(ex.ToString());
                clear();
                m_errorIcon = CIconVector.create(m_errorIconData, m_display);
                m_errorText = CText.create(m_errorTextData, m_display);
                m_errorText._text = CTranslate.translate("%ERROR");
            }
        }

        /// <summary>
        /// Draws the background and the five buttons, sets each app panel's status icon from the
        /// current process list, arranges the panels through the manager, and then sets the
        /// captions.
        /// </summary>
        public void myShow(int _pos)
        {
            try
            {
                m_shown = true;
                m_backgroundIcon = CIconVector.create(m_backgroundIconData, m_display);
                // Buttons go into m_buttonCanvas, which is added back to the display on every
                // redraw because clear_active removes all children.
                m_btnTaskbar = CButton.create(m_btnTaskbarData, m_buttonCanvas, new CButton.DelegateOnClick(onTaskbarShowHideClick));
                m_btnLineUp = CButton.create(m_btnLineUpData, m_buttonCanvas, new CButton.DelegateOnClick(onLineUpClick));
                m_btnLineDown = CButton.create(m_btnLineDownData, m_buttonCanvas, new CButton.DelegateOnClick(onLineDownClick));
                m_btnPageUp = CButton.create(m_btnPageUpData, m_buttonCanvas, new CButton.DelegateOnClick(onPageUpClick));
                m_btnPageDown = CButton.create(m_btnPageDownData, m_buttonCanvas, new CButton.DelegateOnClick(onPageDownClick));
                m_display.Children.Add(m_buttonCanvas);

                int index = 0;
                foreach (QuadApp app in m_apps)
                {
                    // Panels are reached by app index, which works only because run added the app
                    // panels first and in the same order.
                    if (m_panels[index].button != null)
                    {
                        if (!app.IsAppId)
                        {
                            if (app.Available)
                            {
                                FileInfo file = new FileInfo(app.Path);
                                string[] nameParts = Regex.Split(file.Name, "\\.");
                                Process[] running = Process.GetProcessesByName(nameParts[0]);
                                if (running.Length > 0)
                                {
                                    // Status is looked up again on every redraw, so the timer
                                    // refresh keeps these icons up to date.
                                    m_panels[index].statusIcon._icon = "%ICON_RUNNING";
                                }
                                else
                                {
                                    m_panels[index].statusIcon._icon = "%ICON_STOPPED";
                                }
                            }
                            else
                            {
                                m_panels[index].statusIcon._icon = "%ICON_MISSING";
                            }
                        }
                        else
                        {
                            m_panels[index].statusIcon._icon = "%ICON_APP";
                        }
                    }
                    index++;
                }

                // Arranging comes before the captions are set, and the grid is added only after
                // the manager has laid out the visible panels.
                m_panelManager.arrange();
                m_display.Children.Add(m_grid);

                index = 0;
                foreach (QuadApp app in m_apps)
                {
                    if (app.Available)
                    {
                        if (m_panels[index].caption != null)
                        {
                            m_panels[index].caption._text = app.Title;
                        }
                    }
                    else
                    {
                        if (m_panels[index].caption != null)
                        {
                            m_panels[index].caption._text = CTranslate.translate("%NOITEM") + " (" + app.Title + ")";
                        }
                    }
                    index++;
                }
            }
            catch (Exception ex)
            {
                writeError(ex.ToString());
                clear();
                m_errorIcon = CIconVector.create(m_errorIconData, m_display);
                m_errorText = CText.create(m_errorTextData, m_display);
                m_errorText._text = CTranslate.translate("%ERROR");
            }
        }

        /// <summary>
        /// Toggles the taskbar and keeps m_hideTaskbar in step, so that onHaltPlugin knows whether
        /// it has to show the taskbar again.
        /// </summary>
        public void onTaskbarShowHideClick()
        {
            if (m_demoStopped)
            {
                return;
            }

            if (m_hideTaskbar)
            {
                Taskbar.Show();
                m_hideTaskbar = false;
                return;
            }

            Taskbar.Hide();
            m_hideTaskbar = true;
        }

        /// <summary>
        /// Runs on a timer thread, so the work is passed to the UI dispatcher, because
        /// onDemoModeStopped changes WPF controls.
        /// </summary>
        public void onDemoTimer_timed_out(Object source, ElapsedEventArgs e)
        {
            try
            {
                CQuadEnvironment._item.mainCanvas.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new DelegateOnTimer_timed_out(onDemoModeStopped));
            }
            catch (Exception ex)
            {
                writeError(ex.ToString());
            }
        }

        public void onDemoModeStopped()
        {
            try
            {
                // The flag is set before the timer stops, so a check that is running does not
                // restart the timer in its finally block.
                m_demoStopped = true;
                var checkTimer = m_checkTimer;
                checkTimer.Stop();
                Taskbar.Show();

                // Only a display showing panels is replaced; otherwise the next show call draws
                // the expiry message.
                if (m_shown)
                {
                    clear();
                    m_errorIcon = CIconVector.create(m_errorIconData, m_display);
                    m_errorText = CText.create(m_errorTextData, m_display);
                    m_errorText._text = CTranslate.translate("%DEMO_EXPIRED");
                }
            }
            catch (Exception ex)
            {
                writeError(ex.ToString());
            }
        }

        /// <summary>
        /// A tag value that rounds to 1 acts like a panel click, e.g. 0.6 triggers and 1.5 does
        /// not, because Math.Round rounds to even and gives 2. Every app bound to that tag fires.
        /// </summary>
        public void onTagChanged(int _tagId, double _numValue, string _textValue)
        {
            if (m_demoStopped)
            {
                return;
            }

            for (int i = 0; i < m_apps.Count; i++)
            {
                if (_tagId == m_apps[i].TagId && (int)Math.Round(_numValue) == 1)
                {
                    // A new handler is built from the app's current settings, not taken from the
                    // one stored for its panel.
                    CQuadPanelClick clickHandler = new CQuadPanelClick(m_apps[i].Path, m_apps[i].Arguments, m_apps[i].Available, m_apps[i].IsAppId, this, m_panelFlag, m_panelValue);
                    clickHandler.click();
                }
            }
        }

        /// <summary>
        /// Always logs locally; the broadcast copy carries a timestamp and the raw error, without
        /// the prefix. A send failure is logged together with the original error, and the socket is
        /// closed in every case.
        /// </summary>
        public void writeError(string error)
        {
            UdpClient udpClient = new UdpClient();
            try
            {
                try
                {
                    string message = "Error detected on UDP (SIAL): " + error + " \n";
                    CLog.logError(message);
                    if (m_broadcastLog)
                    {
                        DateTime now = DateTime.Now;
                        string time = now.ToString("yyyy-MM-dd HH:mm:ss");
                        IPEndPoint endPoint = new IPEndPoint(IPAddress.Broadcast, LogBroadcastPort);
                        // Encoding.ASCII replaces characters outside ASCII with '?'.
                        byte[] data = Encoding.ASCII.GetBytes(time + " " + error);
                        udpClient.Send(data, data.Length, endPoint);
                    }
                }
                catch (Exception ex)
                {
                    CLog.logError("Error detected on UDP (SIAL): " + error + " \n");
                    CLog.logError("Error detected on UDP (SIAL): " + ex.ToString() + " \n");
                }
            }
            finally
            {
                udpClient.Close();
            }
        }

        /// <summary>
        /// Same pattern as writeError: a local log line and an optional timestamped UDP broadcast,
        /// with the socket closed in finally.
        /// </summary>
        public void writeInfo(string info)
        {
            UdpClient udpClient = new UdpClient();
            try
            {
                try
                {
                    CLog.logInfo("QCExe_Client: " + info);
                    if (m_broadcastLog)
                    {
                        DateTime now = DateTime.Now;
                        string time = now.ToString("yyyy-MM-dd HH:mm:ss");
                        IPEndPoint endPoint = new IPEndPoint(IPAddress.Broadcast, LogBroadcastPort);
                        byte[] data = Encoding.ASCII.GetBytes(time + " " + info);
                        udpClient.Send(data, data.Length, endPoint);
                    }
                }
                catch (Exception ex)
                {
                    CLog.logError("Error detected on UDP (SIAL): " + ex.ToString() + " \n");
                    CLog.logError("QCExe_Client: " + info);
                }
            }
            finally
            {
                udpClient.Close();
            }
        }

        /// <summary>
        /// Moves up one row of two if not already at the top, then redraws through show so that the
        /// license and demo checks apply again.
        /// </summary>
        public void onLineUpClick()
        {
            clear_active();
            if (0 < m_panelManager._firstVisiblePanel)
            {
                m_panelManager._firstVisiblePanel = m_panelManager._firstVisiblePanel - 2;
            }
            show(0);
        }

        public void onLineDownClick()
        {
            clear_active();
            // Moves down only while panels exist past the six visible ones, e.g. with 8 panels the
            // first index goes from 0 to 2 and then stops.
            if (m_panels.Count > m_panelManager._firstVisiblePanel + 6)
            {
                m_panelManager._firstVisiblePanel = m_panelManager._firstVisiblePanel + 2;
            }
            show(0);
        }

        public void onPageUpClick()
        {
            clear_active();
            // Moves back by up to one page of six without going below 0, e.g. 4 goes to 0 and 8
            // goes to 2.
            if (m_panelManager._firstVisiblePanel == 2)
            {
                m_panelManager._firstVisiblePanel = m_panelManager._firstVisiblePanel - 2;
            }
            else if (m_panelManager._firstVisiblePanel == 4)
            {
                m_panelManager._firstVisiblePanel = m_panelManager._firstVisiblePanel - 4;
            }
            else if (m_panelManager._firstVisiblePanel >= 6)
            {
                m_panelManager._firstVisiblePanel = m_panelManager._firstVisiblePanel - 6;
            }
            show(0);
        }

        public void onPageDownClick()
        {
            clear_active();
            // Moves forward by as much as the remaining panels allow, up to six; e.g. 10 panels at
            // first index 0 match first+10, so the first index becomes 4 and panels 4..9 are
            // shown.
            if (m_panels.Count == m_panelManager._firstVisiblePanel + 8)
            {
                m_panelManager._firstVisiblePanel = m_panelManager._firstVisiblePanel + 2;
            }
            else if (m_panels.Count == m_panelManager._firstVisiblePanel + 10)
            {
                m_panelManager._firstVisiblePanel = m_panelManager._firstVisiblePanel + 4;
            }
            else if (m_panels.Count >= m_panelManager._firstVisiblePanel + 12)
            {
                m_panelManager._firstVisiblePanel = m_panelManager._firstVisiblePanel + 6;
            }
            show(0);
        }

        /// <summary>
        /// Redraws only while panels are on screen, so a refresh never replaces an error message
        /// that clear set up.
        /// </summary>
        private void refresh()
        {
            if (m_shown)
            {
                clear_active();
                myShow(0);
            }
        }

        /// <summary>
        /// Timer callback on a worker thread; the redraw runs synchronously on the UI dispatcher,
        /// and the timer is started again only after it finishes.
        /// </summary>
        public void onCheckApps(object source, ElapsedEventArgs e)
        {
            try
            {
                try
                {
                    if (!m_demoStopped)
                    {
                        CQuadEnvironment._item.mainCanvas.Dispatcher.Invoke(DispatcherPriority.Normal,
                            new DelegateOnCheckApps(refresh));
                    }
                }
                catch (Exception ex)
                {
                    writeError(ex.ToString());
                }
            }
            finally
            {
                // A halt or the end of the demo during this check keeps the timer stopped.
                if (!m_halted && !m_demoStopped)
                {
                    m_checkTimer.Start();
                }
            }
        }

        /// <summary>
        /// Removes every control and child and marks the view as not shown; used before showing an
        /// error message.
        /// </summary>
        public void clear()
        {
            try
            {
                clearControls();
                m_panelManager.clear();
                m_display.Children.Clear();
                m_shown = false;
            }
            catch (Exception ex)
            {
                writeError(ex.ToString());
            }
        }

        /// <summary>
        /// Same as clear but leaves m_shown set, so scrolling and refreshes count as still showing
        /// panels.
        /// </summary>
        public void clear_active()
        {
            try
            {
                clearControls();
                m_panelManager.clear();
                m_display.Children.Clear();
            }
            catch (Exception ex)
            {
                writeError(ex.ToString());
            }
        }

        /// <summary>
        /// Each control is cleared and then set to null, so calling this again does nothing to
        /// controls that are already gone.
        /// </summary>
        private void clearControls()
        {
            if (m_backgroundIcon != null)
            {
                ((CBaseControl)m_backgroundIcon).clear();
                m_backgroundIcon = null;
            }
            if (m_btnTaskbar != null)
            {
                m_btnTaskbar.clear();
                m_btnTaskbar = null;
            }
            if (m_btnLineUp != null)
            {
                m_btnLineUp.clear();
                m_btnLineUp = null;
            }
            if (m_btnLineDown != null)
            {
                m_btnLineDown.clear();
                m_btnLineDown = null;
            }
            if (m_btnPageUp != null)
            {
                m_btnPageUp.clear();
                m_btnPageUp = null;
            }
            if (m_btnPageDown != null)
            {
                m_btnPageDown.clear();
                m_btnPageDown = null;
            }
            if (m_errorIcon != null)
            {
                ((CBaseControl)m_errorIcon).clear();
                m_errorIcon = null;
            }
            if (m_errorText != null)
            {
                m_errorText.clear();
                m_errorText = null;
            }
        }

        /// <summary>
        /// Signatures passed to Dispatcher.Invoke by the two timer callbacks.
        /// </summary>
        private delegate void DelegateOnTimer_timed_out();

        private delegate void DelegateOnCheckApps();
    }
}
