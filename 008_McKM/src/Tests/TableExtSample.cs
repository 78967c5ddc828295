/*
 * Shows two sample custom entities. McTableExt wraps a native table through the native-extension
 * base, saves its own version block around the base data, refuses placement once it belongs to a
 * document and exposes the wrapped object as a table. Its test_tableExt command builds a one-cell
 * table, writes it to a new stream, rewinds it, loads it into a fresh wrapper while the
 * extension's onRead method is locked and places the wrapper. TClass3 is a bare custom object
 * whose serialization hooks reject only a null info.
 */
using System;
using System.Linq;
using System.Windows;

using Pelvira;
using Pelvira.Runtime;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;

using Pelvira.CustomObjectBase;

using System.Runtime.InteropServices;
using Pelvira.Symbols.Tables;
using Pelvira.Objects;

namespace McKM.Tests
{
    // Пример пользовательского объекта, расширяющего таблицы

    //-------------------------------------
    // Пример создания класса, обладающего всеми возможностями для сериализации, копирования и преобразования
    //
    //-------------------------------------------------------------------------------------------------------
    [CustomEntity("{12345678-0000-EEEE-2222-70AB12DEB556}", "TableExtSample",
        "TableExtSample")]
    public class McTableExt : McCustomNativeBase
    {
        //-------------------------------------------------------------------------------------------------------------
        // Конструкторы
        //-------------------------------------------------------------------------------------------------------------
        private McTableExt()
            : base(McTable.TypeID)
        {
            // Without flags this path passes None; both constructors end in the same onCreate so
            // setup lives in one place.
            onCreate(CreateObjectFlags.None);
        }
        public McTableExt(CreateObjectFlags flags)
            : base(McTable.TypeID)
        {
            onCreate(flags);
        }
        // Пример обработки флагов создания примитива при создании экземпляра
        private void onCreate(CreateObjectFlags flags)
        {
        }

        /// <summary>
        /// Calls the base TryModify with mask 0 and reports true whatever happens.
        /// </summary>
        public bool TryModify()
        {
            TryModify(0);
            return true;
        }
        // сериализация
        public override hresult write(McStream stream)
        {
            if (stream == null) return hresult.e_InvalidArg;

            // данные

            stream.PutVersion(1, 0);                 // версия примитива
            // Base data sits inside the version block opened by PutVersion and closed just after,
            // so read must consume version, base data and end marker in the same nesting.
            base.write(stream);   // данные базового примитива
            stream.WriteVersionBlockEnd();           // конец блока версии примитива

            // конец сериализации

            return hresult.s_Ok;
        }
        // десериализация
        public override hresult read(McStream stream)
        {
            if (stream == null)
                return hresult.e_InvalidArg;

            short mj, mn;

            // читаем данные
            // версия класса

            if (!stream.GetVersion(out mj, out mn))
                return hresult.e_Fail;

            // Major version 1 only; the minor value is read and ignored.
            if (mj != 1)
                return hresult.e_Fail;

            if (base.read(stream).IsFailure())   // данные базового примитива
                return hresult.e_Fail;

            if (!stream.ReadVersionBlockEnd())
                return hresult.e_Fail;         // объект не может быть считан

            return hresult.s_Ok;
        }
        //-----------------------------------------------------------------------------------------------
        // С помощью этого метода можно предотвратить добавление примитива в базу данных
        // по команде команде ".PLACE"

        public override hresult PlaceObject()
        {
            // Once the entity has a document ID, placement returns s_False and does nothing, so a
            // second call cannot add it twice.
            if (!this.DbEntity.DocumentID.IsNull)
                return hresult.s_False;

            return base.PlaceObject(PlaceFlags.None);
        }
        /// <summary>
        /// Collects the grip points of the wrapped native object into info and returns true.
        /// </summary>
        public override bool GetGripPoints(GripPointsInfo info)
        {
            m_NativeExtEnt.GetGripPoints(info);
            McTable table = m_NativeExtEnt.Cast<McTable>();
            BoundBlock bblock = this.DbEntity.BoundingBox;
            Point3d LBottom = new Point3d(bblock.MinPoint.X - (bblock.MaxPoint.Y - bblock.MinPoint.Y) / 10, bblock.MinPoint.Y, bblock.MinPoint.Z);
            Point3d RBottom = Point3d.Origin;
            return true;
        }
        // работа с таблицами в пространстве данных
        public McTable Table { get { return m_NativeExtEnt.Cast<McTable>(); } }
        private hresult read_ext_table(McStream s)
        {
            hresult res = hresult.e_Fail;
            // If the lock on onRead is not granted nothing is read and e_Fail is returned; an
            // exception from the table's read also becomes e_Fail.
            if (m_NativeExtEnt.LockMethodInExtention("onRead"))
                try
                {
                    res = this.Table.read(s);
                }
                catch
                {
                    res = hresult.e_Fail;
                }
                finally
                {
                    // Released in finally, whether the read succeeded or threw, so a later read
                    // can take the lock again.
                    m_NativeExtEnt.UnlockMethodInExtention("onRead");
                }

            return res;
        }
        //-------------------------------------------------------------------------------------------------------------
        //
        // Работа с таблицей (команда : test_tableExt)
        //
        //-------------------------------------------------------------------------------------------------------------
        [CommandMethod("test_tableExt", CommandFlags.NoCheck | CommandFlags.NoPrefix)]
        public static void cmd_WeldSpec()
        {
            // The parameterless constructor is private, so it can be called only from inside the
            // class, as here.
            McTableExt table = new McTableExt();
            McTable sym_table = new McTable();
            // One column and one row give a single cell at (0, 0) for the text.
            sym_table.SetColCount(1);
            sym_table.SetRowCountAbs(1);
            sym_table.SetCellText(0, 0, "AAA");
            McStream s = new McStream();
            sym_table.write(s);
            // Rewinds after writing so read_ext_table starts at the beginning of the table data.
            s.SeekStart();
            table.read_ext_table(s);
            table.PlaceObject();
        }
    }
    /// <summary>
    /// Custom object registered under its own type GUID with no stored data; its constructors route
    /// flags to an empty onCreate.
    /// </summary>
    [CustomEntity("{3310A23F-2222-3333-4444-2F74609F0868}", "KmTest_TClass3",
        "KmTest_TClass3")]
    public class TClass3 : McCustomBase, IMcSerializable
    {
        //-------------------------------------------------------------------------------------------------------------
        // Конструкторы
        //-------------------------------------------------------------------------------------------------------------
        public TClass3()
        {
            onCreate(CreateObjectFlags.None);
        }
        public TClass3(CreateObjectFlags flags)
        {
            onCreate(flags);
        }

        // Пример обработки флагов создания примитива при создании экземпляра
        private void onCreate(CreateObjectFlags flags)
        {
        }

        /// <summary>Идентификатор типа</summary>
        public static Guid TypeID { get { return McCustomBase.GetTypeID(typeof(TClass3)); } }

        //-------------------------------------------------------------------------------------------------------------
        // Код для сериализации
        //-------------------------------------------------------------------------------------------------------------

        /// <summary>Десериализация</summary>
        /// <param name="info">информация о сериализованном контексте</param>
        public override hresult OnMcDeserialization(McSerializationInfo info)
        {
            // Both serialization hooks reject only a null info with e_InvalidArg and otherwise
            // store and restore nothing.
            if (info == null) return hresult.e_InvalidArg;

            return hresult.s_Ok;
        }
        /// <summary>Сериализация</summary>
        /// <param name="info">информация о сериализованном контексте</param>
        public override hresult OnMcSerialization(McSerializationInfo info)
        {
            if (info == null) return hresult.e_InvalidArg;

            return hresult.s_Ok;
        }
        /// <summary>Преобразование системы координат</summary>
        /// <param name="tfm">матрица преобразования</param>
        public override void OnTransform(Matrix3d tfm)
        {
        }
    }    // класс тестового объекта №3
}
