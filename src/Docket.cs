/*
 * Collects one docket from text lines passed to Parse in order on a single instance. The first
 * call reads a header holding a time and its time text. Each later line flagged with a marker
 * starts a new Person. Each later unflagged line is added to the most recent Person. _firstLine
 * and the person list carry this state between calls.
 */
using System;
using System.Collections.Generic;

namespace NorvaLia
{
    class Docket
    {
        #region Field

        private TimeSpan _time = new TimeSpan();
        private string _timeText = String.Empty;    // timetext part of inline docket
        private List<Person> _persons = new List<Person>();
        /// <summary>
        /// Set to false by the first Parse call, so the header branch runs once per instance
        /// whatever hasMarker says.
        /// </summary>
        private bool _firstLine = true;

        #endregion

        #region Constructor

        /// <summary>
        /// Initialize class instance.
        /// </summary>
        public Docket()
        {
        }
        
        #endregion

        #region Property

        /// <summary>
        /// Name of Docket.
        /// </summary>
        public string Name
        {
            get
            {
                // Empty until a marker line has added a person; after that the name is the first
                // person's type and value joined by a space.
                if (_persons.Count == 0)
                {
                    return string.Empty;
                }
                return _persons[0].Text;
            }
        }

        /// <summary>
        /// Time.
        /// </summary>
        public TimeSpan Time
        {
            get
            {
                return _time;
            }
        }

        /// <summary>
        /// Time text.
        /// </summary>
        public string TimeText
        {
            get
            {
                return _timeText;
            }
        }

        /// <summary>
        /// Persons of Docket.
        /// </summary>
        public List<Person> Persons
        {
            get
            {
                // Returns the live list, so changes made by callers alter this docket.
                return _persons;
            }
        }

        #endregion

        #region Public method

        /// <summary>
        /// Parse the docket line.
        /// </summary>
        /// <param name="line">Docket line.</param>
        /// <param name="hasMarker">Whether have beginning \x1(beginning ^B)</param>
        public void Parse(string line, bool hasMarker)
        {
            if (_firstLine)
            {
                //make _firstLine false.
                _firstLine = false;

                // Split line as Time,TimeText 
                String[] splitdata = line.Split('\x1');
                // For example "01:02:03", a \x1 separator, then "Opening" gives Time 1h 2m 3s and
                // TimeText "Opening". Fields after the second are ignored, and only the time part
                // is trimmed.
                if (splitdata.Length < 2)
                {
                    throw new TxtParseException(Properties.Resources.ErrorDocketFirstLine);
                }

                _time = ManualBookmark.ParseTime(splitdata[0].Trim()); //time
                _timeText = splitdata[1];                              //timetext                
            }
            else if (hasMarker)
            {
                Person person = new Person();
                person.Parse(line);

                _persons.Add(person);
            }
            else
            {
                // A continuation line before any marker line has no person to extend, so it is
                // rejected rather than dropped.
                if (_persons.Count == 0)
                {
                    throw new TxtParseException(Properties.Resources.ErrorDocketFormat);
                }
              
                _persons[_persons.Count - 1].Append(line);
            }
        }

        #endregion
    }
}
