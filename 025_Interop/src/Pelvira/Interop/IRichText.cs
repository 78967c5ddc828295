using System.Runtime.InteropServices;
using Pelvira.Text.Embedding;
using Pelvira.Geometry;

namespace Pelvira.Interop
{
    using Pelvira.Text;

    /// <summary>
    /// Интерфейс форматированного текста.
    /// </summary>
    public interface IRichText
    {
        /// <summary>
        /// Returns the embedded objects as an array, so callers get them all in one call rather
        /// than by iterating.
        /// </summary>
        EmbeddedObject[] GetAllTextEmbed();

        /// <summary>
        /// Декомпозировать на сегменты
        /// </summary>
        Segment[] MakeGeometry(MeasureDelegate measureDel);

        void SingleParagraph();

        /// <summary>
        /// Сеттер высоты строки
        /// </summary>
        void SetLineSpacing(double value);

        /// <summary>
        /// Добавить строку
        /// </summary>
        /// <param name="text">Текст</param>
        void AppendText(string text);

        /// <summary>
        /// Заменить часть текста.
        /// </summary>
        void Replace(int from, int to, string text);

        /// <summary>
        /// Заменить определенный паттерн текста текстом
        /// </summary>
        void Replace(string pattern, string text);

        //Установить подчеркивание
        void SetUnderline([MarshalAs(UnmanagedType.U1)] bool setul);

        #region Свойства


        /// <summary>
        /// Текст без форматирования
        /// </summary>
        string PlainText { get; }

        /// <summary>
        /// Unlike PlainText, this is writable, so content can be set here as well as through
        /// AppendText and Replace.
        /// </summary>
        string SourceText { get; set; }

        /// <summary>
        /// Ширина поля вывода текста
        /// </summary>
        double FieldWidth { get; set; }

        /// <summary>
        /// Высота текста
        /// </summary>
        double FontSize { get; set; }
        /// <summary>
        /// Горизонтальное растягивание текста
        /// </summary>
        double HorizontalScale { get; set; }
        /// <summary>
        /// Горизонтальное растягивание текста
        /// </summary>
        double StyleHorizontalScale { get; set; }
        /// <summary>
        /// Наклон
        /// </summary>
        double Oblique { get; set; }
        /// <summary>
        /// Нужно ли переносить текст?
        /// </summary>
        bool WordWrap { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        /// <summary>
        /// По горизонтали.
        /// </summary>
        HorizontalAlignment HorizontalAlign { get; set; }
        /// <summary>
        /// По вертикали.
        /// </summary>
        VerticalAlignment VerticalAlign { get; set; }

        /// <summary>
        /// Направление вывода
        /// </summary>
        Vector3d Direction { get; set; }

        /// <summary>
        /// Минимальный ограничивающий контейнер текста
        /// </summary>
        BoundBlock Bounds { get; }

        /// <summary>
        /// Режим совместимости
        /// </summary>
        bool CompatibleMode { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }

        #endregion

        /// <summary>
        /// The target platform is an input, so the same content can yield different native strings
        /// depending on platformId. Scale is applied during the conversion and is not stored on
        /// this object, so calling this does not change FontSize or the other properties.
        /// </summary>
        string ConvertToNative(double scale, System.PlatformID platformId);
    }
}
