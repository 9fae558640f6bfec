// Stand-in for PDFTron PDFNet (namespace pdftron.Common): only the members WinOfflineReader calls.
using System;

namespace pdftron.Common
{
    public class PDFNetException : Exception
    {
        internal PDFNetException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// An affine matrix (a b c d h v), as used to place an image on a page.
    /// </summary>
    public class Matrix2D
    {
        private readonly double m_a, m_b, m_c, m_d, m_h, m_v;

        public Matrix2D(double a, double b, double c, double d, double h, double v)
        {
            m_a = a; m_b = b; m_c = c; m_d = d; m_h = h; m_v = v;
        }
    }
}
