using System.Collections.Generic;
using System.Linq;
using System.Text;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Projects;
using Pelvira.Runtime;

namespace McKM
{
    /// <summary>
    /// ќбЄект истории последних операций
    /// </summary>
    public class KmHistoryNode
    {
        #region Constants
        /// <summary>
        /// Key under which the history list is kept in the project node's ObjectProperties.
        /// </summary>
        private const string PROP_ITEMS = "items";
        private const int MAX_HISTORY_ITEMS_COUNT = 15;
        /// <summary>
        /// Must stay one character long: SplitString splits on it, so a parameter that itself
        /// contains it comes back as extra pieces.
        /// </summary>
        private const string DELIMETER = "_"; //must contains single char, necessary for string splitting 
        #endregion Constants

        #region Members
        protected McPrjNode m_PrjNode;
        #endregion Members

        #region Constructors
        /// <summary>
        /// конструктор
        /// </summary>
        /// <param name="prjNode">проектный узел, соответствующий истории последних операций</param>
        public KmHistoryNode(McPrjNode prjNode)
        {
            m_PrjNode = prjNode;
        }
        #endregion Constructors

        #region Public methods
        /// <summary>
        /// ƒобавить элемент в историю
        /// </summary>
        /// <param name="parameters">набор параметров заметки в истории</param>
        public void AddItemToHistory(List<string> parameters)
        {
            // A null or empty parameter list leaves the stored history untouched.
            if (parameters == null || parameters.Count == 0)
                return;

            try
            {
                // Parameters are joined into one string, e.g. {"a","b"} becomes "a_b", so one
                // history entry is one string.
                string newHistoryItem = ConcatStrings(parameters.ToArray());
                if (newHistoryItem == null || Util.IsEmpty(newHistoryItem))
                    return;

                List<string> resultList = new List<string>();
                resultList.Add(newHistoryItem);

                List<string> srcHistItems = GetHistoryItems();					//ѕолучим список единичных элементов (в формате строки) из текущей истории в узле
                // Removes only the first equal entry, which moves a repeated operation to the
                // front instead of listing it twice.
                srcHistItems.Remove(newHistoryItem);							//≈сли в истории элемент с таким же именем уже существует, удалим его из списка
                // The newest entry goes first, so trimming past MAX_HISTORY_ITEMS_COUNT drops the
                // oldest entries. With 15 stored and one new, the 16th is cut.
                resultList.AddRange(srcHistItems);								 //и добавим все элементы текущей истории

                //если количество элементов истории превышает установленное дл€ него ограничение, то
                if (resultList.Count > MAX_HISTORY_ITEMS_COUNT)
                {
                    //удалим из списке последний элемент
                    resultList.RemoveRange(MAX_HISTORY_ITEMS_COUNT, resultList.Count - MAX_HISTORY_ITEMS_COUNT);
                }

                //обновление свойства узла
                if (m_PrjNode != null)
                {
                    // Overwrites the whole stored list; without a node the new history is built
                    // and then discarded.
                    m_PrjNode.ObjectProperties[PROP_ITEMS] = resultList;
                }
            }
            catch { }
        }

        /// <summary>
        /// ѕолучить список элементов истории.
        /// </summary>
        /// <returns>—писок, содержащий единичные элементы истории.</returns>
        public List<string> GetHistoryItems()
        {
            List<string> resultList = new List<string>();
            try
            {
                if (m_PrjNode != null)
                {
                    // Anything stored under the key that is not a List<string> is treated as empty
                    // history.
                    List<string> objProps = m_PrjNode.ObjectProperties[PROP_ITEMS] as List<string>;
                    if (objProps != null)
                        resultList.AddRange(objProps);
                }
            }
            catch { }
            // Always returns a new list, so callers can change it without touching the node's
            // stored value.
            return resultList;
        }
        #endregion Public methods

        #region Static methods
        /// <summary>
        /// —клеить массив строк в одну строку
        /// </summary>
        public static string ConcatStrings(string[] arr)
        {
            try
            {
                // Puts the delimiter only between items, never before the first one, so an empty
                // array gives an empty string.
                bool bInit = true;
                StringBuilder sb = new StringBuilder();
                foreach (string s in arr)
                {
                    if (bInit == false)
                        sb.Append(KmHistoryNode.DELIMETER);
                    else
                        bInit = false;

                    sb.Append(s);
                }
                return sb.ToString();
            }
            catch { }
            // Reached only when the loop throws, for example on a null array.
            return null;
        }

        /// <summary>
        /// –азделить строку по разделител€м.
        /// </summary>
        /// <param name="strToSplit">строка, содержаща€ за собой подстроки</param>
        /// <returns>массив искомых подстрок</returns>
        public static string[] SplitString(string strToSplit)
        {
            if (!string.IsNullOrEmpty(strToSplit))
            {
                try
                {
                    // StringSplitOptions.None keeps empty pieces, so "a__b" splits into three
                    // parts and the positions of the pieces are kept.
                    return strToSplit.Split(new string[] { KmHistoryNode.DELIMETER }, System.StringSplitOptions.None);
                }
                catch { }
            }
            // Null or empty input gives an empty array, never null.
            return new string[0];
        }
        #endregion Static methods
    }
}
