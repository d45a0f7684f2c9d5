/*
 * Holds the fixed pixel sizes and corner radii that the views share, so window, menu, content and
 * wizard popup layouts stay consistent. Several sizes add up to their container: the 80 menu plus
 * the 1397 content give the 1477 window width, and the 40 top bar plus the 860 content give the
 * 900 window height.
 */
using System.Windows;

namespace DrataRa
{
    public static class ViewConstants
    {
        public const double WINDOW_MIN_WIDTH = 1240;
        public const double WINDOW_MIN_HEIGHT = 768;

        public const double WINDOW_WIDTH = 1477;
        public const double WINDOW_HEIGHT = 900;

        public const double TOP_BAR_HEIGHT = 40;

        public const double MAIN_MENU_WIDTH = 80;
        public const double MAIN_CONTENT_WIDTH = 1397;
        public const double MAIN_CONTENT_HEIGHT = 860;

        public const double CONTENT_WIDTH = 1238;
        public const double CONTENT_HEIGHT = 629;

        /// <summary>
        /// The 89 archive menu plus the 771 archive content fill the 860 main content height.
        /// </summary>
        public const double ARCHIVE_MENU_HEIGHT = 89;
        public const double ARCHIVE_CONTENT_HEIGHT = 771;

        public const double PATIENT_UPSERT_WIDTH = 790;

        /// <summary>
        /// The 100 header, 423 content and 100 footer add up to the 623 modal height.
        /// </summary>
        public const double WIZARD_POPUP_MODAL_WIDTH = 900;
        public const double WIZARD_POPUP_MODAL_HEIGHT = 623;
        public const double WIZARD_POPUP_MODAL_HEADER_HEIGHT = 100;
        public const double WIZARD_POPUP_MODAL_FOOTER_HEIGHT = 100;
        public const double WIZARD_POPUP_MODAL_CONTENT_HEIGHT = 423;
        public const double WIZARD_POPUP_MODAL_CONTENT_WIDTH = 821;

        public const double WIZARD_POPUP_MODAL_FILE_FORMATS_LIST_HEIGHT = 323;

        public const double WIZARD_POPUP_MODAL_SECOND_STEP_LIST_HEIGHT = 223;
        public const double WIZARD_POPUP_MODAL_SECOND_STEP_LIST_WIDTH = 400;

        public const double WIZARD_POPUP_MODAL_THIRD_STEP_LIST_HEIGHT = 357;
        public const double WIZARD_POPUP_MODAL_THIRD_STEP_LIST_WIDTH = 190;
        public const double WIZARD_POPUP_MODAL_THIRD_STEP_LIST_ITEM_WIDTH = 200;

        public const double SETTINGS_CONTENT_WIDTH = 1047;
        public const double SETTINGS_CONTENT_HEIGHT = 772;

        /// <summary>
        /// CornerRadius is a struct, so C# cannot declare it const; these are static fields
        /// instead.
        /// </summary>
        public static CornerRadius LIST_ITEM_CORNER_RADIUS = new CornerRadius(8);
        public static CornerRadius WINDOW_CORNER_RADIUS = new CornerRadius(24);
    }
}
