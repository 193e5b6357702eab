using System;

namespace NorvaLia
{
    /// <summary>
    /// One embedded file, read from a marker-separated line: time position, date, source path,
    /// display name and note. InternalName stays empty until assigned.
    /// </summary>
    class FileAttachment
    {
        #region Field

        private TimeSpan _timePos = new TimeSpan();
        private string _date         = String.Empty;  // date of attached file
        private string _filePath     = String.Empty;  // path of attach file
        private string _fileName     = String.Empty;  // name of attached file
        private string _note         = String.Empty;  // note of attached file
        private string _internalName = String.Empty;  // internal name of attached file

        #endregion

        #region Constructor

        /// <summary>
        /// Create FileAttachment.
        /// </summary>
        public FileAttachment()
        {
        }

        #endregion

        #region Property

        /// <summary>
        /// The time position.
        /// </summary>
        public TimeSpan TimePos
        {
            get
            {
                return _timePos;
            }
        }

        /// <summary>
        /// The date.
        /// </summary>
        public string Date
        {
            get
            {
                return _date;
            }
        }

        /// <summary>
        /// The file path.
        /// </summary>
        public string FilePath
        {
            get
            {
                return _filePath;
            }
        }

        /// <summary>
        /// The file name.
        /// </summary>
        public string FileName
        {
            get
            {
                return _fileName;
            }
        }

        /// <summary>
        /// The note.
        /// </summary>
        public string Note
        {
            get
            {
                return _note;
            }
        }

        /// <summary>
        /// The intranal name in pdf document.
        /// </summary>
        public string InternalName
        {
            get
            {
                return _internalName;
            }
            set
            {
                _internalName = value;
            }
        }
        
        #endregion

        #region Public method

        /// <summary>
        /// Parse file attachment line.
        /// </summary>
        /// <param name="line">File attachment line.</param>
        public void Parse(string line)
        {
            // Split line as TimePos,Date,FilePath,FileName,Note 
            String[] splitdata = line.Split('\x1');
            // At least five fields are needed, and extra fields are ignored. Unlike a bookmark
            // note, this note gets no trailing newline.
            if (splitdata.Length < 5)
            {
                throw new TxtParseException(Properties.Resources.ErrorFileAttachFormat);
            }

            _date = splitdata[1];
            _filePath = splitdata[2];
            _fileName = splitdata[3];
            _note = splitdata[4];
            // The time is parsed last, so a bad time throws after the date, path, name and note
            // have already been overwritten.
            _timePos = ManualBookmark.ParseTime(splitdata[0].Trim());            
        }

        #endregion
    }
}
