/*
 * Converts a parsed text transcript into a PDF with iTextSharp and exposes the conversion to COM
 * clients. CreatePDF checks the input files, switches the thread culture and hands off to
 * ConvertTxtToPdf. That method opens the document, adds an optional top image and runs TxtParser,
 * whose OnNextItem callback adds paragraphs, bookmark rows, dockets and attachment buttons as each
 * lexeme arrives. After parsing it adds the media screen annotation, embeds the collected
 * attachments, applies viewer preferences and closes the file. _document, _writer, _table and the
 * counters are shared by these methods and are valid only during a single conversion, while
 * Progress reports states 0, 1 and 2.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using NorvaLia.Properties;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace NorvaLia
{
    /// <summary>
    /// With ClassInterfaceType.None, COM clients reach the class only through ITxt2Pdf, and its
    /// events are raised through ITxt2PdfEvents.
    /// </summary>
    [Guid("7FAEC6B1-A7DA-4940-94A2-C1284262519B")]
    [ProgId("NorvaLia.Txt2Pdf_PRM")]
    [ComSourceInterfaces(typeof(ITxt2PdfEvents))]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class Txt2Pdf : ITxt2Pdf, IDisposable
    {
        /// <summary>
        /// Атрибуты
        /// </summary>

        #region Private Components
        private string _errorFull = string.Empty;
        /// <summary>
        /// The initializer leaves _isAudio false, which matches this video type; only the MimeType
        /// setter recomputes _isAudio.
        /// </summary>
        private string _mimeType = "video/x-ms-wmv";
        private int _mediaWidth = 400;
        private int _mediaHeight = 300;
        private int _fontSize = 11;
        private int _volume = 50;
        /// <summary>
        /// Stays true unless CreatePDF receives a non-empty media path; it decides between static
        /// icons and play buttons.
        /// </summary>
        private bool _movieAbsent = true;
        /// <summary>
        /// When true, the play scripts get a height of 1 instead of _mediaHeight.
        /// </summary>
        private bool _isAudio;
        private bool _showEmptyBookmarks;
        private List<FileAttachment> _attaches = new List<FileAttachment>();
        private Font _font;
        private Font _fontBold;
        /// <summary>
        /// Shared by dockets, bookmark rows and attachments, so form fields are named "button0",
        /// "button1" and so on without clashes; docket destinations also derive from it.
        /// </summary>
        private int _buttonNumber;
        private int _attachNumber;
        /// <summary>
        /// Bit flags are OR-ed in as outlines or attachments appear and are written to the writer
        /// just before Close.
        /// </summary>
        private int _viewerPrefs;
        /// <summary>
        /// Fetched lazily by the first bookmark, so the outline panel flag is set only when an
        /// outline entry exists.
        /// </summary>
        private PdfOutline _rootOutline;
        private Document _document;
        private PdfWriter _writer;
        /// <summary>
        /// Holds consecutive Bookmark lexemes in one three-column table until some other lexeme, or
        /// the end of parsing, flushes it into the document.
        /// </summary>
        private PdfPTable _table;
        /// <summary>
        /// Total bytes to embed, covering the attachment files and an embedded movie;
        /// ProgressStream divides by it.
        /// </summary>
        private long _attachLength;
        private long _attachProgress;
        #endregion

        /// <summary>
        /// Raised with state 0 at start, 1 after the text and while bytes are written, and 2 after
        /// the attachments.
        /// </summary>
        public event Txt2PdfProgressEvent Progress;

        /// <summary>
        /// Свойства
        /// </summary>

        #region Properties
        public int MediaWidth
        {
            get { return _mediaWidth; }
            set { _mediaWidth = value; }
        }

        public int MediaHeight
        {
            get { return _mediaHeight; }
            set { _mediaHeight = value; }
        }

        public int FontSize
        {
            get { return _fontSize; }
            set { _fontSize = value; }
        }

        /// <summary>
        /// Passed as the fourth format argument of the play script.
        /// </summary>
        public int Volume
        {
            get { return _volume; }
            set { _volume = value; }
        }

        /// <summary>
        /// Cleared at the start of every CreatePDF and filled with the exception text when a
        /// conversion fails.
        /// </summary>
        public string FullErrorInfo
        {
            get { return _errorFull; }
        }

        /// <summary>
        /// When true, dockets with a blank name still get an outline entry.
        /// </summary>
        public bool ShowEmptyBookmarks
        {
            get { return _showEmptyBookmarks; }
            set { _showEmptyBookmarks = value; }
        }

        public string MimeType
        {
            get { return _mimeType; }
            set
            {
                _mimeType = value;
                // Any type containing "audio", for example "audio/mpeg", makes _isAudio true.
                _isAudio = _mimeType.IndexOf("audio") >= 0;
            }
        }
        #endregion

        /// <summary>
        /// Методы
        /// </summary>

        #region Constructors
        ~Txt2Pdf()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #region Dispose
        private bool disposed;

        /// <summary>
        /// Only sets the flag. Nothing is released here, and no other member reads the flag.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                disposed = true;
            }
        }
        #endregion
        #endregion

        // Начало процесса конвертации
        public void CreatePDF(string txtFile, string wmFile, string pdfFile, string sImgFile,
                              int iImgScale, bool isMovieInside, string strFont)
        {
            _errorFull = string.Empty;

            // The COMException carries a PdfError code as its HRESULT, so COM callers can tell the
            // failures apart.
            if (!File.Exists(txtFile))
                throw new COMException(string.Format(Resources.ErrorTextFileNotExists, txtFile), (int)PdfError.pdfErrorSourceNotExists);

            _movieAbsent = true;

            // Any non-empty media path counts as media present, but the file is checked for
            // existence only when it is to be embedded.
            if (wmFile.Length != 0)
            {
                _movieAbsent = false;
                if (isMovieInside && !File.Exists(wmFile))
                    throw new COMException(string.Format(Resources.ErrorMediaFileNotExists, wmFile), (int)PdfError.pdfErrorWmNotExists);
            }

            // string.Format uses the current culture, so en-US makes the seconds in the play
            // scripts use a period, for example "83.5". The culture is not restored afterwards.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            ConvertTxtToPdf(txtFile, wmFile, pdfFile, sImgFile, iImgScale, isMovieInside, strFont);
        }

        #region For ASP
        /// <summary>
        /// Отписка от событий
        /// </summary>
        [ComVisible(true)]
        public void ReleaseEventSink()
        {
            // Releases the COM object behind the subscriber's delegate.
            if (Progress != null)
                Marshal.FinalReleaseComObject(Progress.Target);
        }
        #endregion

        /// <summary>
        /// Конвертация TXT в PDF
        /// </summary>
        [ComVisible(false)]
        private void ConvertTxtToPdf(string txtFile, string wmFile, string pdfFile, string sImgFile, 
                                     int iImgScale, bool isMovieInside, string strFont)
        {
            try
            {
                ProgressHandle(0, 0);
                // Every piece of per-run state is reset here, so the same instance can convert
                // again.
                _document = new Document();
                _buttonNumber = 0;
                _attachNumber = 0;
                _viewerPrefs = 0;
                _attachLength = 0;
                _attachProgress = 0;
                _table = null;
                _rootOutline = null;
                _attaches.Clear();
                // The fonts take _fontSize as it is at this moment, so changing FontSize later has
                // no effect on this conversion.
                _fontBold = CreateFont(true, strFont);
                _font = CreateFont(false, strFont);
                
                using (var pdfStream = new FileStream(pdfFile, FileMode.Create))
                {
                    _writer = PdfWriter.GetInstance(_document, pdfStream);
                    // Rendition actions and Screen annotations belong to PDF 1.5.
                    _writer.PdfVersion = PdfWriter.VERSION_1_5;
                    // The true argument numbers the footer phrase with the page number. It is set
                    // before Open, like the rest of the page setup.
                    var footer = new HeaderFooter(new Phrase(Resources.Page), true)
                                     {
                                         Border = Rectangle.TOP_BORDER
                                     };
                    _document.Footer = footer;

                    _document.Open();

                    /* Insert image on top of page */
                    if (sImgFile.Length != 0)
                    {
                        var image = Image.GetInstance(sImgFile);
                        var percent = (float)iImgScale;
                        // Example: an A4 page, 595 wide with margins of 36, leaves 523. A
                        // 1046-wide image with scale 80 gives 523/1046*100 = 50, so it is shown at
                        // 50 percent. A 400-wide image keeps the requested 80.
                        var percentWidth = _document.PageSize.Width - _document.LeftMargin - _document.RightMargin;
                        if (image.Width > percentWidth)
                        {
                            var width = percentWidth / image.Width * 100;
                            if (width < percent)
                                percent = width;
                        }
                        
                        image.ScalePercent(percent);
                        image.Alignment = Image.ALIGN_CENTER;
                        _document.Add(image);
                        // The blank paragraph separates the image from the text below it.
                        _document.Add(new Paragraph(" "));
                    }

                    var parser = new TxtParser();
                    // The callbacks run synchronously inside Parse, so _document and _writer must
                    // already be set.
                    parser.OnNextItem += parser_OnNextItem;
                    parser.Parse(txtFile);
                    // The last lexeme may be a Bookmark, so its pending table would otherwise be
                    // lost.
                    if (_table != null)
                    {
                        _document.Add(_table);
                        _table = null;
                    }
                    ProgressHandle(1, 0);
                    /* add movie inside document */
                    if (!_movieAbsent)
                    {
                        if (isMovieInside)
                        {
                            // The movie bytes are added to the attachment total before embedding,
                            // so the percentages cover both.
                            _attachLength += PdfFileSpecificationEx.GetFileLength(wmFile);
                            AddMovieInside(_writer, wmFile, "myClip", "myScreen");
                        }
                        else
                        {
                            AddMovieExternal(_writer, wmFile, "myClip", "myScreen");
                        }
                    }

                    // The file specifications are written after the body, using the names that
                    // were given out during parsing.
                    CreateAttachments(_document, _writer);
                    ProgressHandle(2, 0);
                    // Must be set before Close, while the catalog can still be written.
                    _writer.ViewerPreferences = _viewerPrefs;
                    _document.Close();
                }
            }
            catch (Exception exc)
            {
                _errorFull = exc.ToString();
                // The partial output file is removed, and any failure to delete it is ignored.
                try { File.Delete(pdfFile); }
                catch (Exception) { }

                // DocumentException is wrapped in DocumentExceptionEx; other exceptions are
                // rethrown as they are.
                if (exc is DocumentException)
                    throw new DocumentExceptionEx(exc as DocumentException);
                throw exc;
            }
            finally
            {
                // Clears the references whether or not the conversion succeeded.
                _document = null;
                _writer = null;
                _table = null;
            }
        }
        
        #region For Parser conversion
        /// <summary>
        /// Конвертация текста
        /// </summary>
        [ComVisible(false)]
        private void parser_OnNextItem(TxtParserLexType type, TxtParser parser)
        {
            // Flushing here keeps the document order: a run of bookmark rows appears before
            // whatever lexeme follows it.
            if (_table != null && type != TxtParserLexType.Bookmark)
            {
                _document.Add(_table);
                _table = null;
            }

            switch (type)
            {
                case TxtParserLexType.FileNote: // Описание
                    var paragraph = new Paragraph(parser.Value, _font);
                    _document.Add(paragraph);
                    break;

                case TxtParserLexType.Date: // Дата
                    var paragraph2 = new Paragraph(parser.Value, _fontBold);
                    _document.Add(paragraph2);
                    break;

                case TxtParserLexType.Bookmark: // Закладка
                    if (_table == null)
                    {
                        // Relative widths 10:50:200 give the icon, time and note columns.
                        _table = new PdfPTable(3);
                        _table.DefaultCell.BorderWidth = 0;
                        _table.HorizontalAlignment = Element.ALIGN_LEFT;
                        _table.SpacingBefore = 10;
                        _table.SetWidths(new[] { 10, 50, 200 });
                    }
                    AddLine(_table, _writer, parser.Bookmark);
                    break;

                case TxtParserLexType.FileAttachment: // Прикрепление
                    AddAttachment(_document, _writer, parser.Attachment);
                    break;

                case TxtParserLexType.Docket: // Резолюция
                    AddDocket(_document, _writer, parser.Docket);
                    break;
            }
        }

        // добавление резолюции
        [ComVisible(false)]
        private void AddDocket(Document doc, PdfWriter writer, Docket docket)
        {
            var table = new PdfPTable(2);
            table.DefaultCell.BorderWidth = 0;
            table.HorizontalAlignment = Element.ALIGN_LEFT;
            table.SpacingBefore = 10;
            table.SetWidths(new[] { 10, 260 });
            var cell = new PdfPCell();
            // The button is a square a little larger than the text, for example 14 points for a
            // font size of 11.
            int fieldSize = _fontSize + 3;
            var imageBook = Image.GetInstance(_movieAbsent ? Resources.BookDocket : Resources.PlayButton);
            if (!_movieAbsent)
            {
                /* Described as Button */
                var pb = new PushbuttonField(writer, new Rectangle(0, 0, fieldSize, fieldSize), "button" + _buttonNumber.ToString()) { FontSize = 0, Layout = PushbuttonField.LAYOUT_ICON_ONLY, Image = imageBook };
                var btn = pb.Field;
                // Clicking the button runs the play script with this docket's time, so playback
                // starts at that point.
                btn.Action = PdfAction.JavaScript(CreateJavaScript(docket.Time, _mediaWidth, _isAudio ? 1 : _mediaHeight), writer);
                cell.CellEvent = new FieldCell(btn, fieldSize, writer, false);
                cell.VerticalAlignment = Element.ALIGN_BOTTOM;
            }
            else
            {
                cell.VerticalAlignment = Element.ALIGN_TOP;
                // Without media the icon is only a picture, scaled into 10x10 and raised 5 points.
                imageBook.ScaleToFit(10, 10);
                cell.AddElement(new Chunk(imageBook, 0, 5));
            }
            // Incremented in both branches before the destination is built, so the first docket,
            // with the counter at 0, gets "Docket1".
            _buttonNumber++;
            cell.Border = Rectangle.NO_BORDER;
            cell.MinimumHeight = fieldSize;
            table.AddCell(cell);
            string dest = "Docket" + _buttonNumber.ToString();
            var chunk = new Chunk(docket.TimeText, _font);
            // The outline entry created below jumps to this anchor on the time text.
            chunk.SetLocalDestination(dest);

            table.DefaultCell.HorizontalAlignment = Element.ALIGN_LEFT;
            table.AddCell(new Phrase(chunk));
            doc.Add(table);

            var paragraph = new Paragraph();
            // All persons go into one paragraph as a bold "Type:" followed by its value, with no
            // separators between them.
            foreach (var item in docket.Persons)
            {
                var type = new Phrase(item.Type + ":", _fontBold);
                var value = new Phrase(item.Value, _font);
                paragraph.Add(type);
                paragraph.Add(value);
            }
            doc.Add(paragraph);

            // Without ShowEmptyBookmarks, a docket whose name is only whitespace still appears in
            // the body but not in the outline.
            if (_showEmptyBookmarks || docket.Name.Trim().Length != 0)
            {
                AddBookmark(doc, writer, docket.Name, dest);
            }
        }

        // добавление закладки
        [ComVisible(false)]
        private void AddBookmark(Document doc, PdfWriter writer, string name, string dest)
        {
            if (_rootOutline == null)
            {
                _rootOutline = writer.DirectContent.RootOutline;
                // Makes the viewer open with the outline panel visible.
                _viewerPrefs |= PdfWriter.PageModeUseOutlines;
            }
            // The constructor attaches the new entry to the root, so the returned object is not
            // kept.
            new PdfOutline(_rootOutline, PdfAction.GotoLocalPage(dest, false), name);
        }

        [ComVisible(false)]
        private void AddAttachment(Document doc, PdfWriter writer, FileAttachment attach)
        {
            // Makes the viewer open with the attachments panel visible.
            _viewerPrefs |= PdfWriter.PageModeUseAttachments;
            // The name is taken before the increment, so the first attachment is "attach0".
            string internalName = "attach" + _attachNumber.ToString();
            _attachNumber++;
            var table = new PdfPTable(2);
            table.DefaultCell.BorderWidth = 0;
            table.HorizontalAlignment = Element.ALIGN_LEFT;
            table.SpacingBefore = 10;
            table.SetWidths(new[] { 10, 260 });
            var cell = new PdfPCell();
            int fieldSize = _fontSize + 3;
            var imageAtt = Image.GetInstance(Resources.BookAttach);
            var pb = new PushbuttonField(writer, new Rectangle(0, 0, fieldSize, fieldSize), "button" + _buttonNumber.ToString()) { FontSize = 0, Layout = PushbuttonField.LAYOUT_ICON_ONLY, Image = imageAtt };
            var btn = pb.Field;
            // The script is formatted with the internal name, so the button refers to the file
            // registered under that name in CreateAttachments.
            btn.Action = PdfAction.JavaScript(string.Format(Resources.ScriptAttach, internalName), writer);
            cell.CellEvent = new FieldCell(btn, fieldSize, writer, false);
            cell.VerticalAlignment = Element.ALIGN_BOTTOM;
            cell.Border = Rectangle.NO_BORDER;
            cell.MinimumHeight = fieldSize;
            table.AddCell(cell);

            var chunk = new Chunk(attach.Note, _font);

            table.DefaultCell.HorizontalAlignment = Element.ALIGN_LEFT;
            table.AddCell(new Phrase(chunk));
            doc.Add(table);
            _buttonNumber++;
            // Only the length and the name are recorded now; the bytes are embedded later, in
            // CreateAttachments.
            _attachLength += PdfFileSpecificationEx.GetFileLength(attach.FilePath);
            attach.InternalName = internalName;
            _attaches.Add(attach);
        }

        [ComVisible(false)]
        private void CreateAttachments(Document doc, PdfWriter writer)
        {
            foreach (FileAttachment fa in _attaches)
            {
                var pfs = PdfFileSpecificationEx.FileEmbedded(this, writer, fa.FilePath, fa.FileName, true);
                pfs.AddDescription(fa.Note, true);
                // Taking the reference writes the specification now, with the note as its
                // description, which AddFileAttachment would otherwise set to the internal name.
                var r = pfs.Reference;
                writer.AddFileAttachment(fa.InternalName, pfs);
            }
        }

        [ComVisible(false)]
        private void AddLine(PdfPTable table, PdfWriter writer, ManualBookmark bookmark)
        {
            // Uses the same icon and button logic as AddDocket, but fills three cells of the
            // shared table: icon, time, and speaker with note.
            var cell = new PdfPCell();
            int fieldSize = _fontSize + 3;
            var imageBook = Image.GetInstance(_movieAbsent ? Resources.BookManual : Resources.PlayButton);
            if (!_movieAbsent)
            {
                /* Described as Button */
                var pb = new PushbuttonField(writer, new Rectangle(0, 0, fieldSize, fieldSize), "button" + _buttonNumber.ToString()) { FontSize = 0, Layout = PushbuttonField.LAYOUT_ICON_ONLY, Image = imageBook };
                var btn = pb.Field;
                btn.Action = PdfAction.JavaScript(CreateJavaScript(bookmark.Time, _mediaWidth, _isAudio ? 1 : _mediaHeight), writer);
                cell.CellEvent = new FieldCell(btn, fieldSize, writer, false);
                cell.VerticalAlignment = Element.ALIGN_BOTTOM;
            }
            else
            {
                cell.VerticalAlignment = Element.ALIGN_TOP;
                imageBook.ScaleToFit(10, 10);
                cell.AddElement(new Chunk(imageBook, 0, 5));
            }
            _buttonNumber++;
            cell.Border = Rectangle.NO_BORDER;
            cell.MinimumHeight = fieldSize;
            table.AddCell(cell);

            var timep = new Phrase(bookmark.TimeText, _font);
            table.DefaultCell.HorizontalAlignment = Element.ALIGN_LEFT;
            table.AddCell(timep);

            var phrase = new Phrase();
            // The bold "Speaker:" prefix is added only when a speaker is given.
            if (bookmark.Speaker.Length != 0)
            {
                var speaker = new Chunk(bookmark.Speaker + ":", _fontBold);
                phrase.Add(speaker);
            }
            var note = new Chunk(bookmark.Note, _font);
            phrase.Add(note);
            table.DefaultCell.HorizontalAlignment = Element.ALIGN_LEFT;
            table.AddCell(phrase);
        }

        [ComVisible(false)]
        public PdfAction Rendition(PdfWriter writer, string file, PdfFileSpecification fs, string mimeType, PdfIndirectReference refi)
        {
            // Builds a Rendition action whose R entry points to the rendition, OP 0 asks for it to
            // be played, and AN names the screen annotation that shows it.
            var action = new PdfAction();
            var rend = new PdfRendition(file, fs, mimeType);
            rend.Put(PdfName.N, new PdfString(file));
            // The rendition is written to the body first, because the action and the name
            // registration both need its indirect reference.
            var renditionRef = writer.AddToBody(rend).IndirectReference;
            action.Put(PdfName.S, PdfName.Rendition);
            action.Put(PdfName.R, renditionRef);
            action.Put(new PdfName("OP"), new PdfNumber(0));
            action.Put(new PdfName("AN"), refi);
            writer.AddRenditionName(file, renditionRef);
            return action;
        }

        [ComVisible(false)]
        public PdfAnnotation CreateScreen(PdfWriter writer, Rectangle rect, string clipTitle, PdfFileSpecification fs, string mimeType, bool playOnDisplay)
        {
            // The action needs the annotation's indirect reference for AN, so the annotation is
            // created and bound to the current page before the action is built.
            var scr = new PdfAnnotation(writer, rect);
            scr.Put(PdfName.Subtype, PdfName.Screen);
            // The hidden and print flags are distinct bits, so adding them equals OR-ing them.
            scr.Put(PdfName.F, new PdfNumber(PdfAnnotation.FLAGS_HIDDEN + PdfAnnotation.FLAGS_PRINT));
            scr.Put(PdfName.TYPE, PdfName.Annot);
            scr.SetPage();
            var piref = scr.IndirectReference;
            var action = Rendition(writer, clipTitle, fs, mimeType, piref);
            var actionRef = writer.AddToBody(action).IndirectReference;
            scr.Put(PdfName.A, actionRef);
            return scr;
        }

        [ComVisible(false)]
        private void AddMovieInside(PdfWriter pdfWriter, string fileName, string nameMovie, string nameAnnotation)
        {
            // Embedded under the file name "movie"; reading Reference writes the specification
            // into the body before the rendition points to it.
            var fs = PdfFileSpecificationEx.FileEmbedded(this, pdfWriter, fileName, @"movie", true);
            var refi = fs.Reference;
            var annot = CreateScreen(pdfWriter, new Rectangle(0, 0, _mediaWidth, _mediaHeight), nameMovie, fs,
                _mimeType, false);
            annot.Title = nameAnnotation;
            // Sets the same flag combination that CreateScreen already wrote.
            annot.Flags = PdfAnnotation.FLAGS_HIDDEN + PdfAnnotation.FLAGS_PRINT;
            pdfWriter.AddAnnotation(annot);
        }

        [ComVisible(false)]
        private void AddMovieExternal(PdfWriter pdfWriter, string fileName, string nameMovie, string nameAnnotation)
        {
            // The media is only referenced by its path, so the PDF plays it only where that path
            // can be reached.
            var fs = PdfFileSpecification.Url(pdfWriter, fileName);
            var annot = CreateScreen(pdfWriter, new Rectangle(0, 0, _mediaWidth, _mediaHeight), nameMovie, fs, _mimeType, false);
            annot.Title = nameAnnotation;
            annot.Flags = PdfAnnotation.FLAGS_HIDDEN + PdfAnnotation.FLAGS_PRINT;
            pdfWriter.AddAnnotation(annot);
        }

        [ComVisible(false)]
        private string CreateJavaScript(TimeSpan time, int width, int height)
        {
            // The format arguments are {0} width, {1} height, {2} seconds and {3} volume; the
            // seconds are formatted with the culture set in CreatePDF.
            return string.Format(Resources.Script, width, height, time.TotalSeconds, _volume);
        }

        [ComVisible(false)]
        private bool ProgressHandle(int state, double percent)
        {
            // Returns true when nobody is subscribed, and otherwise the subscriber's answer.
            // ConvertTxtToPdf ignores the result.
            return Progress == null || Progress(state, percent);
        }

        [ComVisible(false)]
        private Font CreateFont(bool bold, string strFont)
        {
            if (strFont.Length == 0)
                strFont = @"tahoma.ttf";
            // The path is the Windows directory's Fonts folder, for example
            // C:\Windows\Fonts\tahoma.ttf. IDENTITY_H with embedding allows non-Latin text.
            var filePath = @"Fonts\" + strFont;
            var fontFamily = @"Helvetica";
            var fontStyle = bold ? Font.BOLD : Font.NORMAL;
            try
            {
                return FontFactory.GetFont(Path.Combine(Path.GetDirectoryName(Environment.SystemDirectory), filePath), BaseFont.IDENTITY_H, true, _fontSize, fontStyle);
            }
            catch (Exception) { }
            // Used when the font file cannot be loaded. The style alone sets bold.
            return FontFactory.GetFont(fontFamily, BaseFont.IDENTITY_H, true, _fontSize, fontStyle);
        }

        // метод обработчика прогресса
        public bool ProgressStream(int bytesWritten)
        {
            _attachProgress += bytesWritten;
            // Example: 1 MB written out of 5 MB gives 20, reported as state 1.
            double progress = (double)_attachProgress / _attachLength * 100;
            return ProgressHandle(1, progress);
        }

        // обработчик события прогресса
        public bool OnProgress(int state, double percent)
        {
            // Lets outside code report progress through the same Progress event.
            return ProgressHandle(state, percent);
        }

        #endregion

    }
}
