namespace Pelvira.Architecture.Ifc.Tools
{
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
            string ifcFileName) : base(new SpecifiedFilenameProvider(ifcFileName))
        { }
    }
}
