/*
 * Cuts a part with another solid. The cutting entity's body, optionally grown or shrunk by Offset,
 * is subtracted from the part's body, and the removed piece can be returned as a fragment. Edit
 * drives setup interactively: it picks the part, attaches the tool if needed, asks for the cutting
 * object and then for an offset. The cutting object id feeds a reactor, so a change marks the tool
 * modified and erasure removes the tool from its parent; GetDependsOn exposes the same id. Offset
 * is also a dynamic property, and the data persists through stream read/write, which accepts two
 * formats, and through McSerializationInfo.
 */
using System;
using System.Collections.Generic;
using Pelvira;
using Pelvira.Runtime;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Pelvira.Mc3D;
using McKM;
using McKM.Resources;
using static Pelvira.HResultExtensions;

namespace McKM
{
    public class Km3dCuttingByPart : Km3dCuttingTool
    {
        /// <summary>
        /// Name matched by GetProperty and SetPropertyValue; GetProperty also adds the caller's
        /// prefix to it when building the property.
        /// </summary>
        public const string OffsetPropertyName = "Offset";

        private McObjectId _cuttingObjectId = McObjectId.Null;
        /// <summary>
        /// Signed offset applied to the cutting body before subtracting; a value KmUtil.Equ treats
        /// as zero skips the Offset call.
        /// </summary>
        private double _rOffset = 0;

        /// <summary>
        /// Исходный объект, относительно которого выполняется резка. 
        /// </summary>
        public McObjectId CuttingObjectId
        {
            get
            {
                return _cuttingObjectId;
            }
            set
            {
                if (_cuttingObjectId != value)
                {
                    TryModify(true);
                    _cuttingObjectId = value;
                    UpdateReactors();
                }
            }
        }
        /// <summary>
        /// Тип режущего инструмента.
        /// </summary>
        public override CutType CuttingType
        {
            get
            {
                return CutType.ByPart;
            }
        }
        /// <summary>
        /// Величина смещения от детали. 
        /// Может принимать отрицательные значения требуемые для "смежных" деталей.
        /// </summary>
        public double Offset
        {
            get
            {
                return _rOffset;
            }
            set
            {
                // Exact comparison: any different double marks the tool modified before it is
                // stored.
                if (_rOffset != value)
                {
                    TryModify(true);
                    _rOffset = value;
                }
            }
        }
        /// <summary>
        /// Null when ObjectToCut is not an McEntity; Edit uses it to update the part after each
        /// change.
        /// </summary>
        private McDbEntity DbEntityToCut { get { return (ObjectToCut as McEntity)?.DbEntity; } }

        public override hresult write(McStream stream)
        {
            // Always writes major 3 with the id and then Offset as a plain double, which read3
            // consumes.
            base.write(stream);
            // Сливаем инструмент
            stream.WriteVersionBlockStart(3, 0);
            stream.PutId(_cuttingObjectId);
            stream.PutDouble(Offset);
            stream.WriteVersionBlockEnd();
            return hresult.s_Ok;
        }

        // Вычитывает данные. 
        // При ошибке - возвращает код ошибки (меньше 0). Либо  hresult.s_Ok либо hresult.s_False
        public override hresult read(McStream stream)
        {
            hresult hr = base.read(stream);
            if (hr.IsFailure()) return hr;
            short iMajor, iMinor;
            if (!stream.ReadVersionBlockStart(out iMajor, out iMinor)) return hresult.e_Fail;

            // Major 2 stores the offset inside an expression container and major 3 as a raw
            // double; any other major closes the block unread and returns s_False.
            if (iMajor == 2)
                hr = read2(stream, iMinor);
            else if (iMajor == 3)
                hr = read3(stream, iMinor);
            else if (!stream.ReadVersionBlockEnd()) return hresult.e_Fail;
            else hr = hresult.s_False;

            return hr;
        }

        // Чтение версии 2.0.* 
        hresult read2(McStream stream, short iMinor)
        {
            //с версии 0.8 используется
            _cuttingObjectId = McObjectId.Null;
            // Both fields are cleared before reading, so a failure does not leave the previous id
            // or offset; read3 does the same.
            _rOffset = 0;
            if (!stream.GetId(ref _cuttingObjectId))
                return hresult.e_Fail;

            // Инструмент
            var offsPropCont = new KmExpressionPropertyContainer();
            // Only the container's RealValue is kept; the container itself is discarded when the
            // method returns.
            var hr = hresult.s_Ok;
            if ((hr = offsPropCont.read(stream)).IsFailure()) return hr;
            _rOffset = offsPropCont.RealValue;
            //
            if (!stream.ReadVersionBlockEnd()) return hresult.e_Fail;
            return hresult.s_Ok;
        }

        // Чтение версии 2.1.*
        hresult read3(McStream stream, short iMinor)
        {
            //начиная с версии 2.1 выражения хранятся в контейнерах
            _cuttingObjectId = McObjectId.Null;
            _rOffset = 0;
            if (!stream.GetId(ref _cuttingObjectId))
                return hresult.e_Fail;
            // Инструмент
            if (!stream.GetDouble(out _rOffset)) return hresult.e_Fail;
            if (!stream.ReadVersionBlockEnd()) return hresult.e_Fail;
            return hresult.s_Ok;
        }

        public override bool Cut(SolidBody solidBody, SolidBody cuttedFragment)
        {
            // Returns false without touching solidBody for an empty body, a part that is not an
            // McEntity, an unresolved cutting entity, or one that yields no body.
            if (solidBody == null || solidBody.IsEmpty)
                return false;

            if (!(ObjectToCut is McEntity bodyToCut))
                return false;

            var cuttingEntity = CuttingObjectId.GetObjectOfType<McEntity>();
            if (cuttingEntity == null)
                return false;

            SolidBody cuttingBody = GetCuttingSolidBody(cuttingEntity);
            if (cuttingBody == null) return false;

            // клонируем чтобы при изменениях не потерять оригинал
            cuttingBody = solidBody.HasHistory ?
                cuttingBody.Clone() as SolidBody :
                cuttingBody.CloneAndPurgeHistory();
            if (cuttingBody == null)
                return false;

            // The offset feature is tagged with this tool's ID.
            if (!KmUtil.Equ(Offset, 0))
            {
                cuttingBody.NextFeatureID = ID;
                cuttingBody.Offset(Offset);
            }

            // A GetECS failure on either entity aborts the cut.
            Matrix3d ecs = Matrix3d.Identity;
            if (!cuttingEntity.GetECS(out ecs))
                return false;
            // cuttedEntityEcsInv receives the part's ECS exactly as GetECS returns it, so its
            // Inverse() maps world coordinates into the part's local frame.
            Matrix3d cuttedEntityEcsInv = Matrix3d.Identity;
            if (!bodyToCut.GetECS(out cuttedEntityEcsInv))
                return false;

            //!!!смещаем в ECS объекта-детали, т.к. покомпонентное хранение объектов группы 
            //!!!с приватными ECS в 3D пространстве подход к созданию глобального ECS для группы далеко не лучший 
            //!!!в подавляющем большинстве случаев - можно смелно фиксировать ECS объекта-детали и не выполнять никаких преобразований
   
            Matrix3d mtr = solidBody.HasHistory ?
                ecs.PreMultiplyBy(cuttedEntityEcsInv.Inverse()) :
                cuttedEntityEcsInv.Inverse();

            // With history, mtr is the part's inverse ECS times the cutting entity's ECS, which
            // carries the cutting body from its own local frame into the part's. Without history
            // only the world-to-part step is applied, treating the cutting body as already in
            // world coordinates.
            cuttingBody.TransformBy(mtr);

            // предварительно отрезаем для получения отрезанной части
            if (cuttedFragment != null)
            {
                // The fragment is a copy of the still uncut body intersected with the cutting
                // body, taken before the cut changes solidBody, then moved by the part's ECS out
                // of its local frame.
                cuttedFragment.Clear();
                cuttedFragment.AppendModelFrom(solidBody);
                cuttedFragment.BooleanOperation(cuttingBody, PartFeatureOperation.Intersect);
                cuttedFragment.TransformBy(cuttedEntityEcsInv);
            }
            solidBody.NextFeatureID = ID; // обязательно - этот ИД будет у фичи где будет первый raw боди из cuttingBody
            // The Boolean cut's result is the method's result.
            return solidBody.BooleanOperation(cuttingBody, PartFeatureOperation.Cut);
        }

        public override bool Edit()
        {
            // выбираем объект относительно которого заявлена резка
            McObjectId objectToCutId;
            // Only KmObjectInstance and KmPlateInstance objects can be chosen as the part; a
            // failed pick returns false.
            if (!GetObjectToCutId(new List<Guid>
                 {
                     KmObjectInstance.TypeID,
                     KmPlateInstance.TypeID
                 },
                out objectToCutId))
                return false;

            // A tool without a parent is attached to the chosen part here, so that DbEntityToCut
            // can resolve.
            if (Parent == null)
            {
                if (!AddToObject(objectToCutId))
                    return false;
            }
            var cutObject = DbEntityToCut;
            if (cutObject == null)
                return false;
            McObjectId cuttingObjectId = McObjectId.Null;
            McObject cuttingObject;
            // Repeats the prompt until the pick implements I3dQueryable. A HistoryItem is swapped
            // for its host solid, so the solid's id is stored, and an empty pick ends Edit with
            // false.
            do
            {
                cuttingObjectId = McObjectManager.SelectObject(
                    Cutting3dStrings.Cut_SelectCuttingObject_Prompt);
                if (cuttingObjectId.IsNull)
                    return false;
                cuttingObject = cuttingObjectId.GetObject();
                if (cuttingObject is HistoryItem histItem)
                {
                    cuttingObjectId = histItem.HostSolidID;
                    cuttingObject = histItem.HostSolid;
                }
            } while (!(cuttingObject is I3dQueryable));

            // The setter marks the tool modified and registers the reactor before the part is
            // updated.
            CuttingObjectId = cuttingObjectId;
            cutObject.Update();
            using (InputJig jig = new InputJig())
            {
                jig.For3d = true;

                // The prompt shows the current offset. Cancel returns false, Normal stores the
                // entered distance, and any other result keeps the old offset and still returns
                // true.
                InputResult result = jig.GetDistance(
                Cutting3dStrings.Cut_SpecifyOffsetFromPart_Prompt + "(" + Offset.ToString() + ")");

                if (result.Result == InputResult.ResultCode.Cancel)
                    return false;

                if (result.Result == InputResult.ResultCode.Normal)
                {
                    Offset = result.Value;
                    cutObject.Update();
                }
            }

            return true;
        }
        
        public override void GetDependsOn(ref List<McObjectId> dependsOnList)
        {
            // Adds the cutting object once, creating the list if the caller passed null; nothing
            // is added without a cutting object.
            if (!_cuttingObjectId.IsNull)
            {
                if (dependsOnList == null)
                    dependsOnList = new List<McObjectId>();
                if (!dependsOnList.Contains(_cuttingObjectId))
                    dependsOnList.Add(_cuttingObjectId);
            }
        }

        public override McDynamicProperty GetProperty(
    string propertySystemName,
    string propertySystemNamePrefix,
    string proptyCategory)
        {
            // Returns null for an empty name, a tool with no object to cut, or any name other than
            // Offset.
            if (string.IsNullOrEmpty(propertySystemName))
                return null;

            var objectToCut = ObjectToCut;
            if (objectToCut == null)
                return null;

            KmProp prop = null;
            if (propertySystemName == Km3dCuttingByPart.OffsetPropertyName)
            {
                prop = new KmProp(objectToCut,
                    propertySystemNamePrefix + Km3dCuttingByPart.OffsetPropertyName,
                    Cutting3dStrings.Cut_Offset_PropertyName,
                    Offset);
            }

            if (prop != null)
            {
                prop.SetCategory(proptyCategory);
                prop.SetReadOnly(-1);
            }
            return prop;
        }

        public override int GetProperties(string propertySystemNamePrefix, string proptyCategory, List<McDynamicProperty> propertyList)
        {
            if (propertyList == null)
                return 0;
            // Returns how many properties were appended, 0 or 1, since Offset is the only one
            // offered.
            var prevCount = propertyList.Count;

            McDynamicProperty prop = GetProperty(
                Km3dCuttingByPart.OffsetPropertyName, propertySystemNamePrefix, proptyCategory);
            if (prop != null)
                propertyList.Add(prop);
            return propertyList.Count - prevCount;
        }

        public override bool SetPropertyValue(string propertySystemName, object value, ref object storedValue)
        {
            if (propertySystemName == Km3dCuttingByPart.OffsetPropertyName)
            {
                double d;
                // Returns false when the value does not convert to a double or equals the current
                // offset, so storedValue is written only on a real change.
                if (KmUtil.ObjectToDouble(value, out d) && Offset != d)
                {
                    Offset = d;
                    storedValue = d; // переопределяется событием
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Обработка реакторов исходного объекта "резания" и относительного объекта режущего
        /// </summary>
        /// <param name="dbObject"></param>
        /// <param name="erased"></param>
        public override void OnReactor(McDbObject dbObject, bool erased)
        {
            // от исходного объекта
            if (dbObject != null && dbObject.ID == _cuttingObjectId)
            {
                // Erasure of the cutting object removes this tool from its parent by ID; any other
                // change only marks the tool modified.
                if (erased)
                    Parent?.RemoveCuttingTool(ID);
                else
                    TryModify(true);
            }
        }

        protected override void OnParentChanged()
        {
            UpdateReactors();
        }

        /// <summary>
        /// Поиск и получение логического объекта резания в компоненте
        /// </summary>
        /// <param name="obj">Объект, относительно которого выполняется резка, если установлен в null, то берется
        /// исходный объект резания</param>
        /// <returns></returns>
        private SolidBody GetCuttingSolidBody(McObject obj)
        {

            // в 3D может быть 3D объект
            if (obj == null)
                obj = CuttingObjectId.GetObject();

            // When obj is null the stored CuttingObjectId is resolved instead, and a null result
            // gives no body.
            if (obj == null)
                return null;
            SolidBody cuttingBody = null;
            // Km objects supply their body through GetSolidBody(true), a HistoryItem contributes
            // its host solid's body, and any other object yields null.
            if (obj is IKmObjectWithSolidBody mcKmObject)
            {
                cuttingBody = mcKmObject.GetSolidBody(true);
            }
            else if (obj is HistoryItem histItem) // либо в 3D относительно 3D объекта-детали
            {
                var hostSolid = histItem.HostSolid;
                if (hostSolid != null)
                    cuttingBody = hostSolid.GetSolidBody();
            }

            return cuttingBody;
        }

        /// <summary>
        /// Обновление реакторов текущего объекта
        /// </summary>
        private void UpdateReactors()
        {
            if (!_cuttingObjectId.IsNull)
            {
                var objectToCutId = ObjectToCutId;
                if (!objectToCutId.IsNull)
                    _cuttingObjectId.AddReactor(objectToCutId, true);
            }
        }

        /// <summary>
        /// Base class data is restored first under CutToolBase, then Major must be 1. The offset
        /// comes from an expression container and only its RealValue is kept, as in stream major 2.
        /// </summary>
        public override hresult OnMcDeserialization(McSerializationInfo info)
        {
            if (info == null)
                return hresult.e_InvalidArg;
            if (!info.GetObject(
              "CutToolBase",
              this,
              typeof(Km3dCuttingTool)))
                return hresult.e_Fail;
            int iMajor, iMinor;
            if (!info.GetValue("Major", out iMajor))
                return hresult.e_Fail;
            if (!info.GetValue("Minor", out iMinor))
                return hresult.e_Fail;
            if (iMajor != 1)
                return hresult.e_Fail;
            //
            if (!info.GetValue("CuttingObjectId", out _cuttingObjectId))
                return hresult.e_Fail;
            KmExpressionPropertyContainer offsetProp = new KmExpressionPropertyContainer();
            if (!info.GetObject("OffsetExpr", offsetProp, typeof(KmExpressionPropertyContainer)))
                return hresult.e_Fail;
            _rOffset = offsetProp.RealValue;
            //
            return hresult.s_Ok;
        }
    }
}
