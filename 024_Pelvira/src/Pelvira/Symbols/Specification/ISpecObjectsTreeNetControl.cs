using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Pelvira;
using Pelvira.Symbols.Specification;
using Pelvira.AplicationServices;

namespace Pelvira.Symbols.Specification
{
    /// <summary>
    /// <para>!RU Интерфейсный класс C++/CLI объекта .NET, работающего в паре с объектом немеджед C++ McSpecObjectsTreeControl_NativePart</para>
    /// <para>!EN Interface class C++/CLI of the .NET object working as a pair with an native object of the C++ class McSpecObjectsTreeControl_NativePart </para>
    /// </summary>
    public interface ISpecObjectsTreeNetControl_NetPart : IDisposable
    {
        /// <summary>
        /// <para>!RU Конструктор управляющего элемента</para>
        /// <para>!EN Control constructor</para>
        /// </summary>
        void CreateControl();

        /// <summary>
        /// <para>!RU Деструктор управляющего элемента</para>
        /// <para>!EN Control destructor</para>
        /// </summary>
        void DestroyControl();

        /// <summary>
        /// <para>!RU Вернуть Windows-описатель элемента управления</para>
        /// <para>!EN Natural Windows Identifier </para>
        /// </summary>
        /// <returns>!RU Описатель окна </returns>
        IntPtr GetHandle();

        /// <summary>
        /// <para>!RU Изменить размер/положение объекта .NET относительно родительского окна</para>
        /// <para>!EN Reallocate and resize .NET object relatively parent window</para>
        /// </summary>
        /// <param name="x">!RU Левая граница элемента управления. </br> !EN The left edge of the control. </param>
        /// <param name="y">!RU Верхняя граница элемента управления. </br> !EN The top edge of the control. </param>
        /// <param name="width">!RU Ширина элемента управления. </br> !EN The width of the control. </param>
        /// <param name="height">!RU Высота элемента управления. </br> !EN The height of the control. </param>
        /// <returns>!RU OK = 1, cancel = 2,..., -1 = требуется обновить все окно и еще раз вызвать Resize</br>
        ///		!EN OK = 1, cancel = 2...., -1 = requires refresh all the window and call Resize again</returns>
        DialogResult Resize(int x, int y, int width, int height);

        /// <summary>
        /// <para>!RU Установить ссылку на MFC-обертку спецификации</para>
        /// <para>!EN Set a reference to the MFC-wrapper of the specification </para>
        /// </summary>
        /// <param name="mfcSpecDialogWrapper">!RU Ссылка на MFC диалоговое окно, обернутое классом McSpecObjectsTreeControl_NativePart</br>
        ///		!EN Reference on the MFC dialog box wrapped in class McSpecObjectsTreeControl_NativePart </param>
        void Set_MFC_SpecDialogWrapper(MFC_SpecDialogWrapper mfcSpecDialogWrapper);

        /// <summary>
        /// <para>!RU Активировать объект спецификации в дереве m_winTreeViewSpecObjs</para>
        /// <para>!EN To activate the specification object in the tree m_winTreeViewSpecObjs</para>
        /// </summary>
        /// <param name="specObjID">!RU Ид спецификационного объекта</br>
        ///		!EN The ID of the specification object</param>
        void SelectSpecObject(McObjectId specObjID);

        /// <summary>
        /// <para>!RU Обработать событие Создание записи о сборочной единице</para>
        /// <para>!EN To handle the event Create record about assembly unit</para>
        /// </summary>
        /// <param name="specObjID">!RU Ид спецификационного объекта</br>
        ///		!EN The ID of the specification object</param>
        /// <param name="auRecID">!RU Номер записи о сборочной единице</br>
        ///		!EN The number of record about assembly unit</param>
        void On_AssemblyUnitRecord_Created(McObjectId specObjID, Int32 auRecID);

        /// <summary>
        /// <para>!RU Обработать событие Изменение записи о сборочной единице</para>
        /// <para>!EN To handle the event Record about assembly unit change</para>
        /// </summary>
        /// <param name="specObjID">!RU Ид спецификационного объекта</br>
        ///		!EN The ID of the specification object</param>
        /// <param name="auRecID">!RU Номер записи о сборочной единице</br>
        ///		!EN The number of record about assembly unit</param>
        /// <param name="iFieldID">!RU Номер поля</br>
        ///		!EN Field number</param>
        void On_AssemblyUnitRecord_Edited(McObjectId specObjID, Int32 auRecID, Int32 iFieldID);

        /// <summary>
        /// <para>!RU Обработать событие Удаление записи о сборочной единице</para>
        /// <para>!EN To handle the event Record about assembly unit delete</para>
        /// </summary>
        /// <param name="specObjID">!RU Ид спецификационного объекта</br>
        ///		!EN The ID of the specification object</param>
        /// <param name="auRecID">!RU Номер записи о сборочной единице</br>
        ///		!EN The number of record about assembly unit</param>
        void On_AssemblyUnitRecord_Deleted(McObjectId specObjID, Int32 auRecID);

    }

    ///<summary>
    ///<para>!RU Элемент управления Дерево. Натуральная часть, включающая только указатель на объект .NET -ISpecObjectsTreeNetControl_NetPart</para>
    ///<para>!EN The Tree  control. Natural part including only the pointer to the .NET object - ISpecObjectsTreeNetControl_NetPart</para>
    ///</summary>
    [StructLayout(LayoutKind.Sequential, Size = 80)]
    [CLSCompliant(false)]
    public struct McSpecObjectsTreeControl_NativePart
    {
        /// <summary>
        /// The only field of the struct. The struct is 80 bytes by the StructLayout Size, so most
        /// of it has no declared field; its content is known only through that size. The long
        /// member sets the struct's alignment.
        /// </summary>
        long alignmentMember;
    }

}
