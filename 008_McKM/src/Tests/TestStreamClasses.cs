using System;
using Pelvira;
using Pelvira.Runtime;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

namespace McKM.Tests
{
    // The test objects of the in-host commands TestStreamInOut (TClass1 refers to a TClass2; both
    // are cloned as a group and must read back what they wrote, the clone of the first referring
    // to the clone of the second) and stTest 14 (twelve TClassConvFE). Written from those commands.

    /// <summary>A test object that writes its data in a version block closed by its class's name, and tells whether it read all back.</summary>
    public abstract class TStreamTestObject : McCustomBase
    {
        private bool m_bReadOk = true;

        /// <summary>Whether the object read back all that it wrote.</summary>
        public bool IsOk() { return m_bReadOk; }

        protected abstract void WriteData(McStream s);

        protected abstract bool ReadData(McStream s);

        public override bool SupportMcStreamSerialization() { return true; }

        public override hresult write(McStream s)
        {
            s.WriteVersionBlockStart(1, 0);
            WriteData(s);
            s.PutString(GetType().Name);
            s.WriteVersionBlockEnd();
            return hresult.s_Ok;
        }

        public override hresult read(McStream s)
        {
            if (!s.ReadVersionBlockStart(out short mainVer, out short _) || mainVer != 1)
                return hresult.e_Fail;
            m_bReadOk = ReadData(s) & s.GetString(out string mark) && mark == GetType().Name;
            s.ReadVersionBlockEnd();
            return m_bReadOk ? hresult.s_Ok : hresult.e_Fail;
        }
    }

    /// <summary>A test object that refers to a TClass2 and is placed by its transform.</summary>
    [CustomEntity("{3310A23F-0000-1111-2222-2F74609F0868}", "KmTest_TClass1", "KmTest_TClass1")]
    public class TClass1 : TStreamTestObject
    {
        private McObjectId m_idRefObj = McObjectId.Null;
        private Matrix3d m_tfm = Matrix3d.Identity;

        public TClass1() { }
        public TClass1(CreateObjectFlags flags) { }

        public static Guid TypeID { get { return GetTypeID(typeof(TClass1)); } }

        /// <summary>Refers the object to a TClass2.</summary>
        public bool SetRefObj(TClass2 obj)
        {
            if (obj == null)
                return false;
            TryModify();
            m_idRefObj = obj.ID;
            return true;
        }

        public McObjectId GetRefObjID() { return m_idRefObj; }

        public override void OnDraw(GeometryBuilder dc)
        {
            dc.Clear();
            dc.DrawCircle(Point3d.Origin.TransformBy(m_tfm), 1.0);
        }

        public override void OnTransform(Matrix3d tfm)
        {
            TryModify();
            m_tfm = m_tfm.PreMultiplyBy(tfm);
        }

        protected override void WriteData(McStream s)
        {
            s.PutId(m_idRefObj);
            s.PutMatrix(m_tfm);
        }

        protected override bool ReadData(McStream s)
        {
            return s.GetId(ref m_idRefObj) & s.GetMatrix(ref m_tfm);
        }
    }

    /// <summary>A test object that TClass1 refers to: a line from a point it is moved with.</summary>
    [CustomEntity("{3310A23F-1111-2222-3333-2F74609F0868}", "KmTest_TClass2", "KmTest_TClass2")]
    public class TClass2 : TStreamTestObject
    {
        private Point3d m_point = Point3d.Origin;

        public TClass2() { }
        public TClass2(CreateObjectFlags flags) { }

        public static Guid TypeID { get { return GetTypeID(typeof(TClass2)); } }

        public override void OnDraw(GeometryBuilder dc)
        {
            dc.Clear();
            dc.DrawLine(m_point, m_point + Vector3d.XAxis);
        }

        public override void OnTransform(Matrix3d tfm)
        {
            TryModify();
            m_point = m_point.TransformBy(tfm);
        }

        protected override void WriteData(McStream s)
        {
            s.PutPoint(m_point);
        }

        protected override bool ReadData(McStream s)
        {
            return s.GetPoint(ref m_point);
        }
    }

    /// <summary>A test object of a number (stTest 14 makes them for 1 to 12): a circle of that radius.</summary>
    [CustomEntity("{3310A23F-5555-6666-7777-2F74609F0868}", "KmTest_TClassConvFE", "KmTest_TClassConvFE")]
    public class TClassConvFE : TStreamTestObject
    {
        private int m_number;

        public TClassConvFE() { }
        public TClassConvFE(CreateObjectFlags flags) { }
        public TClassConvFE(int number) { m_number = number; }

        public override void OnDraw(GeometryBuilder dc)
        {
            dc.Clear();
            dc.DrawCircle(Point3d.Origin, m_number);
        }

        protected override void WriteData(McStream s)
        {
            s.PutInt(m_number);
        }

        protected override bool ReadData(McStream s)
        {
            return s.GetInt(out m_number);
        }
    }
}
