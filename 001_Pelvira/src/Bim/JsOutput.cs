using System;

namespace Pelvira.Bim
{
    /// <summary>
    /// Задает выходной поток
    /// </summary>
    public class JsOutput
    {
        /// <summary>
        /// Задает формат файла, который будет записан
        /// </summary>
        public string Format
        {
            get { return _Format; }
            set { _Format = value; }
        }
        private string _Format;

        /// <summary>
        /// Путь для записи файла
        /// </summary>
        public string Path
        {
            get { return _Path; }
            set { _Path = value; }
        }
        private string _Path;

        /// <summary>
        /// Задает упаковку сформированного файла
        /// </summary>
        public bool Archive
        {
            get { return _Archive; }
            set { _Archive = value; }
        }
        private bool _Archive;

        /// <summary>
        /// Сбросить значения к пустой строке и false
        /// </summary>
        public void Reset()
        {
            // Reset leaves the same state as the public constructor: empty strings, not null, and
            // no archiving.
            _Path = "";
            _Format = "";
            _Archive = false;
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public JsOutput()
        {
            _Format = "";
            _Path = "";
            _Archive = false;
        }

        /// <summary>
        /// Внутренний конструктор
        /// </summary>
        /// <param name="output"></param>
        internal unsafe JsOutput(McJsOutput* output)
        {
            // Copies format, path and the archive flag from native data; the pointer must be valid
            // during the call.
            _Format = BimCvt.convert(Module1.bcx(&output->format));
            _Path = BimCvt.convert(Module1.bcx(&output->path));
            _Archive = output->archive;

            GC.KeepAlive(this);
        }
    }
}
