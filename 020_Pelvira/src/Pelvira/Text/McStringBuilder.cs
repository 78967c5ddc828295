using System;
using System.Text;


namespace Pelvira.Text
{
    /// <summary>
    /// Wraps a StringBuilder so that each operation reports failure through its return value
    /// instead of throwing.
    /// </summary>
    public class McStringBuilder
    {
        private readonly StringBuilder _textBuffer = new StringBuilder();


        public McStringBuilder()
        {
        }


        /// <summary>
        /// Gets or sets the character at the specified character position.
        /// </summary>
        /// <param name="index">The zero-based character position in the text buffer.</param>
        /// <value>The <see cref="Char"/> object at the specified character position.</value>
        /// <remarks>
        /// If the specified index is outside the current text buffer, then the '\0' character is returned.
        /// </remarks>
        public char this[int index]
        {
            get
            {
                // Reads outside the buffer return '\0', and writes outside it are ignored
                // silently.
                if (index >= 0 && index < _textBuffer.Length)
                {
                    return _textBuffer[index];
                }

                return '\0';
            }

            set
            {
                if (index >= 0 && index < _textBuffer.Length)
                {
                    _textBuffer[index] = value;
                }
            }
        }

        /// <summary>
        /// Gets the length of the current text buffer.
        /// </summary>
        public int Length
        {
            get { return _textBuffer.Length; }
        }

        public string Text
        {
            get { return _textBuffer.ToString(); }
        }

        
        /// <summary>
        /// Appends a character at the end of the current text buffer and returns a value indicating whether the operation succeeded.
        /// </summary>
        /// <param name="c">The character to append.</param>
        public bool Append(char c)
        {
            // Any exception, such as running out of capacity, is turned into false and the buffer
            // stays as it was.
            try
            {
                _textBuffer.Append(c);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Appends an array of characters at the end of the current text buffer, and returns a value indicating whether the operation succeeded.
        /// </summary>
        /// <param name="chars">An array of characters to append to the current text buffer.</param>
        public bool Append(char[] chars)
        {
            try
            {
                _textBuffer.Append(chars);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Appends an array of characters at the end of the current text buffer, and returns a value indicating whether the operation succeeded.
        /// </summary>
        /// <param name="chars">An array of characters to append to the current text buffer.</param>
        /// <param name="startIndex">The starting position within <paramref name="chars"/>.</param>
        /// <param name="charCount">The number of characters to be appended to the current text buffer.</param>
        public bool Append(char[] chars, int startIndex, int charCount)
        {
            try
            {
                // Invalid bounds, for example a startIndex plus charCount that runs past the
                // array, produce false instead of an exception.
                _textBuffer.Append(chars, startIndex, charCount);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Appends a specified string at the end of the current text buffer, and returns a value indicating whether the operation succeeded.
        /// </summary>
        /// <param name="s">A <see cref="String"/> to append.</param>
        public bool Append(string s)
        {
            try
            {
                _textBuffer.Append(s);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Appends the result of a specified <see cref="Object.ToString()"/> call at the end of the current text buffer,
        /// and returns a value indicating whether the operation succeeded.
        /// </summary>
        /// <param name="o">
        /// An <see cref="Object"/> which contains the value for which its <see cref="Object.ToString()"/> method is called to provide the string to append.
        /// </param>
        public bool Append(object o)
        {
            try
            {
                _textBuffer.Append(o);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool AppendFormat(string format, params object[] args)
        {
            try
            {
                _textBuffer.AppendFormat(format, args);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool AppendFormat(IFormatProvider provider, string format, params object[] args)
        {
            try
            {
                _textBuffer.AppendFormat(provider, format, args);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Removing the full length empties the buffer. Any exception is swallowed, so Clear never
        /// throws.
        /// </summary>
        public void Clear()
        {
            try
            {
                _textBuffer.Remove(0, _textBuffer.Length);
            }
            catch
            {
            }
        }

        public bool Insert(int index, char c)
        {
            try
            {
                _textBuffer.Insert(index, c);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool Insert(int index, char[] chars)
        {
            try
            {
                _textBuffer.Insert(index, chars);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool Insert(int index, string s)
        {
            try
            {
                _textBuffer.Insert(index, s);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool Insert(int index, object o)
        {
            try
            {
                _textBuffer.Insert(index, o);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool InsertFormat(int index, string format, params object[] args)
        {
            try
            {
                // The text is formatted before it is inserted, so a bad format string or an
                // out-of-range index leaves the buffer unchanged and returns false.
                _textBuffer.Insert(index, string.Format(format, args));
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool InsertFormat(int index, IFormatProvider provider, string format, params object[] args)
        {
            try
            {
                _textBuffer.Insert(index, string.Format(provider, format, args));
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool Remove(int startIndex, int length)
        {
            try
            {
                _textBuffer.Remove(startIndex, length);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool SetText(string text)
        {
            try
            {
                // The buffer is cleared before appending. If the append then fails, the method
                // returns false and the buffer is left empty instead of holding its old text.
                Clear();

                // A null input empties the buffer.
                _textBuffer.Append(text ?? string.Empty);

                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
