/*
 * Test cutting tool that slices a part with a single plane placed along the part's local Z axis
 * and tilted by two angles. The plane sits at an offset from the part's start, or from its end
 * when AtStart is false. Cut builds a large square on that plane and extrudes it toward the chosen
 * end as a cut. Edit prompts for the offset and both angles and stores them together. The values
 * are saved in a version 2.0 stream block, or read by key from McSerializationInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Pelvira.Mc3D;


namespace McKM
{
    /// <summary>
    /// Тестовый объект резки. 
    /// Срезается под углом плоско
    /// </summary>
    public class Km3dCuttingTest : Km3dCuttingTool
    {
        /// <summary>
        /// Chooses which end the offset is measured from and which way the cut extrudes; true by
        /// default.
        /// </summary>
        private bool m_bCsAtStart = true;

        /// <summary>
        /// Distance of the plane along local Z from the chosen end.
        /// </summary>
        private double m_cutOfs;
        // Угол скоса оси от нормали
        private double m_axisTaperAng;
        // Угол поворота направления крена от оси X против часовой с.к. справа 
        private double m_taperDirRotAng;

        public bool AtStart
        {
            get
            {
                return m_bCsAtStart;
            }
            set
            {
                if (m_bCsAtStart != value)
                {
                    TryModify(true);
                    m_bCsAtStart = value;
                }
            }
        }
        public override CutType CuttingType
        {
            get
            {
                return CutType.Test;
            }
        }

        // Записывает данные. Вообще все методы In/Out реализовать необходимо.
        public override hresult write(McStream stream)
        {
            // Block 2.0 order is AtStart, offset, taper, direction; read expects the same order.
            base.write(stream);
            stream.WriteVersionBlockStart(2, 0);
            stream.PutBool(m_bCsAtStart);
            stream.PutDouble(m_cutOfs);
            stream.PutDouble(m_axisTaperAng);
            stream.PutDouble(m_taperDirRotAng);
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
            if (iMajor != 2) return hresult.e_Fail;

            // Fields are reset only after the version check, so a failed read leaves these values;
            // AtStart resets to false here, unlike its initializer.
            m_bCsAtStart = false;
            m_cutOfs = 0.0;
            m_axisTaperAng = 0.0;
            m_taperDirRotAng = 0.0;

            if (!stream.GetBool(out m_bCsAtStart)) return hresult.e_Fail;

            if (!stream.GetDouble(out m_cutOfs)) return hresult.e_Fail;

            if (!stream.GetDouble(out m_axisTaperAng)) return hresult.e_Fail;

            if (!stream.GetDouble(out m_taperDirRotAng)) return hresult.e_Fail;

            if (!stream.ReadVersionBlockEnd()) return hresult.e_Fail;

            return hresult.s_Ok;
        }

        // Непосредственно вырезание
        // ParentBody - исходное тело
        // cuttedFragment - !=null  - требуется вернуть отстеч
        // возвращать false лучше только если в объекте resize еще нет или объект не найден
        public override bool Cut(SolidBody ParentBody, SolidBody cuttedFragment)
        {
            if (ParentBody == null || ParentBody.IsEmpty)
                return false;

            KmObjectInstance objInst = ObjectToCut as KmObjectInstance;
            if (objInst == null)
                return false;

            var bBox = objInst.DbEntity.BoundingBox;
            if (bBox == null || !bBox.IsValid)
                return false;

            // Example: a 1000-long instance with offset 50 puts the plane at z = 50 when cutting
            // at the start, and at z = 950 when cutting at the end.
            var objLng = (m_bCsAtStart) ? (m_cutOfs) : (objInst.GetLengthOfThisInstance(false) - m_cutOfs);
            // Half-size of the square and extrusion length; dividing by the cosine keeps the
            // tilted square wide enough. A diagonal of 100 gives 100 at taper 0, 200 at 60°, and
            // about 5730 at the 89° limit that Edit allows.
            var extr = bBox.Diagonal.Length / Math.Cos(m_axisTaperAng);

            Polyline3d profile = new Polyline3d();
            profile.Vertices.AddVertex(new Point3d(-extr, -extr, objLng));
            profile.Vertices.AddVertex(new Point3d(extr, -extr, objLng));
            profile.Vertices.AddVertex(new Point3d(extr, extr, objLng));
            profile.Vertices.AddVertex(new Point3d(-extr, extr, objLng));
            profile.SetClosed(true);

            // The tilt axis is X turned by m_taperDirRotAng about Z, and the square rotates about
            // it through the point where the plane meets the Z axis, so that point stays at z =
            // objLng.
            Vector3d dirVec = Vector3d.XAxis;
            dirVec = dirVec.RotateBy(m_taperDirRotAng, Vector3d.ZAxis);
            Matrix3d rot = Matrix3d.Rotation(m_axisTaperAng, dirVec, new Point3d(0.0, 0.0, objLng));
            profile.TransformBy(rot);

            //Массив контуров из которых формируем тело вычитания
            var contours = new List<EntityGeometry>();
            contours.Add(new EntityGeometry(profile));


            //Вычисляем длину выдавливания - на случай непредвиденного взаимодействия...
            var len = extr;

            // At the start the material between the plane and -Z is removed, otherwise the
            // material toward +Z; the extrusion runs extr units.
            ParentBody.Extrude(contours, (m_bCsAtStart) ? (-Vector3d.ZAxis) : (Vector3d.ZAxis), len, BoolOperType.kCut);

            return true;
        }

        // Редактирование (возврат false - typePropStatus.Skip, без обновления, true - status.Ok )
        public override bool Edit()
        {
            // Requires a parent. Values are stored only after all three prompts succeed, and
            // AtStart is not changed here.
            if (m_Parent == null)
                return false;

            InputJig jig = new InputJig();
            InputResult result = null;
            result = jig.GetDistance("Specify cutting offset distance <0.0>");
            if (result == null || result.Result == InputResult.ResultCode.Cancel)
                return false;
            double ofs = result.Value;

            result = jig.GetAngle("Specify axis taper angle (degrees), range: -89..+89 <0.0>");
            if (result == null || result.Result == InputResult.ResultCode.Cancel)
                return false;
            // A taper beyond ±89° (π/2 − π/180 radians) rejects the whole edit, which keeps the
            // cosine in Cut away from zero.
            if (Math.Abs(result.Value) > (Math.PI / 2 - Math.PI / 180))
                return false;
            var axisTaper = result.Value;

            result = jig.GetAngle("Specify taper axis angle from X around Z, range: 0..360 <0.0>");
            if (result == null || result.Result == InputResult.ResultCode.Cancel)
                return false;
            // The direction must lie in 0..2π radians, otherwise the edit is rejected.
            if (result.Value < 0.0 || result.Value > (2 * Math.PI))
                return false;
            var dirTaper = result.Value;

            TryModify(true);
            m_cutOfs = ofs;
            m_axisTaperAng = axisTaper;
            m_taperDirRotAng = dirTaper;
            return true;
        }


        // Вызывается из статического DeserializationCallBack.
        // Можно использовать методы McSerializationInfo для хранения полей класса
        // Но ОБЯЗАТЕЛЬНО!!! Сначала для себя
        public override hresult OnMcDeserialization(McSerializationInfo info)
        {
            // Base data under CutToolBase must come first; then Major must be 1, and the four
            // fields are read by key.
            if (info == null) return hresult.e_InvalidArg;

            // "Родительские" данные
            if (!info.GetObject(
              "CutToolBase",
              this,
              typeof(Km3dCuttingTool)))
                return hresult.e_Fail;
            //

            int iMajor, iMinor;
            if (!info.GetValue("Major", out iMajor))
                return hresult.e_Fail;
            if (!info.GetValue("Minor", out iMinor))
                return hresult.e_Fail;

            //Проверка на корректность (старшая>1.5) это уже не несовместимость, а по сути новый объект
            if (iMajor != 1)
                return hresult.e_Fail;

            if (!info.GetValue("Start", out m_bCsAtStart))
                return hresult.e_Fail;

            if (!info.GetValue("Ofs", out m_cutOfs))
                return hresult.e_Fail;

            if (!info.GetValue("Taper", out m_axisTaperAng))
                return hresult.e_Fail;
            if (!info.GetValue("DirRot", out m_taperDirRotAng))
                return hresult.e_Fail;

            return hresult.s_Ok;
        }
    }
}
