using System;
using WinOfflineReader.Commands;

namespace WinOfflineReader.Managers
{
    /// <summary>
    /// Runs the device registration (UUIDCommand: register a new device or verify the stored
    /// uuid) and passes its completion or error on.
    /// </summary>
    class UUIDManager
    {
        public delegate void Complete(object sender, EventArgs e);
        public delegate void Error(string msg);
        public event Complete CompleteEvent;
        public event Error ErrorEvent;

        public void execute()
        {
            UUIDCommand uuidCommand = new UUIDCommand();
            uuidCommand.CompleteEvent += uuidCommand_CompleteEvent;
            uuidCommand.ErrorEvent += uuidCommand_ErrorEvent;
            uuidCommand.execute();
        }

        private void uuidCommand_CompleteEvent(object sender, EventArgs e)
        {
            if (CompleteEvent != null)
            {
                CompleteEvent(this, e);
            }
        }

        private void uuidCommand_ErrorEvent(string msg)
        {
            if (ErrorEvent != null)
            {
                ErrorEvent(msg);
            }
        }
    }
}
