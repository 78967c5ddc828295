using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelvira.Text
{
    /// <summary>
    /// Класс определения наступа
    /// </summary>
    public class ParagraphIndentDescriptor
    {
        private Dictionary<Int32, IndentsPair> _descriptor;

        public ParagraphIndentDescriptor()
        {
            _descriptor = new Dictionary<Int32, IndentsPair>();
        }
        
        /// <summary>
        /// Добавить
        /// </summary>
        /// <param name="indents">Наступ и отступ первой строки</param>
        public bool AddParIndent(IndentsPair indents)
        {
            // At most 9 entries are stored. Keys are assigned in insertion order, 0 to 8, so a
            // tenth add returns false.
            if(_descriptor.Count >= 9)
                return false;

            _descriptor.Add(_descriptor.Count, indents);
            return true;
        }

        public IndentsPair GetIndentsPairByKey(Int32 key)
        {
            // Returns null for unknown keys instead of throwing.
            if (_descriptor.ContainsKey(key))
                return _descriptor[key];
            else
                return null;
        }
    }

    /// <summary>
    /// Класс наступа и отступа строки
    /// </summary>
    public class IndentsPair
    {
        private Double _lineIndent;
        private Double _firstLineIndent;

        /// <summary>
        /// поведение индента строк согласно предоставленному описанию
        /// </summary>
        public Double LineIndent { get { return _lineIndent; } set { _lineIndent = value; } }
        /// <summary>
        /// поведение индента первой строки согласно предоставленному описанию
        /// </summary>
        public Double FirstLineIndent { get { return _firstLineIndent; } set { _firstLineIndent = value; } }
    }
}
