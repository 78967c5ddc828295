using System;
using Pelvira;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.AplicationServices;
using System.Collections.Generic;
using Pelvira.Symbols.Specification;
using System.Windows.Forms;

namespace Pelvira.Mc3D
{
    /// <summary>
    /// Конструктив "Перегиб"
    /// </summary>
    public interface ISmJumping : Pelvira.Mc3D.ISmFeature
    {
        /// <summary>
        /// Ребра
        /// </summary>
        System.Collections.Generic.List<Pelvira.McObjectId> EdgeIDs { get; set; }
        /// <summary>
        /// Коэффициент
        /// </summary>
        double Coefficient { get; set; }

        /// <summary>
        /// Переменная длины
        /// </summary>
        Pelvira.McObjectId LengthVarID { get; }
        /// <summary>
        /// Переменная ширины
        /// </summary>
        Pelvira.McObjectId WidthVarID { get; }
        /// <summary>
        /// Переменная смещения
        /// </summary>
        Pelvira.McObjectId ShiftVarID { get; }
        /// <summary>
        /// Переменная радиуса
        /// </summary>
        Pelvira.McObjectId RadiusVarID { get; }

        /// <summary>
        /// Реверс направления
        /// </summary>
        bool IsReversedDirection { get; set; }
        /// <summary>
        /// Тип перегиба
        /// </summary>
        SheetSolidJumpingType JumpingType { get; set; }
        /// <summary>
        /// Объединенные тела
        /// </summary>
        bool UnitedSolids { get; set; }
    }
    /// <summary>
    /// Дополнительные параметры конструктива типа сгиб
    /// </summary>
    public interface ISmOverSegCommon :ISmFeature
    {
        /// <summary>
        /// линия сгиба конструктива
        /// </summary>
        Pelvira.McObjectId ProfileID { get; set; }

        /// <summary>
        /// SheetSolidAngleType дополнительный угол или угол сгиба.
        /// </summary>
        void SetAngleType(SheetSolidAngleType enumElement);

        /// <summary>
        /// вернуть SheetSolidAngleType: дополнительный угол или угол сгиба.
        /// </summary>
        SheetSolidAngleType GetAngleType();
        /// <summary>
        /// переменная угла
        /// </summary>
        Pelvira.McObjectId AngleVarID { get; }
        /// <summary>
        /// коэффициент положения линии сгиба
        /// </summary>
        double Coefficient { get; set; }
        /// <summary>
        /// SheetSolidRadiusType внутренний или внешний радиус
        /// </summary>
        void SetRadiusType(SheetSolidRadiusType enumElement);
        /// <summary>
        /// вернуть SheetSolidRadiusType: внутренний или внешний радиус
        /// </summary>
        SheetSolidRadiusType GetRadiusType();
        /// <summary>
        /// переменная радиуса
        /// </summary>
        Pelvira.McObjectId RadiusVarID { get;}
        /// <summary>
        /// реверс контура
        /// </summary>
        bool IsReversedDirection { get; set; }
        /// <summary>
        /// SheetSolidReleaseType 
        /// </summary>
        SheetSolidReleaseType ReleaseType { get; set; }
        /// <summary>
        /// SheetSolidDisplacementType 
        /// </summary>
        SheetSolidDisplacementType DisplacementType { get; set; }
        /// <summary>
        /// Расчет положения линии сгиба по длине отрезка
        /// </summary>
        bool IsBySegmentLength { get; set; }

        /// <summary>
        /// создавать утолщение в месте сгиба для полного тела детали.
        /// </summary>
        bool IsGapRound { get; set; }
        /// <summary>
        /// глубина утолщения.
        /// </summary>
        double GapDepth { get; set; }
        /// <summary>
        /// ширина утолщения
        /// </summary>
        double GapWidth { get; set; }
    }
    /// <summary>
    /// Конструктив Лист
    /// </summary>
    public interface ISmPlate :Pelvira.Mc3D.ISmFeature
    {
        /// <summary>
        /// Линия угиба
        /// </summary>
        Pelvira.McObjectId ProfileID { get; set; }

        /// <summary>
        /// Переменная для параметра толщина
        /// </summary>
        Pelvira.McObjectId ThicknessVarID { get; }

        /// <summary>
        /// Направление построения листового тела
        /// </summary>
        bool InThickness { get; set; }


    }
    /// <summary>
    /// Интерфейс конструктива "Ребро жесткости"
    /// </summary>
    public interface ISmRib : ISmFeature
    {
        /// <summary>
        /// Ребро конструктива.
        /// </summary>
        Pelvira.McObjectId EdgeID { get; set; }

        /// <summary>
        /// Переменная позиции построения ребра относительно ребра.
        /// </summary>
        Pelvira.McObjectId PositionVarID { get; }

        /// <summary>
        /// Переменная длины 1 ребра
        /// </summary>
        Pelvira.McObjectId Length1VarID { get; }
        /// <summary>
        /// Переменная длины 2 ребра
        /// </summary>
        Pelvira.McObjectId Length2VarID { get; }
        /// <summary>
        /// Переменная угла контура
        /// </summary>
        Pelvira.McObjectId AngleProfileVarID { get; }
        /// <summary>
        /// Переменная глубины профиля.
        /// </summary>
        Pelvira.McObjectId DepthProfileVarID { get; }
        /// <summary>
        /// Переменная глубины прогиба
        /// </summary>
        Pelvira.McObjectId DepthOfDeflectionVarID { get; }
        /// <summary>
        /// Переменная радиуса прогиба равна
        /// </summary>
        Pelvira.McObjectId RadiusOfDeflectionVarID { get; }
        /// <summary>
        /// Переменная толщины ребра
        /// </summary>
        Pelvira.McObjectId ThicknessVarID { get; }
        /// <summary>
        /// Переменная угла ребра жесткости
        /// </summary>
        Pelvira.McObjectId AngleVarID { get; }
       

        /// <summary>
        /// Направление построения ребра
        /// </summary>
        bool IsReversedDirection { get; set; }

        /// <summary>
        /// Запретить выпуклость в ребре жесткости
        /// </summary>
        bool IsAllowRibConvex { get; set; }

        /// <summary>
        /// Запретить вогнутость сбоку ребра жесткости
        /// </summary>
        bool IsAllowSideConcave { get; set; }

        /// <summary>
        /// Запретить прогиб в ребре жесткости
        /// </summary>
        bool IsAllowProfileDeflection { get; set; }

        /// <summary>
        /// Радиус выпуклости в ребре жесткости 
        /// </summary>
        double RadiusRibConvex { get; set; }
        /// <summary>
        /// Радиус вогнутости сбоку ребра жесткости
        /// </summary>
        double RadiusSideConcave { get; set; }

        /// <summary>
        /// Тип построения Ребра жесткости
        /// </summary>
        SheetSolidCreateModeRibType CreateRibType { get; set; }

        
    }
    /// <summary>
    /// Интерфейс конструктива "Линейчатая"
    /// </summary>
    public interface ISmRuledBase : ISmFeature
    {
        /// <summary>
        /// Линия контура первого профиля
        /// </summary>
        McObjectId ProfileID { get; set; }

        /// <summary>
        /// Скалярное произведение: первая- false, вторая- true
        /// </summary>
        bool IsOppositeDirection { get; set; }

        /// <summary>
        /// Расстояние к поверхности
        /// </summary>
        double DistanceSurface { get; set; }

        /// <summary>
        /// Переменная толщины
        /// </summary>
        McObjectId ThicknessVarID { get; }

        /// <summary>
        /// Переменная радиуса
        /// </summary>
        McObjectId RadiusVarID { get; }

        /// <summary>
        /// По нормам направляющей
        /// </summary>
        bool IsGuideByNorm { get; set; }

        /// <summary>
        /// По нормам образующей
        /// </summary>
        bool IsGenerByNorm { get; set; }

        /// <summary>
        /// Запретить выпуклость в углах и прогибы в прямом сегменте
        /// </summary>
        bool IsCylindricBends { get; set; }

        /// <summary>
        /// Сделать автоматическую проверку и исправление векторов нормали
        /// </summary>
        bool IsJoinByVertm { get; set; }

        /// <summary>
        /// Число сегментов\Длина сегмента\Угол сегмента\Высота сегмента
        /// </summary>
        double SegmentValue { get; set; }

        /// <summary>
        /// Способ сегментации контура
        /// </summary>
        SheetSolidRuledSegmentationType SegmentationMethod { get; set; }

        /// <summary>
        /// Коэффициент
        /// </summary>
        double Coefficient { get; set; }

        /// <summary>
        /// Разрешить сегментацию контуров
        /// </summary>
        bool IsAllowSegmentation { get; set; }

        /// <summary>
        /// Развернуть
        /// </summary>
        bool ChangeDirection { get; set; }

        /// <summary>
        /// Тип смещения равномерное\изменение кривизны\пропорционально
        /// </summary>
        SheetSolidGapShiftType GetGapShiftType();

        /// <summary>
        /// Установить тип смещения равномерное\изменение кривизны\пропорционально
        /// </summary>
        void SetGapShiftType(SheetSolidGapShiftType enumElement);

        /// <summary>
        /// Значение смещения
        /// </summary>
        double GetShiftValue();

        /// <summary>
        /// Установить значение смещения
        /// </summary>
        void SetShiftValue(double value);

        /// <summary>
        /// Длина контура
        /// </summary>
        double GetContourLength();

        /// <summary>
        /// Setter paired with GetContourLength; the base interface holds contour length as a
        /// get/set method pair rather than a property, like the gap shift type and shift value
        /// above it.
        /// </summary>
        void SetContourLength(double value);

    }
    /// <summary>
    /// Конструктив "Линейчатая"
    /// </summary>
    public interface ISmRuledLine : ISmRuledBase
    {
        /// <summary>
        /// Линия контура второго профиля
        /// </summary>
        McObjectId SecondProfileID { get; set; }

        /// <summary>
        /// Переменная радиуса
        /// </summary>
        McObjectId GapVarID { get; }

        /// <summary>
        ///  Направление построения профиля.Толщина
        /// </summary>
        double Height { get; set; }
        /// <summary>
        /// Коничность в градусах
        /// </summary>
        double ConeAngle { get; set; }
    }
    /// <summary>
    /// Конструктив "Линейчатая"
    /// </summary>
    public interface ISmRuledSolid : ISmRuledBase
    {
        /// <summary>
        /// Способ выдавливания, по расстоянию\по поверхности
        /// </summary>
        SheetSolidRuledExtrusionType ExtrusionType { get; set; }

        /// <summary>
        /// Переменная угла уклона
        /// </summary>
        McObjectId AngleVarID { get; }

        /// <summary>
        /// Переменная расстояния
        /// </summary>
        McObjectId HeightVarID { get; }

        /// <summary>
        /// Вернуть смещение SheetSolidGapLocationType
        /// </summary>
        double GetGapValue();

        /// <summary>
        /// Установить смещение SheetSolidGapLocationType
        /// </summary>
        void SetGapValue(double value);
    }
    /// <summary>
    /// Конструктив "Штамп"
    /// </summary>
    public interface ISmStamp : ISmFeature
    {
        /// <summary>
        /// Линия контура штампа
        /// </summary>
        McObjectId ProfileID { get; set; }

        /// <summary>
        /// Переменная глубины 
        /// </summary>
        Pelvira.McObjectId HeightVarID { get; }

        /// <summary>
        /// Переменная угла
        /// </summary>
        Pelvira.McObjectId AngleVarID { get; }

        /// <summary>
        /// Переменная радиуса   на эскизе
        /// </summary>
        Pelvira.McObjectId RadiusSketchVarID { get; }

        /// <summary>
        /// Переменная радиуса в основании
        /// </summary>
        Pelvira.McObjectId RadiusBaseVarID { get; }

        /// <summary>
        /// Переменная радиуса донышка
        /// </summary>
        Pelvira.McObjectId RadiusBottomVarID { get; }


        /// <summary>
        /// Какая высота открытых штампов полная \ наружняя
        /// </summary>
        SheetSolidOpenStampHeightType OpenStampHeightType { get; set; }

        /// <summary>
        /// Направление построения штампа
        /// </summary>
        bool IsReversedDirection { get; set; }

        /// <summary>
        /// Открытый штамп
        /// </summary>
        bool IsOpen { get; set; }

        /// <summary>
        /// Стенки внутрь
        /// </summary>
        bool IsWallInside { get; set; }

    }
/// <summary>
/// Values are signed: BlockExplosion is -1, ObjectReplacement 0 and BlockCreation 1, so code that
/// stores or compares the mode as an integer must allow a negative value and must not treat 0 as
/// "unset".
/// </summary>
public enum Restore3dCtrsMode
{
/// <summary>
/// Разрушение мастер-блока.
/// </summary>
BlockExplosion = -1,
/// <summary>
/// Замена мастер-блока.
/// </summary>
ObjectReplacement = 0,
/// <summary>
/// Создание нового блока.
/// </summary>
BlockCreation = 1
}

    /// <summary>
    /// Selects how the bend angle variable is read, either as the bend angle itself or as its
    /// complement; set through ISmOverSegCommon.SetAngleType and read back with GetAngleType.
    /// </summary>
    public enum SheetSolidAngleType
    {
        /// <summary>
        /// Default, value 0; the angle variable holds the bend angle.
        /// </summary>
        AngleBend = 0,
        /// <summary>
        /// Value 1; the angle variable holds the complementary angle instead of the bend angle.
        /// </summary>
        ComplementaryAngle = 1
    }

    /// <summary>
    /// End treatment of a bead; members carry the "bet" prefix, and the numeric values 0 and 1 are
    /// fixed and must not be reordered.
    /// </summary>
    public enum SheetSolidBeadEndType
    {
        betClosed = 0,
        betChopped = 1
    }

    /// <summary>
    /// Bead cross-section profile: round, V-shaped or U-shaped, numbered 0 to 2.
    /// </summary>
    public enum SheetSolidBeadType
    {
        btRound = 0,
        btVType = 1,
        btUType = 2
    }

    /// <summary>
    /// Where a bend sits along its edge; values 0 to 4 are explicit, so new members must be
    /// appended with new numbers rather than inserted.
    /// </summary>
    public enum SheetSolidBendLocationType
    {
        AllLength = 0,
        Center = 1,
        TwoIndent = 2,
        LeftOffset = 3,
        RightOffset = 4
    }

    /// <summary>
    /// How bends are closed; cbNone is 0, so a zero-initialised field means no closing.
    /// </summary>
    public enum SheetSolidCloseBendsType
    {
        cbNone = 0,
        cbChord = 1,
        cbEdge = 2,
        cbCircle = 3
    }

    /// <summary>
    /// Corner closing style; ccRip is 0 and is therefore what a default-initialised value selects.
    /// </summary>
    public enum SheetSolidCloseCornerType
    {
        ccRip = 0,
        ccOverlap = 1,
        ccTight = 2
    }

    /// <summary>
    /// Build mode for ISmRib.CreateRibType; each mode decides which of the rib's length, angle and
    /// depth variables take part.
    /// </summary>
    public enum SheetSolidCreateModeRibType
    {
        ByTwoSides = 0,
        BySideAndAngle = 1,
        ByDepthAndAngle = 2
    }

    /// <summary>
    /// Curl profile kinds numbered 0 to 6; the integers are fixed and must stay stable for stored
    /// values.
    /// </summary>
    public enum SheetSolidCurlingType
    {
        Closed = 0,
        Opened = 1,
        SType = 2,
        Double = 3,
        OpenLoop = 4,
        ClosedLoop = 5,
        CenteredContour = 6
    }

    /// <summary>
    /// Shares its first three names and values with SheetSolidDisplacementType, but from 3 on the
    /// two differ, so a value must not be cast between the two enums.
    /// </summary>
    public enum SheetSolidDisplacementEdgeType
    {
        BendLineInside = 0,
        BendLineOutside = 1,
        ByProjection = 2,
        OffsetInside = 3,
        OffsetOutside = 4
    }

    /// <summary>
    /// Used by ISmOverSegCommon.DisplacementType; value 3 means AlongFoldLine here, not
    /// OffsetInside as in SheetSolidDisplacementEdgeType.
    /// </summary>
    public enum SheetSolidDisplacementType
    {
        BendLineInside = 0,
        BendLineOutside = 1,
        ByProjection = 2,
        AlongFoldLine = 3
    }

    /// <summary>
    /// Gap shift mode read and written with ISmRuledBase.GetGapShiftType and SetGapShiftType; it
    /// determines how the value from GetShiftValue is interpreted.
    /// </summary>
    public enum SheetSolidGapShiftType
    {
        gsAngle = 0,
        gsLength = 1,
        gsRatio = 2,
        gsSegmentRatio = 3
    }

    /// <summary>
    /// Height reference for a feature; Full is 0 and so is the default.
    /// </summary>
    public enum SheetSolidHeightType
    {
        Full = 0,
        Outside = 1,
        Inside = 2
    }

    /// <summary>
    /// Numbering starts at 1 with no zero member, so a default-initialised field of this type holds
    /// 0, which is not a named value.
    /// </summary>
    public enum SheetSolidJointConstructionType
    {
        cmByWidth = 1,
        cmByManyEdges = 2
    }

    /// <summary>
    /// Build direction of a joint: one side, the other, both, or symmetric about the median plane.
    /// </summary>
    public enum SheetSolidJointDirectionBuildType
    {
        Forward = 0,
        Opposite = 1,
        TwoDirection = 2,
        MedianPlane = 3
    }

    /// <summary>
    /// Type of a jog feature for ISmJumping.JumpingType; values 0 to 4 are explicit.
    /// </summary>
    public enum SheetSolidJumpingType
    {
        Final = 0,
        Symmetric = 1,
        FullInitialEdge = 2,
        FullFinalEdge = 3,
        FullBothEdges = 4
    }

    /// <summary>
    /// Which reference a length measurement uses; values 0 to 4 are fixed.
    /// </summary>
    public enum SheetSolidLengthType
    {
        Bend = 0,
        ContourOut = 1,
        ContourIn = 2,
        TangetOut = 3,
        TangetIn = 4
    }

    /// <summary>
    /// Narrower than SheetSolidHeightType, with no Inside member; used by
    /// ISmStamp.OpenStampHeightType.
    /// </summary>
    public enum SheetSolidOpenStampHeightType
    {
        Full = 0,
        Outside = 1
    }

    /// <summary>
    /// Handling of overlapping parts; noProcessing is 0 and so is the default.
    /// </summary>
    public enum SheetSolidOverlapingsProcessingType
    {
        noProcessing = 0,
        automaticAnglesCutting = 1,
        automaticCuttingByWidth = 2,
        offset = 3
    }

    /// <summary>
    /// Whether the radius variable gives the internal or external bend radius; set with
    /// ISmOverSegCommon.SetRadiusType.
    /// </summary>
    public enum SheetSolidRadiusType
    {
        Internal = 0,
        External = 1
    }

    /// <summary>
    /// Relief option for ISmOverSegCommon.ReleaseType; No is 0, the default.
    /// </summary>
    public enum SheetSolidReleaseType
    {
        No = 0,
        Only = 1,
        Bend = 2,
        All = 3
    }

    /// <summary>
    /// Numbering starts at 2 with no member for 0 or 1, so a default-initialised value is not a
    /// named extrusion type.
    /// </summary>
    public enum SheetSolidRuledExtrusionType
    {
        /// <summary>
        /// Extrude a set distance from the profile.
        /// </summary>
        Distance = 2,
        /// <summary>
        /// Extrude up to a surface.
        /// </summary>
        Surface = 3
    }

    /// <summary>
    /// Chooses what ISmRuledBase.SegmentValue means: a segment count, a length, an angle or a
    /// height, in the order 0 to 3.
    /// </summary>
    public enum SheetSolidRuledSegmentationType
    {
        sm_Quantity = 0,
        sm_Length = 1,
        sm_Angle = 2,
        sm_Height = 3
    }


}
