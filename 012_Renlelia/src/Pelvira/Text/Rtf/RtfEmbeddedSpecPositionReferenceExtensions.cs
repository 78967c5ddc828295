/*
 * Lets the user pick a position leader in the drawing and turns it into an
 * RtfEmbeddedSpecPositionReference tied to one specification record. The reference records the
 * record id, the specification and leader ids as Guids, the position text and, when enabled, the
 * zone. PickSpecPositionFromDrawing resolves the leader's specification and chooses the record,
 * either directly or through the specification's selection dialog.
 * CreateEmbeddedSpecPositionReference then builds the reference. MakeLeaderVisible later turns the
 * stored leader Guid back into an object id and shows that leader in the active view.
 */
using System;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.Objects;
using Pelvira.Symbols;
using Pelvira.Symbols.Specification;
using Pelvira.Text;

namespace Pelvira.Text.Rtf
{
    /// <summary>
    /// Класс, содержащий методы расширения для <see cref="RtfEmbeddedSpecPositionReference"/>
    /// </summary>
    public static class RtfEmbeddedSpecPositionReferenceExtensions
    {
        /// <summary>
        /// Создание ассоциативной связи со спецификацией путем выбора позиционной выноски на экране.
        /// </summary>
        /// <returns>
        /// Созданный объект или если была нажата кнопка <code>Отмена</code> диалога - <code>NULL</code>.
        /// </returns>
        public static RtfEmbeddedSpecPositionReference PickSpecPositionFromDrawing()
        {
            var _id = McObjectManager.SelectObject(Renlelia.Properties.Resources.SelectSpecPosition_Prompt);

            if (_id.IsNull)
                return null;

            // Only a McSpecLeader is accepted; picking any other object returns null.
            var _specLeader = _id.GetObjectOfType<McSpecLeader>();

            //
            // Проверка идентификатора на соответствие позиции в спецификации
            //
            if (_specLeader == null)
                return null;

            RtfEmbeddedSpecPositionReference result = null;
                       
            McSpecification specification = null;
            SpecRecord specRecord = null;

            // The specification is read only if the leader's spec object resolves to a
            // McSpecificationObject; otherwise result stays null, but the disposal at the end
            // still runs.
            var specObjId = _specLeader.GetSpecObjectID().GetObjectOfType<McSpecificationObject>();

            if (specObjId != null)
                specification = specObjId.getSpecification();

            if (specification != null)
            {
                int itemCount = _specLeader.GetItemCount();
                // A leader with no items yields no reference.
                if (itemCount != 0)
                {
                    // nRef of -1 means no record is chosen yet; selectPosition true means the user
                    // is asked to pick the record in the specification dialog.
                    int nRef = -1;
                    bool selectPosition = true;
                    //
                    // в выноске на позицию ссылка на определённую позицию
                    //
                    if (itemCount == 1)
                    {
                        // With exactly one item, its record id is the candidate; leaders with
                        // several items always go to the dialog.
                        nRef = _specLeader.GetItem(0).iRecordId;
                        if (nRef >= 0)
                        {
                            specRecord = specification.GetRecordRef(nRef);
                            if (specRecord != null)
                            {
                                Object buffer = specRecord.GetFieldCont(3/* SPO_INDEX_NUM */);
                                if (buffer != null)
                                {
                                    int posIndex = (int)buffer;
                                    // A non-negative index in the SPO_INDEX_NUM field
                                    // provisionally makes the dialog unnecessary.
                                    if (posIndex >= 0)
                                    {
                                        selectPosition = false;
                                        // All records sharing this index are scanned; if any has
                                        // an int SPO_SET_NUM above -1, the dialog is shown after
                                        // all. For example, item record 5 with index 2: if no
                                        // index-2 record has a set number, record 5 is used
                                        // directly; if one has set number 0, the user chooses.
                                        foreach (SpecRecord recObj in specification.GetAllRecords())
                                        {
                                            buffer = recObj.GetFieldCont(3/* SPO_INDEX_NUM */);
                                            if ((buffer != null) && ((int)buffer == posIndex))
                                            {
                                                buffer = recObj.GetFieldCont(11 /* SPO_SET_NUM */);

                                                if (buffer != null && buffer is int && ((int) buffer) > -1)
                                                {
                                                    selectPosition = true;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The dialog result replaces nRef; a result of -1 creates no reference.
                    if (selectPosition)
                        nRef = specification.SelectPositionRecord();

                    // Создание ассоциативного параметра
                    if (nRef != -1)
                        result = CreateEmbeddedSpecPositionReference(specification, nRef, _specLeader.ID);
                }
            }

            // The leader, specification and single-item record wrappers are disposed on every path
            // that reaches here, including when no reference was made.
            if (_specLeader != null)
                _specLeader.Dispose();

            if (specification != null)
                specification.Dispose();

            if (specRecord != null)
                specRecord.Dispose();

            return result;
        }

        /// <summary>
        /// Returns null for a missing specification, for record id -1, or when the record cannot be
        /// fetched.
        /// </summary>
        private static RtfEmbeddedSpecPositionReference CreateEmbeddedSpecPositionReference(
            McSpecification specification,
            int positionRecordId,
            McObjectId specLeaderId)
        {
            if (specification == null || positionRecordId == -1)
                return null;

            var _specRecord = specification.GetRecordRef(positionRecordId);

            if (_specRecord == null)
                return null;

            string posNumber = "";

            Object buffer = _specRecord.GetFieldCont(3 /* SPO_INDEX_NUM */);

            // Position stays empty when the SPO_INDEX_NUM field is empty.
            if (buffer != null)
                posNumber = Util.ObjectToString(buffer);

            // Value joins the Pos resource text and the number with a space, e.g. "<Pos> 3";
            // String.Format writes a null posNumber as empty text.
            var _reference = new RtfEmbeddedSpecPositionReference()
            {
                Position = (posNumber != null) ? posNumber : string.Empty,

                RecordId = positionRecordId,
                SpecObjectId = specification.GetSpecObjectID().ToGuid(),
                SpecLeaderId = specLeaderId.ToGuid(),

                Value = String.Format("{0} {1}", Renlelia.Properties.Resources.Pos, posNumber)
            };

            // Read spec zone number
            if (McParamManager.GetBoolParam(7110))
            {
                // When boolean parameter 7110 is set and the SPO_CODE_ZONE field is non-empty, the
                // zone is stored and appended, e.g. "<Pos> 3 (<Zone> A2)".
                buffer = _specRecord.GetFieldCont(2 /* SPO_CODE_ZONE */);

                if (buffer != null)
                {                    
                    string zoneNumber = Util.ObjectToString(buffer);

                    if (!String.IsNullOrEmpty(zoneNumber))
                    {
                        _reference.Zone = zoneNumber;
                        _reference.Value += String.Format(" ({0} {1})", Renlelia.Properties.Resources.Zone, zoneNumber);
                    }
                }
            }

            // The record fetched here is disposed before returning; the specification stays owned
            // by the caller.
            _specRecord.Dispose();

            return _reference;
        }

        /// <summary>
        /// Перейти к позиционной выноске соответствующей встроенному параметру <see cref="RtfEmbeddedSpecPositionReference"/>.
        /// </summary> 
        public static void MakeLeaderVisible(this RtfEmbeddedSpecPositionReference embeddedSpecPositionReference)
        {
            if (embeddedSpecPositionReference == null)
                return;

            // The leader id is rebuilt from the Guid stored at creation.
            var _specLeaderId = new McObjectId(embeddedSpecPositionReference.SpecLeaderId);  

            var document = McDocument.ActiveDocument;

            // Without an active document or view the call does nothing.
            if (document == null)
                return;

            var view = document.ActiveView;

            if (view == null)
                return;
            
            view.MakeObjectVisible(_specLeaderId);
        }
    }
}
