/*
 * Loads marker and object-template elements from a database connection and converts them into
 * entities. The folder-level helpers filter a single folder by data type without its subfolders.
 * The FromDB helpers walk the whole folder tree from the root through AddElementsFromFolderToList.
 * The AsElements forms return raw elements, and the others pass them through ElementsToEntities.
 * MakeObjMarkersAssociations pairs each object id with the full marker set and can show a progress
 * form.
 */
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Symbols;
using Pelvira.DataServices;
using System.Collections.Generic;
using System;
using Renlelia.TableToDocsShapers;
using Renlelia.Properties;
using System.Windows.Forms;

namespace Renlelia.McsObjectsMarking
{
    public partial class McsDbElementProvider
    {
        /// <summary>
        /// Depth-first and pre-order: a folder's own elements are appended before those of its
        /// subfolders, which follow in enumeration order. elemsList is only appended to, so
        /// repeated calls on the same list accumulate results.
        /// </summary>
        static public void AddElementsFromFolderToList(Connection connection, Folder folder, ref List<Element> elemsList, int dataType)
        {
            var elementsAtRoot = GetElementsFromFolder(connection, folder, dataType);

            IEnumerator<Element> itrE = elementsAtRoot.GetEnumerator();

            itrE.Reset();

            // The enumerator is advanced once per counted element, which relies on Count matching
            // what the enumeration yields.
            for (int j = 0; j < elementsAtRoot.Count; j++)
            {
                itrE.MoveNext();
                elemsList.Add(itrE.Current);
            }

            System.Collections.IEnumerator itrF = folder.SubFolders.GetEnumerator();

            itrF.Reset();
            // The subfolder enumerator is moved onto the first item before the loop and advanced
            // after each recursion, so Current is always read right after a MoveNext.
            itrF.MoveNext();
            for (int i = 0; i < folder.SubFolders.Count; i++)
            {
                AddElementsFromFolderToList(connection, (Folder)itrF.Current, ref elemsList, dataType);
                itrF.MoveNext();
            }
        }


        static public IList<McEntity> GetMarkersFromDB(Connection connection)
        {
            return ElementsToEntities(GetMarkersFromDBAsElements(connection));
        }

        static public List<Element> GetMarkersFromDBAsElements(Connection connection)
        {
            Folder root = connection.GetRoot();
            List<Element> rootElements = new List<Element>();

            AddElementsFromFolderToList(connection, root, ref rootElements, DbDataTypes.Markers);
            
            return rootElements;
        }

        static public IList<McEntity> GetTemplatesFromDB(Connection connection)
        {
            return ElementsToEntities(GetTemplatesFromDBAsElements(connection));
        }

        static public List<Element> GetTemplatesFromDBAsElements(Connection connection)
        {
            Folder root = connection.GetRoot();
            List<Element> rootElements = new List<Element>();

            AddElementsFromFolderToList(connection, root, ref rootElements, DbDataTypes.ObjTemplates);

            return rootElements;
        }

        static public IList<McEntity> GetMarkersAndTemplatesFromDB(Connection connection)
        {
            return ElementsToEntities(GetMarkersAndTemplatesFromDBAsElements(connection));
        }

        static public List<Element> GetMarkersAndTemplatesFromDBAsElements(Connection connection)
        {
            Folder root = connection.GetRoot();
            List<Element> rootElements = new List<Element>();

            // Two full tree walks, so every marker comes before any template in the result.
            AddElementsFromFolderToList(connection, root, ref rootElements, DbDataTypes.Markers);
            AddElementsFromFolderToList(connection, root, ref rootElements, DbDataTypes.ObjTemplates);

            return rootElements;
        }

        static public ICollection<Element> GetElementsFromFolder(Connection connection, Folder folder, int dataType)
        {
            ElementFilter filter = ElementFilter.Create();

            // Only the given folder is searched; AddElementsFromFolderToList handles the recursion
            // over subfolders.
            filter.IncludeSubfolders = false;
            filter.FolderID = folder.ID;
            filter.DataType = dataType;

            return connection.GetElements(filter);
        }

        static public List<ObjIdWithMarkers> MakeObjMarkersAssociations(McObjectId[] objects, List<Element> markers, bool displayProgress, string titleOfProgress)
        {
            // Null for missing or empty inputs rather than an empty list.
            if (objects == null)
                return null;

            if (markers == null)
                return null;

            if (objects.Length == 0)
                return null;

            if (markers.Count == 0)
                return null;

            List<ObjIdWithMarkers> returnList = new List<ObjIdWithMarkers>();
            ProgressForm progress = null;

            // The form's range is the number of objects; it advances once per object and is closed
            // after the loop.
            if (displayProgress)
            {
                progress = new ProgressForm();
                progress.SetMinMax(0, objects.Length);
                progress.SetPosition(0);
                progress.SetTitle(titleOfProgress);
                progress.SetStatus(Resources.PreparingMarkers);
                progress.Show();
                Application.DoEvents();
            }


            for (int i = 0; i < objects.Length; i++)
            {
                ObjIdWithMarkers currentObjMarker = new ObjIdWithMarkers();

                currentObjMarker.objectId = objects[i];
                currentObjMarker.markers = new List<McEntity>();


    // The conversion runs inside the loop, once per object, so each object gets the list from its
    // own ElementsToEntities call; N objects with M markers mean N * M conversions.
    @IList<McEntity> loadedMarkers = ElementsToEntities(markers);
                for (int j = 0; j < markers.Count; j++)
                {
                    currentObjMarker.markers.Add(loadedMarkers[j]);
                }

                returnList.Add(currentObjMarker);

                if (displayProgress)
                    progress.IncreasePosition();
            }
            if (displayProgress)
                progress.Close();

            return returnList;
        }

        /// <summary>
        /// Converts elements in enumeration order into an array sized by Count. The array is
        /// returned as IList, so it has a fixed size and Add or Remove throw NotSupportedException.
        /// </summary>
        static public IList<McEntity> ElementsToEntities(ICollection<Element> elements)
        {
            McEntity[] entities = new McEntity[elements.Count];

            int i = 0;
            foreach (var item in elements)
                entities[i++] = ElementToEntity(item);

            return entities;
        }

        static public IList<McEntity> GetMarkersAndTemplatesFromFolder(Connection connection, Folder folder)
        {
            // Only this folder, not its subfolders, is read: markers first, then templates, in a
            // list presized to the combined count.
            var markerEntities = ElementsToEntities(GetElementsFromFolder(connection, folder, DbDataTypes.Markers));
            var templateEntities = ElementsToEntities(GetElementsFromFolder(connection, folder, DbDataTypes.ObjTemplates));

            List<McEntity> combinedList = new List<McEntity>(markerEntities.Count + templateEntities.Count);
            combinedList.AddRange(markerEntities);
            combinedList.AddRange(templateEntities);

            return combinedList;
        }

        static public IList<Element> GetMarkersAndTemplatesFromFolderAsElements(Connection connection, Folder folder)
        {
            // Same order and scope as GetMarkersAndTemplatesFromFolder, but the elements stay
            // unconverted.
            var markerElements = GetElementsFromFolder(connection, folder, DbDataTypes.Markers);
            var templateElements = GetElementsFromFolder(connection, folder, DbDataTypes.ObjTemplates);

            List<Element> combinedList = new List<Element>(markerElements.Count + templateElements.Count);
            combinedList.AddRange(markerElements);
            combinedList.AddRange(templateElements);

            return combinedList;
        }

        static public IList<McEntity> GetMarkersFromFolder(Connection connection, Folder folder)
        {
            return ElementsToEntities(GetElementsFromFolder(connection, folder, DbDataTypes.Markers));
        }

        static public ICollection<Element> GetMarkersFromFolderAsElements(Connection connection, Folder folder)
        {
            return GetElementsFromFolder(connection, folder, DbDataTypes.Markers);
        }

        static public IList<McEntity> GetTemplatesFromFolder(Connection connection, Folder folder)
        {
            return ElementsToEntities(GetElementsFromFolder(connection, folder, DbDataTypes.ObjTemplates));
        }

        static public ICollection<Element> GetTemplatesFromFolderAsElements(Connection connection, Folder folder)
        {
            return GetElementsFromFolder(connection, folder, DbDataTypes.ObjTemplates);
        }
    }
}
