/*
 * Carries one shelf entry for display: its title and book count as text, a numeric id, a duplicate
 * count and accessibility text, all set by callers.
 */
using WinOfflineReader.Model;
using System.Windows;
using System.Windows.Controls;
using WinOfflineReader.Properties;
using WinOfflineReader.View;

namespace WinOfflineReader.Model
{
    public class AddShlefModel
    {
        public AddShlefModel()
        {
         
        }

        public string AddShelfTitle { get; set; }
        public string AddShelfBookCount { get; set; }
        public int AddShelfId { get; set; }
        public int DuplicateCount { get; set; }
        public string AccessibilityText { get; set; }
    }
}
