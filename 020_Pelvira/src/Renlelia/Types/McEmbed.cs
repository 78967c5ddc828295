using System;
using System.Collections.Generic;
using System.Text;

namespace Renlelia.Types
{
    /// <summary>
    /// Представляет фигуру сложной формы для встраивания в чертеж
    /// </summary>
    [Serializable]
    public class McEmbed
    {
        private Dictionary<string, string> fields;
        private string type;
        private string value;

        /// <summary>
        /// Набор полей фигуры
        /// </summary>
        public Dictionary<string, string> Fields
        {
            get { return fields; }
        }

        /// <summary>
        /// Тип фигуры
        /// </summary>
        public string Type
        {
            get { return type; }
            set { type = value; }
        }

        /// <summary>
        /// Параметр фигуры
        /// </summary>
        public string Value
        {
            get { return value; }
            set { this.value = value; }
        }

        /// <summary>
        /// Конструктор фигуры
        /// </summary>
        public McEmbed()
        {
            fields = new Dictionary<string, string>();
            // Type stays null until set, and ToString then leaves out the \mc type tag.
            type = null;
        }

        /// <summary>
        /// Текстовое представление фигурмы.
        /// </summary>
        /// <returns>Возвращает строку для встраивания встраивания в простую строку</returns>
        public override string ToString()
        {
            //{\mcembed{\*\mcname name5}{\*\mcdescription desc5}{\*\mcimage image5}{\mcrnd flags0 0x800200 fillstyle 255}}

            StringBuilder res = new StringBuilder(@"{\mcembed");

            if (!string.IsNullOrEmpty(type))
            {
                res.Append(@"\mc");
                res.Append(type);
            }

            // Each field becomes "{\*\mc<key> <value>}" in dictionary order; keys and values are
            // written without escaping, so braces or backslashes in them pass through as is.
            foreach (KeyValuePair<string, string> kvp in fields)
            {
                res.Append("{\\*\\mc");
                res.Append(kvp.Key);
                res.Append(' ');
                res.Append(kvp.Value);
                res.Append("}");
            }

            // The value group is written only when the value is not empty.
            if (!string.IsNullOrEmpty(value))
            {
                res.Append(@"{\mcval ");
                res.Append(value);
                res.Append("}");
            }

            // Closes the outer group opened with "{\mcembed".
            res.Append("}");

            return res.ToString();
        }
    }
}
