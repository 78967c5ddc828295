/*
 * Supplies a new Model on each GetModel call, built with owner credentials that are gathered once
 * from the application context and the current Windows user name and then cached. Its progress
 * event accepts subscribers but drops them, so no progress is ever reported.
 */
namespace Pelvira.Architecture.Ifc
{
    using System;
    using System.ComponentModel;
    using AplicationServices;
    using LorreVan;

    /// <summary>
    /// Всегда возвращает новую, пустую модель.
    /// </summary>
    internal class EmptyIfcModelProvider : IIfcModelProvider
    {
        /// <summary>
        /// Filled on the first GetCredentials call; later calls return this same object, so every
        /// Model is constructed with one shared OwnerInfo instance.
        /// </summary>
        private Model.OwnerInfo _ownerInfo;
        #region Implementation of IIfcModelProvider

        public Model GetModel()
        {
            // The data folder is read from IfcCommands at each call, not captured once.
            return new Model(GetCredentials()) { DataFolderPath = IfcCommands.LorreVanDataPath };
        }

        #endregion
        public Model.OwnerInfo GetCredentials()
        {
            if (_ownerInfo == null)
            {
                _ownerInfo = new Model.OwnerInfo()
                {
                    ApplicationDeveloperOrganizationName = McContext.CompanyDevName(McContext.CompDevNameType.Multicad),
                    ApplicationFullName = McContext.ApplicationName(McContext.AppNameType.MULTI),
                    ApplicationIdentifier = string.Format("MAPI (version: {0})", McContext.GetVersion(McContext.VersionType.AppID)),
                    ApplicationVersion = McContext.GetVersion(McContext.VersionType.VersionNo).ToString(),
                    EditorsGivenName = Environment.UserName,
                    EditorsFamilyName = string.Empty,
                    EditorsOrganisationName = string.Empty
                };
            }
            return _ownerInfo;
        }

        #region Implementation of IFeedback

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged
        {
            // Handlers are neither stored nor raised, so subscribing has no effect.
            add { }
            remove { }
        }

        #endregion
    }
}
