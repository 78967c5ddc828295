/*
 * Rebuilds an IFC model from persisted data. It writes the data stored under the given key into a
 * temporary file, then opens that file in a new model from EmptyIfcModelProvider. Every failure
 * path returns null, and exceptions are reported through ErrorManager rather than rethrown.
 */
namespace Pelvira.Architecture.Ifc.Tools
{
    using System;
    using System.ComponentModel;
    using Pelvira.Architecture.Tools;

    internal class FromFilePersisterIfcModelProvider : IIfcModelProvider
    {
        private readonly IFilePersister _filePersister;
        private Guid _key;

        public FromFilePersisterIfcModelProvider(IFilePersister filePersister, Guid key)
        {
            _filePersister = filePersister;
            _key = key;
        }

        public LorreVan.Model GetModel()
        {
            // Without a persister there is nothing to read, so the result is null.
            if (_filePersister == null)
                return null;

            try
            {
                string tempFile = LorreVan.Model.GetTempXbimFileName();
                // False from the persister, for example when nothing is stored under the key,
                // yields null.
                if (!_filePersister.ReadDataToFile(tempFile, _key))
                    return null;

                // LorreVan.Model - IDisposable, но нельзя заключать его в using, т.к. требуется вернуть модель, а не ее копию.
                var ifcModel = new EmptyIfcModelProvider().GetModel();
                var opened = ifcModel.OpenIfcFile(tempFile);
                if (!opened)
                    return null;

                return ifcModel;
            }
            catch (Exception e)
            {
                ErrorManager.OutputMessage(e.Message, true);
                return null;
            }
        }

        /// <summary>
        /// Declared to satisfy the interface; this class never raises it.
        /// </summary>
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
    }
}
