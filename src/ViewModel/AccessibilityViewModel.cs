/*
 * Supplies fixed English text strings for five areas of the interface, each area held in its own
 * static Hashtable keyed by short names. The five tables are built once by the get_EN_ factory
 * methods when the type is first initialized. Every read-only instance property then looks up one
 * fixed key in one table and returns the stored text. Instance hands out a shared object that is
 * created on first use, but the text comes only from the static tables, so any instance returns
 * the same strings. The class has no setters or other way to change a table after it is built.
 */
using System.Collections;
using System.Windows.Automation;
using MahApps.Metro.Controls;
using System.Windows.Documents;
using System.Windows;

namespace WinOfflineReader.ViewModel
{
	/// <summary>
	/// No constructor is declared, so the compiler supplies a public parameterless one; objects
	/// made with new behave exactly like Instance because they hold no state of their own.
	/// </summary>
	public class AccessibilityViewModel
	{
		#region Variables

		/// <summary>
		/// The backing field is public, so code that assigns it changes what Instance returns, and
		/// setting it to null makes the next Instance read build a fresh object.
		/// </summary>
		public static AccessibilityViewModel instance;
		public static AccessibilityViewModel Instance
		{
			get
			{
				// Only the first read finds null and creates the object; later reads return that
				// same object for as long as the field is left unchanged.
				if (instance == null)
				{
					instance = new AccessibilityViewModel();
				}
				return instance;
			}
		}

		/// <summary>
		/// These initializers run in textual order during type initialization, before any static
		/// member is used or any instance is made. Each factory builds its own new table and reads
		/// no other field, so their order does not matter. If a factory throws, for example because
		/// Add meets a key already present, type initialization fails and every later use of the
		/// class throws TypeInitializationException.
		/// </summary>
		private static Hashtable HT_Bookshelf = get_EN_Bookshelf();
		private static Hashtable HT_TOCPanel = get_EN_TOCPanel();
		private static Hashtable HT_EnhGallery = get_EN_EnhGallery();
		private static Hashtable HT_VDP = get_EN_VDP();
		private static Hashtable HT_EUPReader = get_EN_EUPReader();

		#region Book Shelf

		/// <summary>
		/// Every getter in this group indexes HT_Bookshelf directly. The Hashtable indexer returns
		/// null for an absent key, so ToString would then throw NullReferenceException. Each
		/// literal key must therefore match one added in get_EN_Bookshelf exactly, because string
		/// keys compare case-sensitively and ordinally.
		/// </summary>
		public string BSA_CommonSelected
		{
			// The stored value is returned as is, so this yields " Selected " with its leading and
			// trailing spaces.
			get { return HT_Bookshelf["CommonSelected"].ToString(); }
		}
		public string BSA_CommonOf
		{
			get { return HT_Bookshelf["CommonOf"].ToString(); }
		}
		public string BSA_CommonAvailable
		{
			get { return HT_Bookshelf["CommonAvailable"].ToString(); }
		}
		public string BSA_CommonWindowTitle
		{
			get { return HT_Bookshelf["CommonWindowTitle"].ToString(); }
		}
		public string BSA_CommonUseArrowKey
		{
			get { return HT_Bookshelf["CommonUseArrowKey"].ToString(); }
		}
		public string BSA_SidePanelButton
		{
			get { return HT_Bookshelf["SidePanelButton"].ToString(); }
		}
		public string BSA_SettingButton
		{
			get { return HT_Bookshelf["SettingButton"].ToString(); }
		}
		/// <summary>
		/// The key is spelled "SeachButton" in both this getter and the factory, and only the
		/// literal key has to agree with the table for the lookup to succeed.
		/// </summary>
		public string BSA_SeachButton
		{
			get { return HT_Bookshelf["SeachButton"].ToString(); }
		}
		public string BSA_ListViewButton
		{
			get { return HT_Bookshelf["ListViewButton"].ToString(); }
		}
		public string BSA_ThumbViewButton
		{
			get { return HT_Bookshelf["ThumbViewButton"].ToString(); }
		}
		public string BSA_ShelvesBooks
		{
			get { return HT_Bookshelf["ShelvesBooks"].ToString(); }
		}
		public string BSA_ShelvesVideos
		{
			get { return HT_Bookshelf["ShelvesVideos"].ToString(); }
		}
		public string BSA_ShelvesReading
		{
			get { return HT_Bookshelf["ShelvesReading"].ToString(); }
		}
		public string BSA_ShelvesCreateNew
		{
			get { return HT_Bookshelf["ShelvesCreateNew"].ToString(); }
		}
		public string BSA_ShelvesCustomShelf
		{
			get { return HT_Bookshelf["ShelvesCustomShelf"].ToString(); }
		}
		public string BSA_ShelvesWindowName
		{
			get { return HT_Bookshelf["ShelvesWindowName"].ToString(); }
		}
		public string BSA_ShelvesWindowCancel
		{
			get { return HT_Bookshelf["ShelvesWindowCancel"].ToString(); }
		}
		public string BSA_ShelvesWindowCreate
		{
			get { return HT_Bookshelf["ShelvesWindowCreate"].ToString(); }
		}
		public string BSA_BooksViewSortBy
		{
			get { return HT_Bookshelf["BooksViewSortBy"].ToString(); }
		}
		/// <summary>
		/// This value and the next one end in " - ", and the separator is part of the returned
		/// text.
		/// </summary>
		public string BSA_BooksViewHeaderThumb
		{
			get { return HT_Bookshelf["BooksViewHeaderThumb"].ToString(); }
		}
		public string BSA_BooksViewHeaderList
		{
			get { return HT_Bookshelf["BooksViewHeaderList"].ToString(); }
		}
		public string BSA_BooksItemDownload
		{
			get { return HT_Bookshelf["BooksItemDownload"].ToString(); }
		}
		public string BSA_BooksItemRead
		{
			get { return HT_Bookshelf["BooksItemRead"].ToString(); }
		}
		public string BSA_BooksItemPause
		{
			get { return HT_Bookshelf["BooksItemPause"].ToString(); }
		}
		public string BSA_BooksItemResume
		{
			get { return HT_Bookshelf["BooksItemResume"].ToString(); }
		}
		public string BSA_BooksItemRetry
		{
			get { return HT_Bookshelf["BooksItemRetry"].ToString(); }
		}
		/// <summary>
		/// The sign-out group reads the eight "Signout…" and "CloseSignoutWindow" entries, which
		/// form the last block added in get_EN_Bookshelf.
		/// </summary>
		public string BSA_SignoutWindowsTitle
		{
			get { return HT_Bookshelf["SignoutWindowsTitle"].ToString(); }
		}
		public string BSA_SignoutSync
		{
			get { return HT_Bookshelf["SignoutSync"].ToString(); }
		}
		public string BSA_SignoutButtonClick
		{
			get { return HT_Bookshelf["SignoutButtonClick"].ToString(); }
		}
		public string BSA_SignoutUpdateApp
		{
			get { return HT_Bookshelf["SignoutUpdateApp"].ToString(); }
		}
		public string BSA_SignoutWarning
		{
			get { return HT_Bookshelf["SignoutWarning"].ToString(); }
		}
		public string BSA_SignoutCancel
		{
			get { return HT_Bookshelf["SignoutCancel"].ToString(); }
		}
		public string BSA_SignoutSignout
		{
			get { return HT_Bookshelf["SignoutSignout"].ToString(); }
		}
		public string BSA_CloseSignoutWindow
		{
			get { return HT_Bookshelf["CloseSignoutWindow"].ToString(); }
		}

		/// <summary>
		/// Key mapping for Bookshelf keys
		/// </summary>
		/// <returns>Returns the english bookshelf</returns>
		public static Hashtable get_EN_Bookshelf()
		{
			// A new table is built on each call, so a caller of this public method gets its own
			// copy, and changing that copy leaves HT_Bookshelf as it was.
			Hashtable hash = new Hashtable();
			// -- For Sr Common --
			hash.Add("CommonSelected", " Selected ");
			hash.Add("CommonOf", " Of ");
			hash.Add("CommonAvailable", " Available ");
			hash.Add("CommonWindowTitle", "Contoso eBooks");
			hash.Add("CommonUseArrowKey", "Use arrow keys to navigate");
			// For Sr Main Buttons
			hash.Add("SidePanelButton", "SidePanel open or close");
			// Each Add throws ArgumentException when its key already exists, so a duplicated key
			// in this list stops the whole class from initializing.
			hash.Add("SettingButton", "Setting to open sign out window");
			hash.Add("SeachButton", "Search in your bookshelf");
			hash.Add("ListViewButton", "Display bookshelf in list view");
			hash.Add("ThumbViewButton", "Display bookshelf in thumbnail view");
			// For Sr ShelfTabs & Window
			hash.Add("ShelvesBooks", "Books available to download or read");
			hash.Add("ShelvesVideos", "Video Books available to download or read");
			hash.Add("ShelvesReading", "Reading Now");
			hash.Add("ShelvesCreateNew", "Create custom shelf by clicking add shelf");
			hash.Add("ShelvesCustomShelf", "Custom shelf ");
			hash.Add("ShelvesWindowName", "Please enter shelf name and click create button");
			hash.Add("ShelvesWindowCancel", "Cancel create shelf window");
			hash.Add("ShelvesWindowCreate", "Create custom shelf name");
			// For Sr BooksView
			hash.Add("BooksViewSortBy", "Bookshelf sort by");
			hash.Add("BooksViewHeaderThumb", "Focused on bookshelf thumbnail view - ");
			hash.Add("BooksViewHeaderList", "Focused on bookshelf list view - ");
			// The five "BooksItem…" values end with ". ", and that trailing text is kept in the
			// stored value.
			hash.Add("BooksItemDownload", "Download the Title. ");
			hash.Add("BooksItemRead", "Read the Title. ");
			hash.Add("BooksItemPause", "Pause the downloading Title. ");
			hash.Add("BooksItemResume", "Resume the downloading Title. ");
			hash.Add("BooksItemRetry", "Retry to download the Title. ");
			// For Sr Sign Out
			hash.Add("SignoutWindowsTitle", "Focused on sign out window. Press ESC key to close sign out");
			hash.Add("SignoutSync", "Click to re-synchronize entire Bookshelf. Already downloaded eBooks will not be deleted");
			hash.Add("SignoutButtonClick", "Clicking sign out will unlink your account from this device. Any eBooks that have been downloaded for offline reading will be deleted");
			hash.Add("SignoutUpdateApp", "Check for Application Update");
			hash.Add("SignoutWarning", "Warning! All downloaded eBooks will be removed from this device. Are you sure you want to sign out? Select Sign Out button to confirm or cancel button.");
			hash.Add("SignoutCancel", "Cancel Warning Window");
			hash.Add("SignoutSignout", "Sign out your account");
			hash.Add("CloseSignoutWindow", "Click to close sign out");
			// The table holds 34 entries, one for each of the 34 BSA_ properties.
			return hash;
		}

		#endregion Book Shelf

		/// <summary>
		/// The property names here do not map mechanically to keys: they start BST_Panel while the
		/// keys start TOCPanel, and BST_PanelHighlighNo reads "TOCPanelHighlightNo". Check each
		/// getter's literal key rather than its name.
		/// </summary>
		public string BST_PanelTocTitle
		{
			get { return HT_TOCPanel["TOCPanelTocTitle"].ToString(); }
		}
		public string BST_PanelHighlightTitle
		{
			get { return HT_TOCPanel["TOCPanelHighlightTitle"].ToString(); }
		}
		public string BST_PanelNotesTitle
		{
			get { return HT_TOCPanel["TOCPanelNotesTitle"].ToString(); }
		}
		public string BST_PanelBookmarkTitle
		{
			get { return HT_TOCPanel["TOCPanelBookmarkTitle"].ToString(); }
		}
		public string BST_PanelPopout
		{
			get { return HT_TOCPanel["TOCPanelPopout"].ToString(); }
		}
		public string BST_PanelPopin
		{
			get { return HT_TOCPanel["TOCPanelPopin"].ToString(); }
		}
		public string BST_PanelTocSeach
		{
			get { return HT_TOCPanel["TOCPanelTocSeach"].ToString(); }
		}
		public string BST_PanelTocSeachCancel
		{
			get { return HT_TOCPanel["TOCPanelTocSeachCancel"].ToString(); }
		}
		/// <summary>
		/// The value is "No Toc found". It and the no-search-result entry below share the same
		/// lookup rule as the other properties: a missing key makes ToString throw.
		/// </summary>
		public string BST_PanelTocNo
		{
			get { return HT_TOCPanel["TOCPanelTocNo"].ToString(); }
		}
		public string BST_PanelTocNoSearch
		{
			get { return HT_TOCPanel["TOCPanelTocNoSearch"].ToString(); }
		}
		public string BST_PanelTocChapter
		{
			get { return HT_TOCPanel["TOCPanelTocChapter"].ToString(); }
		}
		public string BST_PanelTocSubChapter
		{
			get { return HT_TOCPanel["TOCPanelTocSubChapter"].ToString(); }
		}
		public string BST_PanelHighlightSeach
		{
			get { return HT_TOCPanel["TOCPanelHighlightSeach"].ToString(); }
		}
		public string BST_PanelHighlighNo
		{
			get { return HT_TOCPanel["TOCPanelHighlightNo"].ToString(); }
		}
		public string BST_PanelHighlighNoSearch
		{
			get { return HT_TOCPanel["TOCPanelHighlightNoSearch"].ToString(); }
		}
		public string BST_PanelHighlightDelete
		{
			get { return HT_TOCPanel["TOCPanelHighlightDelete"].ToString(); }
		}
		public string BST_PanelHighlightGoto
		{
			get { return HT_TOCPanel["TOCPanelHighlightGoto"].ToString(); }
		}
		public string BST_PanelNotesSeach
		{
			get { return HT_TOCPanel["TOCPanelNotesSeach"].ToString(); }
		}
		/// <summary>
		/// Like get_EN_Bookshelf, this is public and returns a new table with 18 entries, matching
		/// the 18 BST_Panel properties.
		/// </summary>
		public static Hashtable get_EN_TOCPanel()
		{
			Hashtable hash = new Hashtable();
			hash.Add("TOCPanelTocTitle", "TOC Panel");
			hash.Add("TOCPanelHighlightTitle", "Highlight Panel");
			hash.Add("TOCPanelNotesTitle", "Notes Panel");
			hash.Add("TOCPanelBookmarkTitle", "Bookmark Panel");
			// "TOCPanelPopin" is added before "TOCPanelPopout", the reverse of the property order,
			// which has no effect because Hashtable lookups ignore insertion order.
			hash.Add("TOCPanelPopin", "Panel Pop in");
			hash.Add("TOCPanelPopout", "Panel Pop out");
			hash.Add("TOCPanelTocSeach", "Search in TOC Panel");
			hash.Add("TOCPanelTocSeachCancel", "Clear search field");
			hash.Add("TOCPanelTocNo", "No Toc found");
			hash.Add("TOCPanelTocNoSearch", "No Toc Search Result found");
			// The chapter and sub-chapter values end with a period that belongs to the stored
			// text.
			hash.Add("TOCPanelTocChapter", "Chapter.");
			hash.Add("TOCPanelTocSubChapter", "Sub Chapter.");
			hash.Add("TOCPanelHighlightSeach", "Search in Highlights Panel");
			hash.Add("TOCPanelHighlightNo", "No Highlight found");
			hash.Add("TOCPanelHighlightNoSearch", "No Highlight Search Result found");
			hash.Add("TOCPanelHighlightDelete", "Delete the selected Highlight");
			hash.Add("TOCPanelHighlightGoto", "Navigate to selected highlight location");
			hash.Add("TOCPanelNotesSeach", "Search in Notes Panel");
			return hash;
		}


		/// <summary>
		/// The gallery properties read HT_EnhGallery; each key must match one added in
		/// get_EN_EnhGallery.
		/// </summary>
		public string BST_EnhAncillaryWindow
		{
			get { return HT_EnhGallery["EnhAncillaryWindow"].ToString(); }
		}
		public string BST_EnhAncillaryWindowClose
		{
			get { return HT_EnhGallery["EnhAncillaryWindowClose"].ToString(); }
		}
		public string BST_EnhAncillaryNext
		{
			get { return HT_EnhGallery["EnhAncillaryNext"].ToString(); }
		}
		public string BST_EnhAncillaryPrev
		{
			get { return HT_EnhGallery["EnhAncillaryPrev"].ToString(); }
		}
		public string BST_EnhImage
		{
			get { return HT_EnhGallery["EnhImage"].ToString(); }
		}
		public string BST_EnhImageGoto
		{
			get { return HT_EnhGallery["EnhImageGoto"].ToString(); }
		}
		public string BST_EnhImageZoomIn
		{
			get { return HT_EnhGallery["EnhImageZoomIn"].ToString(); }
		}
		public string BST_EnhImageZoomOut
		{
			get { return HT_EnhGallery["EnhImageZoomOut"].ToString(); }
		}
		public string BST_EnhTable
		{
			get { return HT_EnhGallery["EnhTable"].ToString(); }
		}
		public string BST_EnhTableGoto
		{
			get { return HT_EnhGallery["EnhTableGoto"].ToString(); }
		}
		public string BST_EnhAlgo
		{
			get { return HT_EnhGallery["EnhAlgo"].ToString(); }
		}
		public string BST_EnhAlgoGoto
		{
			get { return HT_EnhGallery["EnhAlgoGoto"].ToString(); }
		}
		/// <summary>
		/// Builds a new 12-entry table covering the ancillary window, image, table and algorithm
		/// entries, one per gallery property above.
		/// </summary>
		public static Hashtable get_EN_EnhGallery()
		{
			Hashtable hash = new Hashtable();
			hash.Add("EnhAncillaryWindow", "Enhanced Gallery Window");
			hash.Add("EnhAncillaryWindowClose", "Enhanced Gallery Close Window");
			hash.Add("EnhAncillaryNext", "Navigate to next gallery item");
			hash.Add("EnhAncillaryPrev", "Navigate to previous gallery item");
			hash.Add("EnhImage", "Your in Image Gallery");
			hash.Add("EnhImageGoto", "Navigate to Image in the chapter");
			hash.Add("EnhImageZoomIn", "Zoom in the Image");
			hash.Add("EnhImageZoomOut", "Zoom out the Image");
			hash.Add("EnhTable", "Your in Table View Gallery");
			hash.Add("EnhTableGoto", "Navigate to Table in the chapter");
			hash.Add("EnhAlgo", "Your in Algorithm Gallery");
			hash.Add("EnhAlgoGoto", "Navigate to Algorithm in the chapter");
			return hash;
		}


		/// <summary>
		/// This reads the key "MeidaPlayerTitle", spelled the same as in get_EN_VDP; a change to
		/// either spelling alone makes the lookup return null.
		/// </summary>
		public string VDP_MediaPlayerTitle
		{
			get { return HT_VDP["MeidaPlayerTitle"].ToString(); }
		}
		public string VDP_PlayPause
		{
			get { return HT_VDP["PlayPause"].ToString(); }
		}
		public string VDP_DownloadAllVideos
		{
			get { return HT_VDP["DownloadAllVideos"].ToString(); }
		}
		public string VDP_StopDownloadingVideos
		{
			get { return HT_VDP["StopDownloadingVideos"].ToString(); }
		}
		public string VDP_CCEnabled
		{
			get { return HT_VDP["CCEnabled"].ToString(); }
		}
		public string VDP_ScrubBar
		{
			get { return HT_VDP["ScrubBar"].ToString(); }
		}
		public string VDP_Fullscreen
		{
			get { return HT_VDP["Fullscreen"].ToString(); }
		}
		public string VDP_Normalscreen
		{
			get { return HT_VDP["Normalscreen"].ToString(); }
		}
		public string VDP_VolumeScrubBar
		{
			get { return HT_VDP["VolumeScrubBar"].ToString(); }
		}
		/// <summary>
		/// Unlike the first three factories this one is private, so the only way to reach its table
		/// is through HT_VDP and the VDP_ properties.
		/// </summary>
		private static Hashtable get_EN_VDP()
		{
			Hashtable hash = new Hashtable();
			hash.Add("MeidaPlayerTitle", "Focused on media player window.");
			hash.Add("PlayPause", "Play and Pause");
			hash.Add("DownloadAllVideos", "Download All Videos");
			hash.Add("StopDownloadingVideos", "Stop downloading videos");
			hash.Add("CCEnabled", "Subtitles or closed captions button");
			hash.Add("ScrubBar", "Time scrub bar");
			// The key "Fullscreen" also exists in the EUPReader table, but the tables are
			// separate, so there is no clash. For example, VDP_Fullscreen returns "Fullscreen"
			// while EpubReader_Fullscreen returns "Full Screen".
			hash.Add("Fullscreen", "Fullscreen");
			hash.Add("Normalscreen", "Normalscreen");
			hash.Add("VolumeScrubBar", "Volume scrub bar");
			// The table has 9 entries, one for each VDP_ property.
			return hash;
		}


		/// <summary>
		/// The EpubReader_ properties read HT_EUPReader, whose keys carry no area prefix except the
		/// "Settings_" group.
		/// </summary>
		public string EpubReader_BackToShelf
		{
			get { return HT_EUPReader["BackToShelf"].ToString(); }
		}
		public string EpubReader_TOC
		{
			get { return HT_EUPReader["TOC"].ToString(); }
		}
		public string EpubReader_Bookmark
		{
			get { return HT_EUPReader["Bookmark"].ToString(); }
		}
		public string EpubReader_Bookmarked
		{
			get { return HT_EUPReader["Bookmarked"].ToString(); }
		}
		public string EpubReader_Settings
		{
			get { return HT_EUPReader["Settings"].ToString(); }
		}
		public string EpubReader_Search
		{
			get { return HT_EUPReader["Search"].ToString(); }
		}
		public string EpubReader_Fullscreen
		{
			get { return HT_EUPReader["Fullscreen"].ToString(); }
		}
		public string EpubReader_Normalscreen
		{
			get { return HT_EUPReader["Normalscreen"].ToString(); }
		}
		public string EpubReader_Citation
		{
			get { return HT_EUPReader["Citation"].ToString(); }
		}
		public string EpubReader_Print
		{
			get { return HT_EUPReader["Print"].ToString(); }
		}
		public string EpubReader_MlaTab
		{
			get { return HT_EUPReader["MlaTab"].ToString(); }
		}
		public string EpubReader_ApaTab
		{
			get { return HT_EUPReader["ApaTab"].ToString(); }
		}
		public string EpubReader_ChicagoTab
		{
			get { return HT_EUPReader["ChicagoTab"].ToString(); }
		}
		public string EpubReader_CopyCitationContent
		{
			get { return HT_EUPReader["CopyCitationContent"].ToString(); }
		}
		public string EpubReader_CopyCitationLink
		{
			get { return HT_EUPReader["CopyCitationLink"].ToString(); }
		}
		/// <summary>
		/// The Settings_ getters from here on read the font, size, brightness, mode, margin and
		/// theme entries. Their keys include the "Settings_" prefix exactly as added in
		/// get_EN_EUPReader.
		/// </summary>
		public string EpubReader_Settings_FontCombo
		{
			get { return HT_EUPReader["Settings_FontCombo"].ToString(); }
		}
		public string EpubReader_Settings_FontDefault
		{
			get { return HT_EUPReader["Settings_FontDefault"].ToString(); }
		}
		public string EpubReader_Settings_FontComic
		{
			get { return HT_EUPReader["Settings_FontComic"].ToString(); }
		}
		public string EpubReader_Settings_FontCourier
		{
			get { return HT_EUPReader["Settings_FontCourier"].ToString(); }
		}
		public string EpubReader_Settings_FontGeorgia
		{
			get { return HT_EUPReader["Settings_FontGeorgia"].ToString(); }
		}
		public string EpubReader_Settings_FontHelvetica
		{
			get { return HT_EUPReader["Settings_FontHelvetica"].ToString(); }
		}
		public string EpubReader_Settings_FontPalatino
		{
			get { return HT_EUPReader["Settings_FontPalatino"].ToString(); }
		}
		public string EpubReader_Settings_FontVerdana
		{
			get { return HT_EUPReader["Settings_FontVerdana"].ToString(); }
		}
		public string EpubReader_Settings_sizeIncrease
		{
			get { return HT_EUPReader["Settings_sizeIncrease"].ToString(); }
		}
		/// <summary>
		/// The getter and the key both use "Settings_sizeDecrees" as written, and the lookup
		/// depends only on the key matching.
		/// </summary>
		public string EpubReader_Settings_sizeDecrees
		{
			get { return HT_EUPReader["Settings_sizeDecrees"].ToString(); }
		}
		public string EpubReader_Settings_brightnessbar
		{
			get { return HT_EUPReader["Settings_brightnessbar"].ToString(); }
		}
		public string EpubReader_Settings_scroll
		{
			get { return HT_EUPReader["Settings_scroll"].ToString(); }
		}
		public string EpubReader_Settings_swipe
		{
			get { return HT_EUPReader["Settings_swipe"].ToString(); }
		}
		public string EpubReader_Settings_NarrowMargin
		{
			get { return HT_EUPReader["Settings_NarrowMargin"].ToString(); }
		}
		public string EpubReader_Settings_MediumMargin
		{
			get { return HT_EUPReader["Settings_MediumMargin"].ToString(); }
		}
		public string EpubReader_Settings_WideMargin
		{
			get { return HT_EUPReader["Settings_WideMargin"].ToString(); }
		}
		public string EpubReader_Settings_NormalTheme
		{
			get { return HT_EUPReader["Settings_NormalTheme"].ToString(); }
		}
		public string EpubReader_Settings_SepiaTheme
		{
			get { return HT_EUPReader["Settings_SepiaTheme"].ToString(); }
		}
		public string EpubReader_Settings_NightTheme
		{
			get { return HT_EUPReader["Settings_NightTheme"].ToString(); }
		}
		public string EpubReader_PreviousPage
		{
			get { return HT_EUPReader["PreviousPage"].ToString(); }
		}
		public string EpubReader_PreviousChapter
		{
			get { return HT_EUPReader["PreviousChapter"].ToString(); }
		}
		public string EpubReader_NextPage
		{
			get { return HT_EUPReader["NextPage"].ToString(); }
		}
		public string EpubReader_NextChapter
		{
			get { return HT_EUPReader["NextChapter"].ToString(); }
		}
		/// <summary>
		/// This property is typed object, yet it returns the string from the table, so a caller
		/// needing a string has to cast it.
		/// </summary>
		public object EpubReader_PageSlider
		{
			get { return HT_EUPReader["PageSlider"].ToString(); }
		}
		/// <summary>
		/// This factory is private, like get_EN_VDP, and returns a new table with 39 entries, one
		/// per EpubReader_ property.
		/// </summary>
		private static Hashtable get_EN_EUPReader()
		{
			Hashtable hash = new Hashtable();
			// Entries from "BackToShelf" through "CopyCitationLink" serve the reader's main
			// controls and citation tabs; the values are returned verbatim, including their
			// lower-case starts.
			hash.Add("BackToShelf", "Back to book shelf");
			hash.Add("TOC", "Table of content view");
			hash.Add("Bookmark", "Focused on Bookmark");
			hash.Add("Bookmarked", "Focused on Bookmarked");
			hash.Add("Settings", "Settings View");
			hash.Add("Search", "Search with in the book");
			hash.Add("Fullscreen", "Full Screen");
			hash.Add("Normalscreen", "Normal Screen");
			hash.Add("Citation", "Citation");
			hash.Add("Print", "Print");
			hash.Add("MlaTab", "MLA tab");
			hash.Add("ApaTab", "Apa tab");
			hash.Add("ChicagoTab", "Chicago tab");
			hash.Add("CopyCitationContent", "copy citation content");
			hash.Add("CopyCitationLink", "copy citation link");
			hash.Add("Settings_FontCombo", "Epub Font changes menu");
			hash.Add("Settings_FontDefault", "Default");
			hash.Add("Settings_FontComic", "Comic Sans MS");
			hash.Add("Settings_FontCourier", "Courier New");
			hash.Add("Settings_FontGeorgia", "Georgia");
			hash.Add("Settings_FontHelvetica", "Helvetica");
			hash.Add("Settings_FontPalatino", "Palatino");
			hash.Add("Settings_FontVerdana", "Verdana");
			hash.Add("Settings_sizeIncrease", "Increase font Size");
			hash.Add("Settings_sizeDecrees", "Decrees font size");
			hash.Add("Settings_brightnessbar", "brightness slider");
			hash.Add("Settings_scroll", "scroll mode");
			hash.Add("Settings_swipe", "swipe mode");
			hash.Add("Settings_NarrowMargin", "Narrow Margin");
			hash.Add("Settings_MediumMargin", "Medium Margin");
			hash.Add("Settings_WideMargin", "Wide Margin");
			hash.Add("Settings_NormalTheme", "Normal Theme");
			hash.Add("Settings_SepiaTheme", "Sepia Theme");
			hash.Add("Settings_NightTheme", "Night Theme");
			hash.Add("PreviousPage", "Previous Page");
			hash.Add("PreviousChapter", "Previous Chapter");
			hash.Add("NextPage", "Next Page");
			hash.Add("NextChapter", "Next Chapter");
			hash.Add("PageSlider", "Page Slider");

			// Because the table is built once into HT_EUPReader during type initialization, a
			// value edited here takes effect only when the application next starts.
			return hash;
		}
		#endregion Variables
	}
}
