namespace Pelvira.Architecture.Ifc.Tools
{
    using Pelvira.Architecture.Tools;
    using Pelvira.Ifc.IfcViewer;
    using Pelvira.Ifc.IfcViewer.Tools;

    /// <summary>
    /// Поставщик модели ifc, созданный с определенно выбранным файлом.
    /// </summary>
    internal class SpecifiedFileIfcModelProvider : FromFileIfcModelProvider
    {
        /// <summary>
        /// Создает объект класса <see cref="SpecifiedFileIfcModelProvider"/>.
        /// </summary>
        /// <param name="ifcFileName">Имя файла ifc, который необходимо использовать.</param>
        public SpecifiedFileIfcModelProvider(
            string ifcFileName) : this(ifcFileName, null)
        { }

        /// <summary>
        /// Создает объект класса <see cref="SpecifiedFileIfcModelProvider"/>.
        /// </summary>
        /// <param name="ifcFileName">Имя файла ifc, который необходимо использовать.</param>
        /// <param name="paramManager">Менеджер параметров. Может быть <c>null</c>.</param>
        public SpecifiedFileIfcModelProvider(
            string ifcFileName,
            IParamManager paramManager) : base(new SpecifiedFilenameProvider(ifcFileName), paramManager)
        { }
    }
}
