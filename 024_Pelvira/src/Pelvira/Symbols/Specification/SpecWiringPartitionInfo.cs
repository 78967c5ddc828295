using Pelvira.CustomObjectBase;

namespace Pelvira.Symbols.Specification
{
    /// <summary>
    /// Содержит информацию о разделе провода, проложенного во втулке.
    /// </summary>
    public class SpecWiringPartitionInfo
    {
        /// <summary>
        /// Номер раздела
        /// </summary>
        public int iPartNumber;
        /// <summary>
        /// Текст заголовка раздела
        /// </summary>
        public string strEditableHeader;
    }
}
