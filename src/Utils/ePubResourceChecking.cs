/*
 * Picks the toolbar ResourceDictionary that matches the reader's current colour mode and loads it
 * from the application assembly's Style folder.
 */
using System;
using System.Windows;
using WinOfflineReader.Enum;

namespace WinOfflineReader.Utils
{
    public class ePubResourceChecking
    {
        private static ePubResourceChecking _instance;
        public static ePubResourceChecking Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ePubResourceChecking();
                }
                return _instance;
            }
        }

        /// <summary>
        /// The mode is compared with the Value of Normal, Sepia and Night in turn; any other mode
        /// returns null, so callers must handle a missing style. The forced garbage collection runs
        /// on every call, before loading.
        /// </summary>
        public ResourceDictionary getResource()
        {
            ResourceDictionary toolbarStyle = null;
            GC.Collect();
            if (Model.OfflineModel.Instance.ePubMode == ePubModes.Normal.Value)
            {

                // The component URI is built from AssemblyName, so that name must match the
                // assembly that contains the XAML file.
                toolbarStyle = (ResourceDictionary)Application.LoadComponent(new Uri(Model.OfflineModel.Instance.AssemblyName + ";component/Style/EPubToolbarStyle.xaml", UriKind.RelativeOrAbsolute));
            }
            else if (Model.OfflineModel.Instance.ePubMode == ePubModes.Sepia.Value)
            {
                toolbarStyle = (ResourceDictionary)Application.LoadComponent(new Uri(Model.OfflineModel.Instance.AssemblyName + ";component/Style/EPubToolbarSepiaStyle.xaml", UriKind.RelativeOrAbsolute));
            }
            else if (Model.OfflineModel.Instance.ePubMode == ePubModes.Night.Value)
            {
                toolbarStyle = (ResourceDictionary)Application.LoadComponent(new Uri(Model.OfflineModel.Instance.AssemblyName + ";component/Style/EPubToolbarNightStyle.xaml", UriKind.RelativeOrAbsolute));
            }

            return toolbarStyle;
        }
    }
}
