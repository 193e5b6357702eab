using System;

namespace NorvaLia
{
    class ManualBookmark
    {
        #region Field

        private TimeSpan _time = new TimeSpan();
        private string _timeText = String.Empty;  // the time text
        private string _speaker = String.Empty;   // the speaker
        private string _note = String.Empty;      // the note

        #endregion

        #region Constructor

        /// <summary>
        /// Create ManualBookmark.
        /// </summary>
        public ManualBookmark()
        {
        }

        #endregion

        #region Property

        /// <summary>
        /// Gets the time.
        /// </summary>
        public TimeSpan Time
        {
            get
            {
                return _time;
            }
        }

        /// <summary>
        /// Gets the time text.
        /// </summary>
        public string TimeText
        {
            get
            {
                return _timeText;
            }
        }

        /// <summary>
        /// Gets the speaker.
        /// </summary>
        public string Speaker
        {
            get
            {
                return _speaker;
            }
        }

        /// <summary>
        /// Gets the note.
        /// </summary>
        public string Note
        {
            get
            {
                return _note;
            }
        }

        #endregion

        #region Public method

        /// <summary>
        /// Parse manual bookmark.
        /// </summary>
        /// <param name="line">Manual bookmark txt line.</param>
        /// <param name="hasMarker">Whether have beginning \x1(beginning ^B)</param>
        public void Parse(string line, bool hasMarker)
        {
            // A marker line starts a new bookmark and replaces the time, speaker and note. An
            // unmarked line is a continuation appended to the current note.
            if (hasMarker)
            {
                // Split line as Time,TimeText,Speaker,Note 
                String[] splitdata = line.Split('\x1');
                // Fields past the fourth are ignored.
                if (splitdata.Length < 4)
                {
                    throw new TxtParseException(Properties.Resources.ErrorBookmarkFormat);
                }

                _time = ParseTime(splitdata[0].Trim()); //time
                _timeText = splitdata[1];               //timetext
                _speaker = splitdata[2];                //speaker
                _note = splitdata[3] + "\n";            //note
            }
            else
            {
                _note += line + "\n";        //note
            }
        }

        /// <summary>
        /// Parse the time.
        /// </summary>
        /// <param name="time">Time string.</param>
        /// <returns>TimeSpan</returns>
        public static TimeSpan ParseTime(string time)
        {
            // timeposition = hours:minutes:seconds
            // timeposition = minutes:seconds
            string[] item = time.Split(':');
            // Non-numeric parts fail in Convert.ToInt32 with a FormatException, not a
            // TxtParseException. The TimeSpan constructor carries overflowing parts: "75:30" gives
            // 1:15:30, and "1:02:03" gives one hour, two minutes, three seconds.
            if (item.Length < 2 || item.Length > 3)
            {
                throw new TxtParseException(Properties.Resources.ErrorTimeFormat);
            }

            // get the minute and second
            if (item.Length == 2)
            {
                return new TimeSpan(0, Convert.ToInt32(item[0]), Convert.ToInt32(item[1]));
            }
            else //else get the hours minute second
            {
                return new TimeSpan(Convert.ToInt32(item[0]), Convert.ToInt32(item[1]), Convert.ToInt32(item[2]));
            }
        }

        #endregion
    }
}
