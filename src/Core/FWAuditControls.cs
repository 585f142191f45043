/*
 * The firewall audit controls of a refresh panel: the time span to show (from, to), playback
 * through the audit log (fast back, forward, fast forward, to the end) and the view mode (log or
 * accumulated). Each control reports to the native module under its FWAuditControlFlags id.
 */
using System;
using System.Windows.Forms;

namespace melleVan.Core
{
    public class FWAuditControls
    {
        private readonly RefreshFilterPanel m_panel;
        private PhionaRibbonButton m_btnMode;

        public FWAuditControls(RefreshFilterPanel panel)
        {
            m_panel = panel;
        }

        /// <summary>
        /// Adds the controls to the panel; call before the panel's createControls.
        /// </summary>
        public void create()
        {
            addTime("From", FWAuditControlFlags.TimeFrom);
            addTime("To", FWAuditControlFlags.TimeTo);

            addPlayButton("<<", "Fast backward", FWAuditControlFlags.PlayFastBack);
            addPlayButton(">", "Play forward", FWAuditControlFlags.PlayForw);
            addPlayButton(">>", "Fast forward", FWAuditControlFlags.PlayFastForw);
            addPlayButton(">|", "To the end", FWAuditControlFlags.PlayEnd);

            m_btnMode = new PhionaRibbonButton("Log");
            m_btnMode.Style = RibbonButtonStyle.DropDown;
            m_btnMode.CalcIndividualWidth = true;
            m_btnMode.ToolTip = "View mode";
            m_btnMode.DropDownItems.Add(modeEntry("Log", FWAuditControlFlags.ModeLog));
            m_btnMode.DropDownItems.Add(modeEntry("Accumulated", FWAuditControlFlags.ModeAccu));
            m_panel.addCustomItem(m_btnMode, (uint)FWAuditControlFlags.SelectMode, false);
        }

        private void addTime(string label, FWAuditControlFlags id)
        {
            CaldanorRibbonDateTime time = new CaldanorRibbonDateTime(label);
            time.CalcIndividualWidth = true;
            time.DateTimeBoxChanged += delegate { nativeModuleInterface.ribbonItemAction(m_panel.HWnd, (uint)id, time.MFCTime); };
            m_panel.addCustomItem(time, (uint)id, false);
        }

        private void addPlayButton(string text, string toolTip, FWAuditControlFlags id)
        {
            PhionaRibbonButton button = new PhionaRibbonButton(text);
            button.CalcIndividualWidth = true;
            button.ToolTip = toolTip;
            m_panel.addCustomItem(button, (uint)id, true);
        }

        private PhionaRibbonButton modeEntry(string text, FWAuditControlFlags id)
        {
            PhionaRibbonButton entry = new PhionaRibbonButton(text);
            entry.TextAlignment = TextAlignment.West;
            entry.Tag = (uint)id;
            entry.Click += delegate
            {
                m_btnMode.Text = entry.Text;
                nativeModuleInterface.ribbonButtonPressed(m_panel.HWnd, (uint)id);
            };
            return entry;
        }
    }
}
