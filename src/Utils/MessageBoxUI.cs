/*
 * Shows a MessageBoxCustom modally and reduces its lastResult to YES or NO. A closed window cannot
 * be shown again, so a fresh one is created whenever the held one is not active.
 */
using System.Windows;

namespace WinOfflineReader.Utils
{
    public static class MessageBoxUI
    {
        static MessageBoxCustom msgBx = new MessageBoxCustom();
        public static MessageBoxResultUI Show()
        {
            if (!msgBx.IsActive)
            {
                msgBx = new MessageBoxCustom();
            }
            msgBx.ShowDialog();

            if (msgBx.lastResult == MessageBoxResultUI.YES)
            {
                return MessageBoxResultUI.YES;
            }
            return MessageBoxResultUI.NO;
        }
    }
}
