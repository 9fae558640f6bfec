// Stand-in for PDFTron PDFNet (namespace pdftron.PDF, printing and stamping): only the members
// WinOfflineReader calls. The stand-in has no renderer: pages are not drawn and stamps are not
// placed.
using System;

namespace pdftron.PDF
{
    public class PDFRasterizer
    {
        public enum Type
        {
            e_BuiltIn,
            e_GDIPlus
        }
    }

    public class PDFDraw : IDisposable
    {
        /// <summary>
        /// These setters keep nothing; in PDFNet they set how later DrawInRect calls render the
        /// page.
        /// </summary>
        public void SetPrintMode(bool is_printing)
        {
        }

        public void SetRasterizerType(PDFRasterizer.Type type)
        {
        }

        public void SetRotate(Page.Rotate r)
        {
        }

        public void SetDPI(double dpi)
        {
        }

        /// <summary>
        /// Leaves gr as it was, so nothing of the page reaches the Graphics; PDFNet's PDFDraw
        /// renders the page into rect using the settings made beforehand.
        /// </summary>
        public void DrawInRect(Page page, System.Drawing.Graphics gr, Rect rect)
        {
        }

        public void Dispose()
        {
        }
    }

    public class PageSet
    {
        public enum Filter
        {
            e_all
        }

        /// <summary>
        /// Both range ends are dropped here; in PDFNet a PageSet holds the pages from range_start
        /// to range_end that Stamper calls act on.
        /// </summary>
        public PageSet(int range_start, int range_end)
        {
        }

        public PageSet(int range_start, int range_end, Filter filter)
        {
        }
    }

    public class Stamper : IDisposable
    {
        public enum SizeType
        {
            e_relative_scale
        }

        public enum HorizontalAlignment
        {
            e_horizontal_left,
            e_horizontal_center,
            e_horizontal_right
        }

        public enum VerticalAlignment
        {
            e_vertical_bottom,
            e_vertical_center,
            e_vertical_top
        }

        /// <summary>
        /// The size arguments are ignored here; in PDFNet they set the stamp's size, taken relative
        /// to the page for e_relative_scale.
        /// </summary>
        public Stamper(SizeType size_type, double a, double b)
        {
        }

        /// <summary>
        /// SetAlignment, SetOpacity and SetFontColor store nothing here; in PDFNet they apply to
        /// each stamp placed afterwards.
        /// </summary>
        public void SetAlignment(HorizontalAlignment horizontal_alignment, VerticalAlignment vertical_alignment)
        {
        }

        public void SetOpacity(double opacity)
        {
        }

        public void SetFontColor(ColorPt font_color)
        {
        }

        /// <summary>
        /// Leaves doc as it was; PDFNet writes src_txt as a stamp on each page of dest_pages.
        /// </summary>
        public void StampText(PDFDoc doc, string src_txt, PageSet dest_pages)
        {
        }

        /// <summary>
        /// Removes nothing here; in PDFNet this deletes the stamps that Stamper placed on the pages
        /// of page_set.
        /// </summary>
        public static void DeleteStamps(PDFDoc doc, PageSet page_set)
        {
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Print settings handed to the print job. The paper sizes carry the Windows paper codes
    /// (those of System.Drawing.Printing.PaperKind), under the two spellings the callers use.
    /// </summary>
    public class PrinterMode
    {
        public enum Orientation
        {
            portrait,
            landscape,
            Portrait = portrait,
            Landscape = landscape
        }

        public enum ScaleType
        {
            FitPage
        }

        public enum PaperSize
        {
            letter = 1,
            Letter = 1,
            lettersmall = 2,
            LetterSmall = 2,
            tabloid = 3,
            Tabloid = 3,
            ledger = 4,
            Ledger = 4,
            legal = 5,
            Legal = 5,
            Statement = 6,
            executive = 7,
            Executive = 7,
            a3 = 8,
            A3 = 8,
            a4 = 9,
            A4 = 9,
            a4small = 10,
            A4Small = 10,
            a5 = 11,
            A5 = 11,
            b4 = 12,
            B4 = 12,
            b5 = 13,
            B5 = 13,
            folio = 14,
            Folio = 14,
            quarto = 15,
            Quarto = 15,
            standard_10x14 = 16,
            Standard10x14 = 16,
            standard_11x17 = 17,
            Standard11x17 = 17,
            note = 18,
            Note = 18,
            number_9_envelope = 19,
            Number9Envelope = 19,
            number_10_envelope = 20,
            Number10Envelope = 20,
            number_11_envelope = 21,
            Number11Envelope = 21,
            number_12_envelope = 22,
            Number12Envelope = 22,
            number_14_envelope = 23,
            Number14Envelope = 23,
            csheet = 24,
            CSheet = 24,
            dsheet = 25,
            DSheet = 25,
            esheet = 26,
            ESheet = 26,
            dl_envelope = 27,
            DLEnvelope = 27,
            c5_envelope = 28,
            C5Envelope = 28,
            c3_envelope = 29,
            C3Envelope = 29,
            c4_envelope = 30,
            C4Envelope = 30,
            c6_envelope = 31,
            C6Envelope = 31,
            c65_envelope = 32,
            C65Envelope = 32,
            b4_envelope = 33,
            B4Envelope = 33,
            b5_envelope = 34,
            B5Envelope = 34,
            b6_envelope = 35,
            B6Envelope = 35,
            italy_envelope = 36,
            ItalyEnvelope = 36,
            monarch_envelope = 37,
            MonarchEnvelope = 37,
            us_standard_fanfold = 39,
            USStandardFanfold = 39,
            german_standard_fanfold = 40,
            GermanStandardFanfold = 40,
            german_legal_fanfold = 41,
            GermanLegalFanfold = 41,
            isob4 = 42,
            IsoB4 = 42,
            japanese_postcard = 43,
            JapanesePostcard = 43,
            standard_9x11 = 44,
            Standard9x11 = 44,
            standard_10x11 = 45,
            Standard10x11 = 45,
            standard_15x11 = 46,
            Standard15x11 = 46,
            invite_envelope = 47,
            InviteEnvelope = 47,
            letter_extra = 50,
            LetterExtra = 50,
            legal_extra = 51,
            LegalExtra = 51,
            tabloid_extra = 52,
            TabloidExtra = 52,
            a4extra = 53,
            A4Extra = 53,
            letter_transverse = 54,
            LetterTransverse = 54,
            a4transverse = 55,
            A4Transverse = 55,
            letter_extratransverse = 56,
            LetterExtraTransverse = 56,
            letter_plus = 59,
            LetterPlus = 59,
            a4plus = 60,
            A4Plus = 60,
            a5transverse = 61,
            A5Transverse = 61,
            b5transverse = 62,
            B5Transverse = 62,
            a3extra = 63,
            A3Extra = 63,
            a5extra = 64,
            A5Extra = 64,
            b5extra = 65,
            B5Extra = 65,
            a2 = 66,
            A2 = 66,
            a3transverse = 67,
            A3Transverse = 67,
            a3extratransverse = 68,
            A3ExtraTransverse = 68,
            a6 = 70,
            A6 = 70,
            japanese_envelope_kaku_number_2 = 71,
            JapaneseEnvelopeKakuNumber2 = 71,
            japanese_envelope_kaku_number_3 = 72,
            JapaneseEnvelopeKakuNumber3 = 72,
            japanese_envelope_chou_number_3 = 73,
            JapaneseEnvelopeChouNumber3 = 73,
            japanese_envelope_chou_number_4 = 74,
            JapaneseEnvelopeChouNumber4 = 74,
            letterrotated = 75,
            LetterRotated = 75,
            a3rotated = 76,
            A3Rotated = 76,
            a4rotated = 77,
            A4Rotated = 77,
            a5rotated = 78,
            A5Rotated = 78,
            b4_jis_rotated = 79,
            B4JisRotated = 79,
            b5_jis_rotated = 80,
            B5JisRotated = 80,
            japanese_postcard_rotated = 81,
            JapanesePostcardRotated = 81,
            japanese_double_postcard_rotated = 82,
            JapaneseDoublePostcardRotated = 82,
            a6rotated = 83,
            A6Rotated = 83,
            japanese_envelope_kaku_number_2_rotated = 84,
            JapaneseEnvelopeKakuNumber2Rotated = 84,
            japanese_envelope_kaku_number_3_rotated = 85,
            JapaneseEnvelopeKakuNumber3Rotated = 85,
            japanese_envelope_chou_number_3_rotated = 86,
            JapaneseEnvelopeChouNumber3Rotated = 86,
            japanese_envelope_chou_number_4_rotated = 87,
            JapaneseEnvelopeChouNumber4Rotated = 87,
            b6jis = 88,
            B6Jis = 88,
            b6_jis_rotated = 89,
            B6JisRotated = 89,
            standard_12x11 = 90,
            Standard12x11 = 90,
            japanese_envelope_you_number_4 = 91,
            JapaneseEnvelopeYouNumber4 = 91,
            japanese_envelope_you_number_4_rotated = 92,
            JapaneseEnvelopeYouNumber4Rotated = 92,
            prc_16k = 93,
            Prc16K = 93,
            prc_32k = 94,
            Prc32K = 94,
            prc_32k_big = 95,
            Prc32KBig = 95,
            prc_envelope_number_1 = 96,
            PrcEnvelopeNumber1 = 96,
            prc_envelope_number_2 = 97,
            PrcEnvelopeNumber2 = 97,
            prc_envelope_number_3 = 98,
            PrcEnvelopeNumber3 = 98,
            prc_envelope_number_4 = 99,
            PrcEnvelopeNumber4 = 99,
            prc_envelope_number_5 = 100,
            PrcEnvelopeNumber5 = 100,
            prc_envelope_number_6 = 101,
            PrcEnvelopeNumber6 = 101,
            prc_envelope_number_7 = 102,
            PrcEnvelopeNumber7 = 102,
            prc_envelope_number_8 = 103,
            PrcEnvelopeNumber8 = 103,
            prc_envelope_number_9 = 104,
            PrcEnvelopeNumber9 = 104,
            prc_envelope_number_10 = 105,
            PrcEnvelopeNumber10 = 105,
            prc_16k_rotated = 106,
            Prc16KRotated = 106,
            prc_32k_rotated = 107,
            Prc32KRotated = 107,
            prc_32k_big_rotated = 108,
            Prc32KBigRotated = 108,
            prc_envelope_number_1_rotated = 109,
            PrcEnvelopeNumber1Rotated = 109,
            prc_envelope_number_2_rotated = 110,
            PrcEnvelopeNumber2Rotated = 110,
            prc_envelope_number_3_rotated = 111,
            PrcEnvelopeNumber3Rotated = 111,
            prc_envelope_number_4_rotated = 112,
            PrcEnvelopeNumber4Rotated = 112,
            prc_envelope_number_5_rotated = 113,
            PrcEnvelopeNumber5Rotated = 113,
            prc_envelope_number_6_rotated = 114,
            PrcEnvelopeNumber6Rotated = 114,
            prc_envelope_number_7_rotated = 115,
            PrcEnvelopeNumber7Rotated = 115,
            prc_envelope_number_8_rotated = 116,
            PrcEnvelopeNumber8Rotated = 116,
            prc_envelope_number_9_rotated = 117,
            PrcEnvelopeNumber9Rotated = 117,
            prc_envelope_number_10_rotated = 118,
            PrcEnvelopeNumber10Rotated = 118
        }

        private int copy_count = 1;
        private bool collation;
        private bool auto_rotate;
        private bool auto_center;
        private Orientation orientation = Orientation.portrait;
        private ScaleType scale_type = ScaleType.FitPage;
        private PaperSize paper_size = PaperSize.a4;

        public void SetCopyCount(int count)
        {
            copy_count = count;
        }

        public void SetCollation(bool collation)
        {
            this.collation = collation;
        }

        public void SetAutoRotate(bool auto_rotate)
        {
            this.auto_rotate = auto_rotate;
        }

        public void SetAutoCenter(bool auto_center)
        {
            this.auto_center = auto_center;
        }

        public void SetOrientation(Orientation orientation)
        {
            this.orientation = orientation;
        }

        public void SetScaleType(ScaleType scale_type)
        {
            this.scale_type = scale_type;
        }

        public void SetPaperSize(PaperSize paper_size)
        {
            this.paper_size = paper_size;
        }
    }
}
