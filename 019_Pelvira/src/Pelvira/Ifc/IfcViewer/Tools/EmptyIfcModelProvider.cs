/*
 * Creates a new empty Model with the configured schema version, which defaults to Ifc2X3, and with
 * owner data built once per instance. The model is ready to have a file opened into it. Its
 * ProgressChanged event accepts and ignores handlers.
 */
using System;
using System.ComponentModel;
using Xbim.Common.Step21;
using LorreVan;
using Pelvira.Architecture.Ifc;

namespace Pelvira.Ifc.IfcViewer.Tools
{
    /// <summary>
    /// gets Model instance to be opened
    /// </summary>
    public class EmptyIfcModelProvider : IIfcModelProvider
    {
        /// <summary>
        /// GetModel reads this for every model it creates, so changes apply only to later calls.
        /// </summary>
        private XbimSchemaVersion _ifcSchemaVersion = XbimSchemaVersion.Ifc2X3;

        public XbimSchemaVersion XbimSchemaVersion
        {
            get
            {
                return _ifcSchemaVersion;
            }
            set
            {
                _ifcSchemaVersion = value;
            }
        }


        public Model GetModel()
        {
            var model = new Model(GetCredentials(), _ifcSchemaVersion);
            if(!_IsIfcMessagesConfigured)
            {
                _IsIfcMessagesConfigured = true;
            }
            return model;
        }
        private static bool _IsIfcMessagesConfigured = false;
        private LorreVan.Model.OwnerInfo _ownerInfo;

        private static void Model_OnMessage(object sender, Model.MessageEventArgs e)
        {
        }

        /// <summary>
        /// Built lazily and cached, so every model from this instance shares the same OwnerInfo.
        /// The editor's given name is the current Windows user, and the application fields are
        /// fixed literal strings.
        /// </summary>
        private Model.OwnerInfo GetCredentials()
        {
            if (_ownerInfo == null)
            {
                _ownerInfo = new Model.OwnerInfo
                {
                    ApplicationDeveloperOrganizationName = "ApplicationDeveloperOrganizationName",
                    ApplicationFullName = "ApplicationFullName",
                    ApplicationIdentifier = "ApplicationIdentifier",
                    ApplicationVersion = "ApplicationVersion",
                    EditorsGivenName = Environment.UserName,
                    EditorsFamilyName = string.Empty,
                    EditorsOrganisationName = string.Empty
                };
            }
            return _ownerInfo;
        }

        /// <summary>
        /// The empty accessors store nothing, so subscribers are never called.
        /// </summary>
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged
        {
            add { }
            remove { }
        }
    }
}
