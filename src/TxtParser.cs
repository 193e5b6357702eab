/*
 * Reads a text file line by line and uses a control character at the start of a line to switch
 * which section the following lines belong to: notes, date, docket, bookmark or file attachment.
 * Each line is appended to Value or passed to the current section object's Parse. Before each
 * switch, and once at end of file, OnNextItem fires with the finished section's type and this
 * parser. Handlers must read Value, Docket, Bookmark or Attachment during that event, because
 * Value is then cleared and the section objects are replaced.
 */
using System;
using System.Text;

namespace NorvaLia
{
    class TxtParser
    {
        /// <summary>
        /// Holds the accumulated note lines, or only the latest date line.
        /// </summary>
        private string _value = string.Empty;

        /// <summary>
        /// Replaced by a new instance when a docket marker line appears, after the event for the
        /// previous section has fired.
        /// </summary>
        private Docket _docket = new Docket();

        private ManualBookmark _bookmark = new ManualBookmark();

        private FileAttachment _attach = new FileAttachment();

        public event TextParserNextItemEvent OnNextItem;

        /// <summary>
        /// Must be set before Parse, which opens the reader with it.
        /// </summary>
        Encoding _encoding = Encoding.Default;

        public TxtParser()
        {
        }

        public string Value
        {
            get
            {
                return this._value;
            }
        }

        public Docket Docket
        {
            get
            {
                return this._docket;
            }
        }

        public ManualBookmark Bookmark
        {
            get
            {
                return this._bookmark;
            }
        }

        public FileAttachment Attachment
        {
            get
            {
                return this._attach;
            }
        }

        public Encoding Encoding
        {
            get
            {
                return this._encoding;
            }
            set
            {
                this._encoding = value;
            }
        }

        public void Parse(string filename)
        {
            int lineNumber = 0;
            // Lines before any marker are treated as notes and collected into Value.
            TxtParserLexType lastToken = TxtParserLexType.FileNote;
            using (System.IO.StreamReader streamReader = new System.IO.StreamReader(filename, _encoding))
            {
                this._value = string.Empty;
                try
                {
                    while (!streamReader.EndOfStream)
                    {
                        string line = streamReader.ReadLine();
                        lineNumber++;
                        // Set to true only for marker lines, telling the docket and bookmark
                        // parsers that this line begins a new entry.
                        bool force = false;
                        if (line.Length > 0)
                        {
                            force = true;
                            switch (line[0])
                            {
                                // This marker keeps the current section but still sets force, so
                                // its line is passed on as a new entry.
                                case '\u0001':
                                    break;
                                case '\u0002':
                                    this.NextItem(lastToken);
                                    lastToken = TxtParserLexType.Date;
                                    break;
                                case '\u0003':
                                    this.NextItem(lastToken);
                                    lastToken = TxtParserLexType.Docket;
                                    this._docket = new Docket();
                                    break;
                                case '\u0004':
                                    this.NextItem(lastToken);
                                    lastToken = TxtParserLexType.Bookmark;
                                    this._bookmark = new ManualBookmark();
                                    break;
                                case '\u0005':
                                    this.NextItem(lastToken);
                                    lastToken = TxtParserLexType.FileAttachment;
                                    this._attach = new FileAttachment();
                                    break;
                                default:
                                    force = false;
                                    // A date section holds only its marker line. The next
                                    // unmarked, non-empty line switches to Unknown, which no case
                                    // handles, so lines are dropped until the next marker. That
                                    // marker then raises the event with Unknown while Value still
                                    // holds the date.
                                    if (lastToken == TxtParserLexType.Date)
                                    {
                                        lastToken = TxtParserLexType.Unknown;
                                    }
                                    break;
                            }
                        }
                        string trimmedLine = line.TrimStart(new char[]
					{
						'\u0001',
						'\u0002',
						'\u0003',
						'\u0004',
						'\u0005'
					});
                        switch (lastToken)
                        {
                            case TxtParserLexType.FileNote:
                                this._value = this._value + line + "\n";
                                break;
                            case TxtParserLexType.Docket:
                                this._docket.Parse(trimmedLine, force);
                                break;
                            case TxtParserLexType.Bookmark:
                                this._bookmark.Parse(trimmedLine, force);
                                break;
                            case TxtParserLexType.Date:
                                this._value = trimmedLine + "\n";
                                break;
                            case TxtParserLexType.FileAttachment:
                                this._attach.Parse(trimmedLine);
                                break;
                        }
                    }
                    // Flushes the last section. For an empty file this fires once with FileNote
                    // and an empty Value.
                    this.NextItem(lastToken);
                }
                catch (System.Exception ex)
                {
                    // Failures from reading, section parsers or event handlers are rethrown with
                    // the current line number. A failure opening the file happens outside this try
                    // and is not wrapped.
                    throw new System.Exception(ex.Message + " Line Number: " + lineNumber, ex);
                }
            }
        }

        /// <summary>
        /// Reports the section just finished, then clears Value so the next section starts empty.
        /// </summary>
        private void NextItem(TxtParserLexType type)
        {
            if (this.OnNextItem != null)
            {
                this.OnNextItem(type, this);
            }
            this._value = string.Empty;
        }
    }
}
