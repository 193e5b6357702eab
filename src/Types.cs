/*
 * Declares shared types: lexical item kinds that a parser passes, along with itself, to the
 * next-item callback; COM-visible error codes; and a progress callback that takes a state and a
 * percentage.
 */
using System;

using iTextSharp.text.pdf;
using iTextSharp.text;
using System.Runtime.InteropServices;

namespace NorvaLia
{
    internal enum TxtParserLexType
    {
        Unknown,
        FileNote,
        Date,
        Docket,
        Bookmark,
        FileAttachment

    }
    [ComVisible(true), Guid("07B05B51-5BA7-4650-B260-0EA0B5108B40")]
    public enum PdfError
    {
        pdfErrorNo,
        pdfErrorSourceNotExists = unchecked((int)0xE0000001),
        /// <summary>
        /// Has no explicit value, so it is one above the previous member, 0xE0000002; pdfErrorNo,
        /// as the first member, is 0.
        /// </summary>
        pdfErrorWmNotExists,
        pdfErrorParse = unchecked((int)0xE0000004),
        pdfErrorCreatePDF = unchecked((int)0xE0000005),
        pdfErrorParseRTF = unchecked((int)0xE0000006)
    }
    internal delegate void TextParserNextItemEvent(TxtParserLexType type, TxtParser parser);
    [ComVisible(false)]
    public delegate bool Txt2PdfProgressEvent(int state, double percent);
}
