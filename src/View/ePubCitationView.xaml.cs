/*
 * A citation window that raises KeyDownEvent when Escape is pressed, so its owner can react; all
 * other keys are ignored.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WinOfflineReader.View
{
    public partial class ePubCitationView : Window
    {
        public ePubCitationView()
        {
            InitializeComponent();
            // Attached in the constructor so Escape works as soon as the window opens.
            this.KeyDown += citationView_KeyDown;
        }
        public delegate void KeyDownEventHandler();
        public event KeyDownEventHandler KeyDownEvent;
        private void citationView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                if (this.KeyDownEvent != null)
                    this.KeyDownEvent();
            }
        }
    }
}
