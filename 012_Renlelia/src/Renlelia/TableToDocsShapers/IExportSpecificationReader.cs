/*
 * Declares the contract for reading, creating and editing a named settings resource. The resource
 * pairs element locations with element ids and also holds a template location, four column names
 * and auto-save options. The Create overloads grow step by step, from a resource name alone up to
 * the column names plus an auto-save flag and directory. SettingsFileCreationException carries
 * nothing beyond what Exception supplies.
 */
using System;
using System.Collections.Generic;
using System.Resources;

namespace Renlelia.TableToDocsShapers
{
    class SettingsFileCreationException : Exception
    {
        public SettingsFileCreationException() : base()
        {}
    }

    abstract class IExportSpecificationReader
    {
        protected Boolean _isInitialized;
        protected Boolean _autoSave;
        protected String _itemColumnName;
        protected String _partidaColumnName;
        protected String _idColumnName;
        protected String _unColumnName;
        protected String _lastActiveResource;
        protected String _autoSaveLocation;

        public abstract Boolean Read(String resourceName);

        public abstract Boolean Create(String resourceName);
        public abstract Boolean Create(String resourceName, String templateLocation);
        /// <summary>
        /// Locations and ids arrive as two separate arrays here, while AddElement takes one pair at
        /// a time and removal works by either value.
        /// </summary>
        public abstract Boolean Create(String resourceName, String templateLocation, String[] elementsLocations, String[] elementsIds);
        public abstract Boolean Create(String resourceName, String templateLocation, String[] elementsLocations, String[] elementsIds, String itemColumnAttrName, String partidaColumnAttrName, String idColumnAttrName, String unColumnAttrName);
        public abstract Boolean Create(String resourceName, String templateLocation, String[] elementsLocations, String[] elementsIds, String itemColumnAttrName, String partidaColumnAttrName, String idColumnAttrName, String unColumnAttrName, Boolean autoSave, String autoSaveDir);

        public abstract Boolean Save();

        public abstract Boolean AddElement(String elementLocation, String elementId);
        public abstract Boolean ChangeTemplateLocation(String templateLocation);
        public abstract Boolean RemoveElementWithLocathion(String elementLocation);
        public abstract Boolean RemoveElementWithId(String elementId);
        public abstract Boolean ChangeColumnsNames(String itemColumnName, String partidaColumnName, String idColumnName, String unColumnName);
        /// <summary>
        /// Takes the flag and directory together, matching the last two parameters of the longest
        /// Create overload.
        /// </summary>
        public abstract Boolean SetAutoSave(Boolean isAutoSave, String autoSaveLocation);

        /// <summary>
        /// Each collection is offered both as an array and as a List&lt;String&gt;. ElementsCount
        /// bounds the Int32-index getters.
        /// </summary>
        public abstract String[] GetAllElementsLocations();
        public abstract String[] GetAllElementsIds();
        public abstract Int32 ElementsCount();
        public abstract List<String> GetAllElementsLocationsAsList();
        public abstract List<String> GetAllElementsIdsAsList();
        public abstract String GetElementLocation(String id);
        public abstract String GetElementLocation(Int32 index);
        public abstract String GetElementId(Int32 index);
        public abstract String GetTemplateLocation();
        public abstract String GetLastActiveResource();
        public abstract String GetItemColumnName();
        public abstract String GetPartidaColumnName();
        public abstract String GetIdColumnName();
        public abstract String GetUnColumnName();
        public abstract Boolean isAutoSave();
        public abstract String GetAutoSaveLocation();
    }
}
