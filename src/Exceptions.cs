using System;

namespace NorvaLia
{
    /// <summary>
    /// Exception format txt file.
    /// </summary>
    class TxtParseException : Exception
    {
        /// <summary>
        /// Create TxtParseException.
        /// </summary>
        public TxtParseException()
        {
            // Each exception type sets its own HResult, so callers can tell parse, PDF and RTF
            // failures apart by the code alone.
            base.HResult = (int)PdfError.pdfErrorParse;
        }

        /// <summary>
        /// Create TxtParseException.
        /// </summary>
        /// <param name="message">Message.</param>
        public TxtParseException(String message)
            : base(message)
        {
            base.HResult = (int)PdfError.pdfErrorParse;
        }
    }

    /// <summary>
    /// This exception is thrown for errors that are related to Pdf.
    /// </summary>
    class DocumentExceptionEx : Exception
    {
      /// <summary>
      /// Exception initialize
      /// </summary>
      /// <param name="ex">Exception of Itextsharp.text.</param>
      public DocumentExceptionEx(iTextSharp.text.DocumentException ex)
          : base(ex.Message, ex)
      {
          // ex must not be null, because ex.Message is read before the base constructor runs. The
          // iTextSharp exception is kept as InnerException.
          base.HResult = (int)PdfError.pdfErrorCreatePDF;
      }
    }

    /// <summary>
    /// This exception is thrown for errors that are related to Rtf file.
    /// </summary>
    class RtfException : Exception
    {
      /// <summary>
      /// Exception initialize
      /// </summary>
      /// <param name="message">Message.</param>
      public RtfException(String message)
          : base(message)
      {
          base.HResult = (int)PdfError.pdfErrorParseRTF;
      }
    }
}
