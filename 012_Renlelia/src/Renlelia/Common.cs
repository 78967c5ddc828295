using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using Renlelia.BLL;
using System.Runtime.InteropServices;
using System.Security;
using Pelvira.DatabaseServices;
using Renlelia.Mtx;
using System.Drawing.Drawing2D;
using Pelvira;
using Pelvira.Runtime;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Multicad.CustomObjects;
using Renlelia.RichEdit;
using Multicad.AtCommands;

namespace Renlelia
{ 
    /// <summary>
    /// Константы
    /// </summary>
    public static class RichEditConstants
    {
        /// <summary>Number of twips per inch</summary>
        public const float TwipConst = 20;     // must use as divisor

        /// <summary>Уровней оформления списков</summary>
        public const int ParLevelsCount = 9;   // Число уровней по умолчанию

        /// <summary>
        /// Multipliers of single line height.
        /// </summary>
        public const float LineSpacingOne = 1f;
        public const float LineSpacingOneAndHalf = 1.5f;
        public const float LineSpacingTwo = 2f;

        public const string CSStandartFontName = "CS Standard";
        public const float StandartFontSize = 10;
        
        /// <summary>
        /// Example: StandartFontSize 10 gives 7 for superscript and subscript text.
        /// </summary>
        public const float SuperSubHeightRatio = 0.7f;
        public const char DegreeSymbUnicode = '°';

        /// <summary>
        /// Юникод символа плюс минус ± (U+00B1)
        /// </summary>
        public const char PlusMinusSymbUnicode = '±';

        /// <summary>
        /// Юникод символа диаметра Ø (U+00D8)
        /// </summary>
        public const char DiameterSymbUnicode = 'Ø';

        /// <summary>
        /// Values in twips. Divided by TwipConst they give 12, 36 and 18.
        /// </summary>
        public const double LineSpacingDefault = 240.0;
        public const double LineIndentDefault = 720.0;
        public const double FirstLineIndentDefault = 360.0;

        /// <summary>
        /// Коэффициент размера для текста индексов
        /// </summary>
        public const float ScriptTextSizeCoef = 0.8f;
    }

    public delegate SizeF MeasureDelegate(String str, Font font);
    public delegate void PropertyChangedHandler<T>(object sender, EventArgs<T> newvalue);
    public delegate void PrintElementClickEventHandler(object sender, EventArgs<RichEdit.PrintElement> element);
    /// <summary>
    /// Обработчик запроса контекстного меню
    /// </summary>
    /// <param name="commandList">Список пунктов меню (out)</param>
    /// <returns>True - если меню обработано</returns>
    public delegate bool ContextMenuCommandsDelegate(out List<RichEditContextMenuElement> commandList);
    /// <summary>
    /// Тип данных шрифта
    /// </summary>
    public enum FontType { Shx, Ttf };

    /// <summary>
    /// SafeNativeMethods
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    static class SafeNativeMethods
    {
        /// <summary>
        /// Flags take SHACF_* values, and the result is an HRESULT, 0 on success.
        /// </summary>
        [DllImport("shlwapi.dll")]
        public static extern int SHAutoComplete(HandleRef hwndEdit, int flags);

        /// <summary>
        /// Frees a GDI handle such as one from Bitmap.GetHbitmap. Each handle may be deleted only
        /// once. Returns nonzero on success.
        /// </summary>
        [DllImport("gdi32")]
        public static extern int DeleteObject(IntPtr obj);

        /// <summary>
        /// hWndInsertAfter and wFlags take the Win32 HWND_* and SWP_* values.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int x, int Y, int cx, int cy, int wFlags);

        /// <summary>
        /// Matches the Win32 window procedure signature.
        /// </summary>
        public delegate IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
    }

    /// <summary>
    /// Варианты префиксов списка
    /// </summary>
    public enum NonNumeratedParsMode 
    { 
        /// <summary>
        /// Добавлять префикс
        /// </summary>
        Include = 1, 

        /// <summary>
        /// Не добавлять префикс
        /// </summary>
        Exclude = 0 
    }

    /// <summary>
    /// Тип абзаца
    /// </summary>
    public enum ParagraphType 
    { 
        /// <summary>
        /// Обыкновенный абзац
        /// </summary>
        Regular, 

        /// <summary>
        /// Заголовок
        /// </summary>
        Header, 

        /// <summary>
        /// Нижний колонтитул
        /// </summary>
        Footer 
    };

    /// <summary>
    /// Интерфейс обработчика событий, вызываемых реактором объекта
    /// </summary>
    public interface IReactorProcessor
    {
        /// <summary>
        /// Called with the database object whose reactor fired.
        /// </summary>
        void OnReactor(McDbObject sender);
    }

    /// <summary>
    /// Как создавать отступы (вкладки или пробелы)
    /// </summary>
    public enum LevelFollow
    {
        /// <summary>
        /// Разделитель
        /// </summary>
        Tab,

        /// <summary>
        /// Пробел
        /// </summary>
        Space,

        /// <summary>
        /// Ничего, только префикс
        /// </summary> 
        Nothing
    };

    /// <summary>
    /// Тип способа нумерации
    /// </summary>
    public enum NumberType
    {
        /// <summary>
        /// 1,2, ...
        /// </summary>
        Arabic,

        /// <summary>
        /// I, II, ...
        /// </summary>
        UppercaseRoman,

        /// <summary>
        /// i, ii, ...
        /// </summary>
        LowercaseRoman,

        /// <summary>
        /// A, B, ...
        /// </summary>
        UppercaseLetter,

        /// <summary>
        /// a, ..., z, aa, ...
        /// </summary>
        LowercaseLetter,

        /// <summary>
        /// 1, 2, ...
        /// </summary>
        OrdinalNumbers,

        /// <summary>
        /// 1, 2, 3, ...
        /// </summary>
        Cardinal,

        /// <summary>
        /// 1-й, 2-й, ...
        /// </summary>
        Ordinal,
        /// <summary>
        /// Bullet and None have fixed values while the others run 0 to 7 in order, so stored
        /// numbers must map to exactly these.
        /// </summary>
        Bullet = 0x17,

        /// <summary>
        /// Нет
        /// </summary>
        None = 0xff
    }

    /// <summary>
    /// Режимы переноса слов в тексте таблицы
    /// </summary>
    public enum WordWrapMode
    {
        /// <summary>
        /// Не переносить слова
        /// </summary>
        None,

        /// <summary>
        /// По размеру документа
        /// </summary>
        ByDocument,

        /// <summary>
        /// По умолчанию
        /// </summary>
        ByDefault,

        /// <summary>
        /// По ширине контрола
        /// </summary>
        ByWindow,
    }

    /// <summary>
    /// Режим действия
    /// </summary>
    public enum EffectMode
    {
        /// <summary>
        /// Включить действие
        /// </summary>
        ModeOn,

        /// <summary>
        /// Выключить действие
        /// </summary>
        ModeOff
    }
}
