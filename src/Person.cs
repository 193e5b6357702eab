using System;

namespace NorvaLia
{
    /// <summary>
    /// A docket party. The type is the text before the first colon, and the value may span several
    /// lines, each ending in a newline.
    /// </summary>
    class Person
    {
        #region Field

        private string _type        = String.Empty;  // type of person.
        private string _value       = String.Empty;  // type of value.

        #endregion

        #region Constructor

        /// <summary>
        /// Create Person.
        /// </summary>
        public Person()
        {
        }

        #endregion

        #region Property

        /// <summary>
        /// The type of person.
        /// </summary>
        public string Type
        {
            get
            {
                return _type;
            }
        }

        /// <summary>
        /// The value of person.
        /// </summary>
        public string Value
        {
            get
            {
                return _value;
            }
        }
        
        /// <summary>
        /// The text of person.
        /// </summary>
        public string Text
        {
            get
            {
                // Example: "Judge: Smith" gives Type "Judge", Value " Smith\n" and Text "Judge
                // Smith\n" with two spaces, because the space after the colon stays in the value.
                return _type + " " + _value;
            }
        }

        #endregion

        #region Public method

        /// <summary>
        /// Parse the person line.
        /// </summary>
        /// <param name="line">Person line</param>
        public void Parse(string line)
        {
            // find the index of :.
            int index = line.IndexOf(':');
            // A missing colon, or one at the very start, leaves no type, so the line is rejected.
            if (index <= 0)
            {
                throw new TxtParseException(Properties.Resources.ErrorDocketLine);
            }

            // parse type.
            _type = line.Substring(0, index);

            // parse value.
            _value = line.Substring(index + 1) + "\n";
        }

        /// <summary>
        /// Append value.
        /// </summary>
        /// <param name="line">Line of value.</param>
        public void Append(string line)
        {
            _value += line + "\n";
        }

        #endregion
    }
}
