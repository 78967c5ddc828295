using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.Engine;
using Pelvira.Geometry;

namespace Pelvira.BimAccess
{
    /// <summary>
    /// Класс для доступа к информации проекта в формате IFC.
    /// </summary>
    public partial class McBimAccess : McObject
    {
        [NonSerialized] internal unsafe IMcBimAccess* m_pClass;

        /// <summary>
        /// The native interface is queried from the object's IUnknown only on first use and then
        /// cached; the temporary wrapper releases its own reference when it leaves the using scope.
        /// </summary>
        internal unsafe IMcBimAccess* GetImpObj()
        {
            if (m_pClass == null)
            {
                using var tmp = new ux<IMcBimAccess>((IUnknown*)GetIntPtr());
                m_pClass = tmp.p;
            }
            GC.KeepAlive(this);
            return m_pClass;
        }

        /// <summary>
        /// Сброс экземпляра класса.
        /// </summary>
        /// <param name="bCallFromDispose">вызов из Dispose</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override unsafe void mcs_reset(bool bCallFromDispose)
        {
            // The cached interface pointer is cleared before the base reset so that no later
            // GetImpObj call returns a pointer to a released native object.
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }

        /// <summary>Imports an IFC file into the active document; false where it cannot be read or is there already.</summary>
        public bool ImportIFC(string ifcFilePath, bool showProgress)
        {
            McDocument document = McDocumentsManager.GetActiveDoc();
            return document != null && NativeBimAccess.Import(document.ID, ifcFilePath);
        }

        /// <summary>Removes an imported IFC file from the active document.</summary>
        public bool RemoveIFC(string ifcFilePath)
        {
            McDocument document = McDocumentsManager.GetActiveDoc();
            return document != null && NativeBimAccess.Remove(document.ID, ifcFilePath);
        }

        public List<string> GetImportedIfcPaths(McObjectId idDoc)
        {
            return NativeBimAccess.Files(idDoc).Select(f => f.Path).ToList();
        }

        /// <summary>The hash of the file as it was when imported; null for a file not imported.</summary>
        public string GetImportedIfcHash(McObjectId idDoc, string ifcFilePath)
        {
            NativeBimAccess.IfcFile file = NativeBimAccess.Find(idDoc, ifcFilePath);
            return file == null ? null : file.Hash;
        }

        /// <summary>
        /// Checks the files of a hash script, {"HashItems":[{"FilePath","FileHash"}, ...]}: each
        /// item comes back with CheckDone (the file could be read) and CheckResult (its hash is
        /// still the same).
        /// </summary>
        public string CheckIfcHashs(string hashScript)
        {
            var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            var root = serializer.Deserialize<Dictionary<string, object>>(hashScript);
            var items = new List<Dictionary<string, object>>();
            foreach (Dictionary<string, object> item in (System.Collections.ArrayList)root["HashItems"])
            {
                string hash = NativeBimAccess.FileHash((string)item["FilePath"]);
                item["CheckDone"] = hash != null;
                item["CheckResult"] = hash != null && hash == (string)item["FileHash"];
                items.Add(item);
            }
            return serializer.Serialize(new Dictionary<string, object> { { "HashItems", items } });
        }

        /// <summary>The nodes of an imported file, each with the indexes of its children in the list.</summary>
        public List<McNetIfcNode> GetIfcNodes(McObjectId idDoc, string ifcFilePath)
        {
            NativeBimAccess.IfcFile file = NativeBimAccess.Find(idDoc, ifcFilePath);
            if (file == null)
                return new List<McNetIfcNode>();
            return file.Nodes.Select(n => new McNetIfcNode { Id = n.Id, Name = n.Name, IfcType = n.Type, Handle = n.Handle, ChildrenIndices = new List<int>(n.Children) }).ToList();
        }

        public bool GetNodeVisibility(McObjectId idDoc, string ifcFilePath, Guid idNode, ref bool visibility)
        {
            NativeBimAccess.IfcNode node = Node(idDoc, ifcFilePath, idNode);
            if (node == null)
                return false;
            visibility = node.Visible;
            return true;
        }

        public void SetNodesVisibility(McObjectId idDoc, string ifcFilePath, ICollection<Guid> idNodes, bool visibility)
        {
            NativeBimAccess.IfcFile file = NativeBimAccess.Find(idDoc, ifcFilePath);
            if (file != null)
                foreach (NativeBimAccess.IfcNode node in file.Nodes.Where(n => idNodes.Contains(n.Id)))
                {
                    node.Visible = visibility;
                    NoteVisibility(node.Id, node.Handle, visibility);
                }
        }

        /// <summary>Selects the objects of the document with these handles; clear drops the selection first.</summary>
        public void SelectObjects(McObjectId idDoc, ICollection<long> handles, bool clear)
        {
            List<McObjectId> ids = handles.Select(h => McObjectId.FromHandle(h, idDoc)).Where(id => !id.IsNull).ToList();
            if (!clear)
                ids.InsertRange(0, McObjectManager.SelectionSet.CurrentSelection);
            McObjectManager.SelectionSet.SetSelection(ids.Distinct());
        }

        /// <summary>Erases the objects of the document with these handles.</summary>
        public void EraseObjects(McObjectId idDoc, ICollection<long> handles)
        {
            foreach (long handle in handles)
            {
                McObjectId id = McObjectId.FromHandle(handle, idDoc);
                if (!id.IsNull && McObjectManager.Erase(id))
                    s_commandErased.Add(handle);
            }
        }

        /// <summary>The bounds of the object with this handle; null where the document has none.</summary>
        public BoundBlock GetIfcObjectBound(McObjectId idDoc, long handle)
        {
            McObjectId id = McObjectId.FromHandle(handle, idDoc);
            McDbEntity entity = id.IsNull ? null : id.GetObjectOfType<McDbEntity>();
            return entity == null ? null : entity.BoundingBox;
        }

        /// <summary>
        /// The drawing object of the file's IfcProject node; null where it has none (the engine
        /// makes no drawing objects from IFC, so its nodes have none).
        /// </summary>
        public McEntity GetIfcProjectEntity(McObjectId idDoc, string ifcFilePath)
        {
            NativeBimAccess.IfcFile file = NativeBimAccess.Find(idDoc, ifcFilePath);
            NativeBimAccess.IfcNode project = file == null ? null : file.Nodes.FirstOrDefault(n => n.Type == "IFCPROJECT");
            return project == null || project.Handle == 0 ? null : McObjectId.FromHandle(project.Handle, idDoc).GetObjectOfType<McEntity>();
        }

        /// <summary>
        /// Checks the model of a model script against the rules of a rules script and gives the
        /// JSON report; empty where the host has no check tool.
        /// </summary>
        public string CheckModel(string modelScript, string rulesScript)
        {
            string report;
            return NativeModelCheck.CheckModel(modelScript, rulesScript, out report) ? report : string.Empty;
        }

        /// <summary>The JSON template of the checking rules that the check tool offers; empty where there is none.</summary>
        public string GetIfcCheckingRulesTemplate()
        {
            return NativeModelCheck.RulesTemplate ?? string.Empty;
        }

        private static NativeBimAccess.IfcNode Node(McObjectId idDoc, string ifcFilePath, Guid idNode)
        {
            NativeBimAccess.IfcFile file = NativeBimAccess.Find(idDoc, ifcFilePath);
            return file == null ? null : file.Nodes.FirstOrDefault(n => n.Id == idNode);
        }
    }
}
