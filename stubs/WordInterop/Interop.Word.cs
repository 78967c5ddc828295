// Stand-in for Microsoft.Office.Interop.Word (moved from 014): the interop subset of the Word COM
// types that the code calls (012's report adds its own in Interop.Word.Report.cs). Word automation
// itself runs only where Word is installed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Reflection;

namespace Microsoft.Office.Interop.Word
{/// <summary>
    /// Параграф текста
    /// </summary>
    [Guid("00020957-0000-0000-C000-000000000046"), DefaultMember("Range")]
    [ComImport]
    public partial interface Paragraph
    {
        /// <summary>
        /// Range
        /// </summary>
        Range Range
        {
            // DispId 0 is the default member, matching DefaultMember("Range") on the interface.
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(0)]
            get;
        }

        /// <summary>
        /// Свойства форматирования параграфа
        /// </summary>
        ParagraphFormat Format
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(1102)]
            get;
            // The setter shares DispId 1102 with the getter; COM tells the two apart by the
            // property-put flag, not by the id.
            [param: In]
            [param: MarshalAs(UnmanagedType.Interface)]
            [DispId(1102)]
            set;
        }
    }

    /// <summary>
    /// Абзацы текста
    /// </summary>
    [Guid("00020958-0000-0000-C000-000000000046")]
    [ComImport]
    public partial interface Paragraphs : IEnumerable
    {
        /// <summary>
        /// Сброс номера в списке
        /// </summary>
        [DispId(312)]
        void Reset();

        /// <summary>
        /// Последний пареграф
        /// </summary>
        Paragraph Last
        {
            // Only Reset and Last are declared; these stubs have just the members the callers
            // need, with the ids the type library expects.
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(4)]
            get;
        }
    }

    /// <summary>
    /// Поведение выравнивания текста
    /// </summary>
    public enum WdListLevelAlignment
    {
        /// <summary>
        /// Выравнивание по левому краю
        /// </summary>
        wdListLevelAlignLeft,
        /// <summary>
        /// Выравнивание по центру
        /// </summary>
        wdListLevelAlignCenter,
        /// <summary>
        /// Выравнивание по правому краю
        /// </summary>
        wdListLevelAlignRight
    }

    /// <summary>
    /// Взаимоотношения между строками абзаца
    /// </summary>
    public enum WdLineSpacing
    {
        /// <summary>
        /// Одинарный интервал
        /// </summary>
        wdLineSpaceSingle,
        /// <summary>
        /// Полуторный интервал
        /// </summary>
        wdLineSpace1pt5,
        /// <summary>
        /// Двойной интервал
        /// </summary>
        wdLineSpaceDouble,
        /// <summary>
        /// Минимальное значение, которое можно увеличить с помощью
        ///текста с более крупным шрифтом или графики
        /// </summary>
        wdLineSpaceAtLeast,
        /// <summary>
        /// Фиксированное интервал между строками, которое точно задается для точек
        /// </summary>
        wdLineSpaceExactly,
        /// <summary>
        /// Интервалы между строками, которое увеличивается или уменьшается в процентном отношении
        /// </summary>
        wdLineSpaceMultiple
    }

    /// <summary>
    /// Уровень шаблона многоуровнего списка
    /// </summary>
    [Guid("0002098D-0000-0000-C000-000000000046"), DefaultMember("ApplyPictureBullet")]
    [ComImport]
    public interface ListLevel
    {
        /// <summary>
        /// Использование номеров в многоуровневом списке
        /// </summary>
        String NumberFormat
        {
            // BStr marshalling passes the .NET string as a COM BSTR in both directions.
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(2)]
            get;
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            [DispId(2)]
            set;
        }

        /// <summary>
        /// Используемый после номера спецсимвол
        /// </summary>
       WdTrailingCharacter TrailingCharacter
        {
            [DispId(3)]
            get;
            // Enum values cross COM as plain integers, so the declared member order sets the
            // numbers: Left 0, Center 1, Right 2.
            [param: In]
            [DispId(3)]
            set;
        }

        /// <summary>
        /// Тип номера
        /// </summary>
     WdListNumberStyle NumberStyle
        {
            [DispId(4)]
            get;
            [param: In]
            [DispId(4)]
            set;
        }

        /// <summary>
        /// Выравнивание номера
        /// </summary>
      WdListLevelAlignment Alignment
        {
            [DispId(6)]
            get;
            [param: In]
            [DispId(6)]
            set;
        }

        /// <summary>
        /// Положение таба в многоуровневом списке
        /// </summary>
        Single TabPosition
        {
            // Single matches the float the type library uses for this measure; a double here would
            // break the call.
            [DispId(8)]
            get;
            [param: In]
            [DispId(8)]
            set;
        }

        /// <summary>
        /// Начальное значение счетчика уровня номера
        /// </summary>
        Int32 StartAt
        {
            [DispId(10)]
            get;
            [param: In]
            [DispId(10)]
            set;
        }

        /// <summary>
        /// Число уровней, которое сбрасывает счетчик уровня номера
        /// </summary>
        Int32 ResetOnHigher
        {
            [DispId(13)]
            get;
            [param: In]
            [DispId(13)]
            set;
        }
    }

    /// <summary>
    /// Уровень многоуровневого списка
    /// </summary>
    [Guid("0002098E-0000-0000-C000-000000000046")]
    [ComImport]
    public interface ListLevels : IEnumerable
    {
        /// <summary>
        /// The index is passed unchanged to the COM collection; the valid range is set by the
        /// document.
        /// </summary>
        ListLevel this[[In] Int32 Index]
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(0)]
            get;
        }
    }

    /// <summary>
    /// Шаблон многоуровневого списка
    /// </summary>
    [Guid("0002098F-0000-0000-c000-000000000046")]
    [ComImport]
    public interface ListTemplate
    {
        /// <summary>
        /// Уровни шаблонаго списка
        /// </summary>
        ListLevels ListLevels
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(2)]
            get;
        }
    }

    /// <summary>
    /// Форматирование списка
    /// </summary>
    [Guid("000209C0-0000-0000-c000-000000000046")]
    [ComImport]
    public interface ListFormat
    {
        /// <summary>
        /// Применение шаблона многоуровневого списка с навденным уровнем
        /// </summary>
        [DispId(216)]
        void ApplyListTemplateWithLevel([In, MarshalAs(UnmanagedType.Interface)] ListTemplate ListTemplate, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object ContinuePreviousList, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object ApplyTo, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object DefaultListBehavior, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object ApplyLevel);
    }

    /// <summary>
    /// Непрерывный сегмент документа
    /// </summary>
    [Guid("0002095E-0000-0000-C000-000000000046"), DefaultMember("Text")]
    [ComImport]
    public partial interface Range
    {
        /// <summary>
        /// Конечное выражение диапазона
        /// </summary>
        Int32 End
        {
            // Range.End is a character position; setting it moves the end of the range in the
            // document.
            [DispId(4)]
            get;
            [param: In]
            [DispId(4)]
            set;
        }

        /// <summary>
        /// Абзацы диапазона
        /// </summary>
        Paragraphs Paragraphs
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(59)]
            get;
        }

        /// <summary>
        /// Форматирование списка в диапазоне
        /// </summary>
        ListFormat ListFormat
        {
            // Returns a fresh COM wrapper on each call; callers that hold it keep the underlying
            // object alive until the wrapper is released.
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(68)]
            get;
        }

        /// <summary>
        /// Выделение диапазона
        /// </summary>
        [DispId(65535)]
        void Select();

        /// <summary>
        /// Вставка текста в диапазон
        /// </summary>
        [DispId(104)]
        void InsertAfter([In][MarshalAs(UnmanagedType.BStr)] string Text);

        /// <summary>
        /// Вставка нового выражения в диапазон
        /// </summary>
        [DispId(161)]
        void InsertParagraphAfter();
    }

    /// <summary>
    /// Активная(выделенная)область или точка вставки в окне или панели
    /// </summary>
    [Guid("00020975-0000-0000-C000-000000000046"), DefaultMember("Text")]
    [ComImport]
    public interface Selection
    {
        /// <summary>
        /// Набор свойств шрифта
        /// </summary>
        Font Font
        {
            // Getter and setter both use DispId 5, with a property-put for the setter, as with
            // Paragraph.Format.
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(5)]
            get;
            [param: In]
            [param: MarshalAs(UnmanagedType.Interface)]
            [DispId(5)]
            set;
        }

        /// <summary>
        /// Возвращает объект Range для любой выделенной области
        /// </summary>
        Range Range
        {
            // DispId 400 belongs to Selection; the same-named property on Paragraph uses 0, so the
            // ids may not be copied between interfaces.
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(400)]
            get;
        }
    }

    /// <summary>
    /// Separator written after a list number.
    /// </summary>
    public enum WdTrailingCharacter
    {
        wdTrailingTab = 0,
        wdTrailingSpace = 1,
        wdTrailingNone = 2
    }

    /// <summary>
    /// Style of a list number.
    /// </summary>
    public enum WdListNumberStyle
    {
        wdListNumberStyleArabic = 0,
        wdListNumberStyleUppercaseRoman = 1,
        wdListNumberStyleLowercaseRoman = 2,
        wdListNumberStyleUppercaseLetter = 3,
        wdListNumberStyleLowercaseLetter = 4,
        wdListNumberStyleOrdinal = 5,
        wdListNumberStyleCardinalText = 6,
        wdListNumberStyleOrdinalText = 7,
        wdListNumberStyleBullet = 23,
        wdListNumberStyleNone = 255
    }

    /// <summary>
    /// Font properties of a range or the selection.
    /// </summary>
    [Guid("000209F5-0000-0000-C000-000000000046")]
    [ComImport]
    public partial interface Font
    {
        int Bold { [DispId(130)] get; [param: In] [DispId(130)] set; }
        int Italic { [DispId(131)] get; [param: In] [DispId(131)] set; }
        float Size { [DispId(141)] get; [param: In] [DispId(141)] set; }
        string Name { [return: MarshalAs(UnmanagedType.BStr)] [DispId(142)] get; [param: In] [param: MarshalAs(UnmanagedType.BStr)] [DispId(142)] set; }
    }

    /// <summary>
    /// Paragraph formatting.
    /// </summary>
    [Guid("000209F4-0000-0000-C000-000000000046")]
    [ComImport]
    public interface ParagraphFormat
    {
        float LeftIndent { [DispId(106)] get; [param: In] [DispId(106)] set; }
        float FirstLineIndent { [DispId(108)] get; [param: In] [DispId(108)] set; }
        float LineSpacing { [DispId(109)] get; [param: In] [DispId(109)] set; }
        WdLineSpacing LineSpacingRule { [DispId(110)] get; [param: In] [DispId(110)] set; }
    }
}
