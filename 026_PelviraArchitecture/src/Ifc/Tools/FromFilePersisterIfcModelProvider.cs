/*
 * Supplies a model by asking a file persister to write the data stored under a key into a
 * temporary xbim file, then opening that file in a fresh empty model. Any failed step yields null.
 */
using Pelvira.Architecture.Tools;
using Pelvira.Ifc.IfcViewer.Tools;
using LorreVan;
using System;
using System.ComponentModel;

namespace Pelvira.Architecture.Ifc.Tools
{
    internal class FromFilePersisterIfcModelProvider : IIfcModelProvider
    {
        private readonly IFilePersister _filePersister;

        private Guid _key;

        public FromFilePersisterIfcModelProvider(IFilePersister filePersister, Guid key)
        {
            _filePersister = filePersister;
            _key = key;
        }

        public Model GetModel()
        {
            if (_filePersister == null)
                return null;

            try
            {
                var tempXbimFileName = Model.GetTempXbimFileName();
                // A false result means the persister wrote nothing for this key, so no model is
                // opened.
                var readDataSuccessfull = _filePersister.ReadDataToFile(tempXbimFileName, _key);
                if (!readDataSuccessfull)
                    return null;

                var model = new EmptyIfcModelProvider().GetModel();
                var openFileSuccessfull = model.OpenIfcFile(tempXbimFileName);
                if (!openFileSuccessfull)
                    return null;

                return model;
            }
            catch (Exception exception)
            {
                // Exceptions from reading or opening are reported through ErrorManager and become
                // the null result below.
                ErrorManager.OutputMessage(exception.Message);
            }

            return null;
        }

        public event System.EventHandler<ProgressChangedEventArgs> ProgressChanged;
    }
}
