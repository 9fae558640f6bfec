/*
 * Holds one ePub search hit: a chapter label, the result text, a source string, a ready-made WPF
 * TextBlock, page and chapter numbers, a search index and three visibility values, all set by
 * callers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using WinOfflineReader.Model;
using WinOfflineReader.View;
using System.Data.SQLite;

namespace WinOfflineReader.Model
{
    public class ePubSearchModel
    {
        public ePubSearchModel()
        {
        }

        public string Chapter { get; set; }

        public string resultText { get; set; }

        public string source { get; set; }

        public System.Windows.Controls.TextBlock diplayText { get; set; }

        public Int64 PageNo { get; set; }

        public Int64 ChapterNo { get; set; }

        public int SearchIndex { get; set; }

        public System.Windows.Visibility ChapterVisibilty { get; set; }

        public System.Windows.Visibility RelevencyVisibilty { get; set; }

        public System.Windows.Visibility visible { get; set; }
    }
}
