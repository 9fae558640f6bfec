/*
 * Builds a fixed set of brushes from constant colors, plus one primary brush taken from the
 * colorCode attribute of an XML element. It then applies these brushes to an ePubMediaItemView
 * row. The constructor must run first so the brushes exist. ApplyThemeToVideoItem then chooses
 * among them depending on whether the row is a header, selected or alternate, and calls the view's
 * own theme methods.
 */
using System;
using System.Windows.Media;
using System.Xml.Linq;
using WinOfflineReader.View;

namespace WinOfflineReader.Model
{
    public class Theme
    {
        public SolidColorBrush ThemePrimaryColor { get; private set; }

        public SolidColorBrush ForegroundColor { get; private set; }
        public SolidColorBrush LightForegroundColor { get; private set; }
        public SolidColorBrush SemiForegroundColor { get; private set; }

        public SolidColorBrush BackgroundColor { get; private set; }
        public SolidColorBrush SemiLightBackgroundColor { get; private set; }
        public SolidColorBrush LightBackgroundColor { get; private set; }

        public Theme(XElement theme)
        {
            _ApplyThemeColors(theme);
        }
        /// <summary>
        /// The foreground and background brushes always come from the same constant colors; only
        /// ThemePrimaryColor depends on the XML. If theme is null, ThemePrimaryColor stays null. If
        /// the attribute is missing, reading its Value throws; if its text is not a color,
        /// ColorConverter throws, and construction fails either way.
        /// </summary>
        private void _ApplyThemeColors(XElement theme)
        {

            LightForegroundColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            ForegroundColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#333333"));
            SemiForegroundColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#a3a3a3"));

            BackgroundColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#f2f2f2"));
            SemiLightBackgroundColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#fafafa"));
            LightBackgroundColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));

            if (theme != null)
            {
                ThemePrimaryColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(theme.Attribute("colorCode").Value));
            }
        }
        /// <summary>
        /// Sets the shared defaults first, then overrides them. A header row hides the title,
        /// colors the header with the primary brush and uses the light background. Any other row
        /// hides the header and calls ApplyDefaultItemTheme. A selected row then takes the primary
        /// background with light text; an unselected row that is not alternate takes the semi-light
        /// background. For example, selected=false and alternate=true keeps BackgroundColor.
        /// </summary>
        internal void ApplyThemeToVideoItem(ePubMediaItemView nvideoItem, bool selected, bool alternate, bool header)
        {
            nvideoItem.Theme = this;
            nvideoItem.status.Foreground = SemiForegroundColor;
            nvideoItem.line.Stroke = ForegroundColor;

            nvideoItem.Background = BackgroundColor;
            nvideoItem.title.Foreground = ForegroundColor;

            // header takes precedence, so selected and alternate are ignored for header rows.
            if (header)
            {
                nvideoItem.title.Visibility = System.Windows.Visibility.Hidden;
                nvideoItem.header.Foreground = ThemePrimaryColor;
                nvideoItem.Background = LightBackgroundColor;
            }
            else
            {
                nvideoItem.header.Visibility = System.Windows.Visibility.Hidden;
                // ApplyDefaultItemTheme runs before ApplySelectedItemTheme, so for selected rows
                // the selected theme is applied last.
                nvideoItem.ApplyDefaultItemTheme();
                if (selected)
                {
                    nvideoItem.Background = ThemePrimaryColor;
                    nvideoItem.title.Foreground = LightForegroundColor;
                    nvideoItem.ApplySelectedItemTheme();
                }
                else if (!alternate)
                {
                    nvideoItem.Background = SemiLightBackgroundColor;
                }
            }
        }
    }
}
