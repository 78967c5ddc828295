/*
 * Presents one projection or specification-type setting as a bindable row with a value, group,
 * read-only state and allowed choices. A nested static class holds lookup tables keyed first by
 * the property's source (Projection, ObjectType or Object) and then by its PropertyID. Those
 * tables map to static forwarders that call this view model's private getter, setter and read-only
 * methods. Update reads the current value through the getter table, then refreshes the group name,
 * read-only flag and choice lists. Writing Value goes through the setter table, which edits the
 * ProjectionSettings held by the dialog view model and calls its AddState when a value really
 * changes.
 */
using Pelvira.DatabaseServices;
using Pelvira.Wpf.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace McKM.UI.ViewModels
{
    /// <summary>
    /// One instance stands for one PropertyID of the dialog. It reads and writes through the
    /// IPropertyVMSupport passed in, never through its own copy of the settings. The key pair
    /// PropSourceID.PropertySource plus Property decides which getter, setter and read-only rule
    /// apply, so a new property needs entries in the matching GeneralViewModelData tables and
    /// nothing else here.
    /// </summary>
    public class KmProjectionPropertyViewModel : ViewModelBase
    {
        /// <summary>
        /// Static, stateless routing data shared by every instance. It holds display-name-to-int
        /// choice maps, the group name of each property, and three delegate tables (get, set,
        /// read-only), each nested by property source and then by property. Field initializers run
        /// in textual order, so every table must be declared below the tables it references; moving
        /// a composite table above its parts would make it capture null entries.
        /// </summary>
        private static class GeneralViewModelData
        {
            /// <summary>
            /// Static delegate shapes let the static tables point at per-instance behaviour: each
            /// forwarder below receives the view model and calls its private method. Getters return
            /// a boxed value, and setters take a boxed value that they unbox and check themselves.
            /// </summary>
            public delegate object GetProperty(KmProjectionPropertyViewModel vm);
            public delegate void SetProperty(KmProjectionPropertyViewModel vm, object value);

            /// <summary>
            /// Read-only delegates return nothing and instead set the view model's IsReadOnly from
            /// the current settings, so the rule for each property sits next to its lookup key.
            /// </summary>
            public delegate void SetReadOnly(KmProjectionPropertyViewModel vm);

            /// <summary>
            /// Maps each property to the group heading it is shown under. Several keys share one
            /// heading, and the unlocalized literal is used for the miscellaneous properties. The
            /// collection initializer calls Add, so a repeated key would throw while the static
            /// type initializes and break every use of GeneralViewModelData.
            /// </summary>
            private static Dictionary<PropertyID.eProperty, string> m_PropertyToGroupNameDict = 
                new Dictionary<PropertyID.eProperty, string>()
                {
                    { PropertyID.eProperty.Projection_ShowHeaderText, Resources.Strings.PVShowHeaderText },
                    { PropertyID.eProperty.Projection_Designation, Resources.Strings.PVShowHeaderText },
                    { PropertyID.eProperty.Projection_NameType, Resources.Strings.PVShowHeaderText },
                    { PropertyID.eProperty.Projection_NameFormat, Resources.Strings.PVShowHeaderText },
                    { PropertyID.eProperty.Projection_UserName, Resources.Strings.PVShowHeaderText },
                    { PropertyID.eProperty.Projection_FullName, Resources.Strings.PVShowHeaderText },
                    { PropertyID.eProperty.Projection_ShowScaleInHeaderText, Resources.Strings.PVShowHeaderText },
                    { PropertyID.eProperty.Projection_TextHeight, Resources.Strings.PVShowHeaderText },
                    { PropertyID.eProperty.Projection_TextStyle, Resources.Strings.PVShowHeaderText },

                    { PropertyID.eProperty.Projection_ShowHiddenLines, Resources.Strings.PVShowHiddenLines },
                    { PropertyID.eProperty.Projection_HiddenLinesScaleSource, Resources.Strings.PVShowHiddenLines },
                    { PropertyID.eProperty.Projection_HiddenLinesScale, Resources.Strings.PVShowHiddenLines },

                    { PropertyID.eProperty.Projection_ShowWelds, Resources.Strings.PVShowWeldedSeam },
                    { PropertyID.eProperty.Projection_WeldsPresentType, Resources.Strings.PVShowWeldedSeam },

                    { PropertyID.eProperty.Projection_PresentType, "Прочее" },
                    { PropertyID.eProperty.Projection_AutoUpdate, "Прочее" },
                    { PropertyID.eProperty.Projection_ShowAxisGrid, "Прочее" },

                    { PropertyID.eProperty.SpecType_PresentType, "Прочее" },
                    { PropertyID.eProperty.SpecType_ShowSectionHatch, "Прочее" },
                    { PropertyID.eProperty.SpecType_ShowHoles, "Прочее" },

                    { PropertyID.eProperty.SpecType_MarkNoteType_Beam, Resources.Strings.Marking },
                    { PropertyID.eProperty.SpecType_MarkNoteType_Column, Resources.Strings.Marking },
                    { PropertyID.eProperty.SpecType_MarkNoteType_Plate, Resources.Strings.Marking },

                    { PropertyID.eProperty.SpecType_MarkContentType_Beam, Resources.Strings.Marking },
                    { PropertyID.eProperty.SpecType_MarkContentType_Column, Resources.Strings.Marking },
                    { PropertyID.eProperty.SpecType_MarkContentType_Plate, Resources.Strings.Marking },

                    { PropertyID.eProperty.SpecType_MarkNoteType_BoltedConnection, Resources.Strings.Marking },
                    { PropertyID.eProperty.SpecType_MarkContentType_BoltedConnection, Resources.Strings.Marking },

                    { PropertyID.eProperty.SpecType_PresentType_BoltedConnection, "Прочее" }

            };

            /// <summary>
            /// Plain lookup used by Update to set GroupName. A property without an entry gets
            /// whatever TryGetValue writes on a miss instead of a mapped heading.
            /// </summary>
            public static string GetGroupName(PropertyID.eProperty eProperty)
            {
                string name = string.Empty;

                m_PropertyToGroupNameDict.TryGetValue(eProperty, out name);

                return name;
            }

            /// <summary>
            /// Choice map for name format when the designation is eTextWithoutNote: display string
            /// to the int value of eNameFormat. The int values are what a selector hands back
            /// through EnumValue, and the setter later checks them with Enum.IsDefined and casts
            /// them back to the enum.
            /// </summary>
            private static Dictionary<string, int> m_StringToNameFormatDictTextWithoutNote = new Dictionary<string, int>()
            {
                {Resources.Strings.NameFormatNoFormat, (int)ProjectionSettings.eNameFormat.eNoFormat},
                {Resources.Strings.NameFormatDigit, (int)ProjectionSettings.eNameFormat.eDigit},
                {Resources.Strings.NameFormatLetter, (int)ProjectionSettings.eNameFormat.eLetter}
            };

            /// <summary>
            /// Name format choices for the eNodeNote designation. This is the same as the text-only
            /// map but without the no-format entry, so a node note cannot be given an unformatted
            /// name from the list.
            /// </summary>
            private static Dictionary<string, int> m_StringToNameFormatDictNodeNote = new Dictionary<string, int>()
            {
                {Resources.Strings.NameFormatDigit, (int)ProjectionSettings.eNameFormat.eDigit},
                {Resources.Strings.NameFormatLetter, (int)ProjectionSettings.eNameFormat.eLetter}
            };

            /// <summary>
            /// Name type choices for the eTextWithoutNote designation, offering automatic, user and
            /// view-cube naming.
            /// </summary>
            private static Dictionary<string, int> m_StringToNameTypeDictTextWithoutNote = new Dictionary<string, int>()
            {
                {Resources.Strings.NameTypeAuto, (int)ProjectionSettings.eNameType.eAuto},
                {Resources.Strings.NameTypeUserName, (int)ProjectionSettings.eNameType.eUserName},
                {Resources.Strings.NameTypeViewCube, (int)ProjectionSettings.eNameType.eViewCube}
            };

            /// <summary>
            /// Name type choices under eNodeNote hold just the automatic entry. This agrees with
            /// SetProjProp_Designation forcing NameType to eAuto and
            /// SetReadOnly_Projection_NameType locking the field for node notes.
            /// </summary>
            private static Dictionary<string, int> m_StringToNameTypeDictNodeNote = new Dictionary<string, int>()
            {
                {Resources.Strings.NameTypeAuto, (int)ProjectionSettings.eNameType.eAuto}
            };

            /// <summary>
            /// Presentation choices built from KmObject.PresentTypeToString, so the shown text
            /// comes from the same function the model uses. The one instance is reused for both
            /// Projection_PresentType and SpecType_PresentType.
            /// </summary>
            private static Dictionary<string, int> m_StringToPresentTypeDict = new Dictionary<string, int>()
            {
                {KmObject.PresentTypeToString(KmObject.KmPresentType.kSchematic), (int)KmObject.KmPresentType.kSchematic},
                {KmObject.PresentTypeToString(KmObject.KmPresentType.kSimple), (int)KmObject.KmPresentType.kSimple},
                {KmObject.PresentTypeToString(KmObject.KmPresentType.kExact), (int)KmObject.KmPresentType.kExact}
            };

            /// <summary>
            /// Weld presentation offers two of the three presentation types. The setter still
            /// accepts any defined KmPresentType, so this narrows only what the list shows.
            /// </summary>
            private static Dictionary<string, int> m_StringToWeldsPresentTypeDict = new Dictionary<string, int>()
            {
                {KmObject.PresentTypeToString(KmObject.KmPresentType.kSchematic), (int)KmObject.KmPresentType.kSchematic},
                {KmObject.PresentTypeToString(KmObject.KmPresentType.kExact), (int)KmObject.KmPresentType.kExact}
            };

            /// <summary>
            /// Designation choices when the view cube is not a joint: only the text-without-note
            /// entry, so the node-note designation cannot be picked from the list in that case.
            /// </summary>
            private static Dictionary<string, int> m_StringToDesignationDictCubeIsJointFalse = new Dictionary<string, int>()
            {
                {Resources.Strings.PileNoteOnlyText, (int)ProjectionSettings.eDesignation.eTextWithoutNote},
            };
            /// <summary>
            /// Designation choices for a joint view cube, adding the node-note leader option next
            /// to text-only.
            /// </summary>
            private static Dictionary<string, int> m_StringToDesignationDictCubeIsJointTrue = new Dictionary<string, int>()
            {
                {Resources.Strings.PileNoteOnlyText, (int)ProjectionSettings.eDesignation.eTextWithoutNote},
                {Resources.Strings.JMJointLeader, (int)ProjectionSettings.eDesignation.eNodeNote}
            };

            /// <summary>
            /// Four ways to pick the hidden-lines scale. Only eUser makes
            /// Projection_HiddenLinesScale editable (see SetReadOnly_Projection_HiddenLinesScale).
            /// </summary>
            private static Dictionary<string, int> m_StringToHiddenLinesScaleSource = new Dictionary<string, int>()
            {
                {Resources.Strings.VPFromModel, (int)ProjectionSettings.eHiddenLinesScaleSource.eModel},
                {Resources.Strings.VPFromObject, (int)ProjectionSettings.eHiddenLinesScaleSource.eObject},
                {Resources.Strings.VPFromSheet, (int)ProjectionSettings.eHiddenLinesScaleSource.eSheet},
                {Resources.Strings.VPFromUser, (int)ProjectionSettings.eHiddenLinesScaleSource.eUser}
            };

            /// <summary>
            /// Beam mark note choices include the linear mark note. Columns and plates use the
            /// shorter map below without it.
            /// </summary>
            private static Dictionary<string, int> m_StringToMarkNoteTypeDict_Beam = new Dictionary<string, int>()
            {
                {KmObject.MarkNoteTypeToString(KmObject.KmMarkNoteType.kNone), (int)KmObject.KmMarkNoteType.kNone},
                {KmObject.MarkNoteTypeToString(KmObject.KmMarkNoteType.kPositionNote), (int)KmObject.KmMarkNoteType.kPositionNote},
                {KmObject.MarkNoteTypeToString(KmObject.KmMarkNoteType.kOnlyTextNote), (int)KmObject.KmMarkNoteType.kOnlyTextNote},
                {KmObject.MarkNoteTypeToString(KmObject.KmMarkNoteType.kLinearMarkNote), (int)KmObject.KmMarkNoteType.kLinearMarkNote}
            };

            /// <summary>
            /// Shared by the column and plate mark-note properties, so editing it changes both
            /// lists.
            /// </summary>
            private static Dictionary<string, int> m_StringToMarkNoteTypeDict_ColumnPlate = new Dictionary<string, int>()
            {
                {KmObject.MarkNoteTypeToString(KmObject.KmMarkNoteType.kNone), (int)KmObject.KmMarkNoteType.kNone},
                {KmObject.MarkNoteTypeToString(KmObject.KmMarkNoteType.kPositionNote), (int)KmObject.KmMarkNoteType.kPositionNote},
                {KmObject.MarkNoteTypeToString(KmObject.KmMarkNoteType.kOnlyTextNote), (int)KmObject.KmMarkNoteType.kOnlyTextNote}
            };

            /// <summary>
            /// Mark content choices shared by beams and columns. The plate map below adds a
            /// thickness entry and puts the dimension type first.
            /// </summary>
            private static Dictionary<string, int> m_StringToMarkContentTypeDict_BeamColumn = new Dictionary<string, int>()
            {
                {KmObject.MarkContentTypeToString(KmObject.KmMarkContentType.kPosition), (int)KmObject.KmMarkContentType.kPosition},
                {KmObject.MarkContentTypeToString(KmObject.KmMarkContentType.kDimensionType), (int)KmObject.KmMarkContentType.kDimensionType},
                {KmObject.MarkContentTypeToString(KmObject.KmMarkContentType.kPosAndDimType), (int)KmObject.KmMarkContentType.kPosAndDimType},
                {KmObject.MarkContentTypeToString(KmObject.KmMarkContentType.kPosAndMaterial), (int)KmObject.KmMarkContentType.kPosAndMaterial},
                {KmObject.MarkContentTypeToString(KmObject.KmMarkContentType.kDimTypeAndMaterial), (int)KmObject.KmMarkContentType.kDimTypeAndMaterial}
            };

            /// <summary>
            /// Plate mark content choices. Entry order follows the initializer; whether a view
            /// shows them in this order depends on how it enumerates the dictionary.
            /// </summary>
            private static Dictionary<string, int> m_StringToMarkContentTypeDict_Plate = new Dictionary<string, int>()
            {
                {KmObject.MarkContentTypeToString(KmObject.KmMarkContentType.kDimensionType), (int)KmObject.KmMarkContentType.kDimensionType},
                {KmObject.MarkContentTypeToString(KmObject.KmMarkContentType.kPosition), (int)KmObject.KmMarkContentType.kPosition},
                {KmObject.MarkContentTypeToString(KmObject.KmMarkContentType.kThickness), (int)KmObject.KmMarkContentType.kThickness},
                {KmObject.MarkContentTypeToString(KmObject.KmMarkContentType.kPosAndDimType), (int)KmObject.KmMarkContentType.kPosAndDimType},
                {KmObject.MarkContentTypeToString(KmObject.KmMarkContentType.kPosAndMaterial), (int)KmObject.KmMarkContentType.kPosAndMaterial},
                {KmObject.MarkContentTypeToString(KmObject.KmMarkContentType.kDimTypeAndMaterial), (int)KmObject.KmMarkContentType.kDimTypeAndMaterial}
            };

            /// <summary>
            /// Bolted connection note type choices, keyed by localized resource strings rather than
            /// by a KmObject conversion function.
            /// </summary>
            private static Dictionary<string, int> m_StringToMarkNoteType_BoltedConnection = new Dictionary<string, int>()
            {
                {Resources.Strings.None, (int)KmBoltedConnectionInstance.MarkNoteType.None},
                {Resources.Strings.CommonNote, (int)KmBoltedConnectionInstance.MarkNoteType.Common},
                {Resources.Strings.CombNote, (int)KmBoltedConnectionInstance.MarkNoteType.Comb}
            };

            /// <summary>
            /// Starts empty and is filled by the static constructor from GetLocalizedMarkNoteFlags.
            /// The composite tables below already hold this same instance, so the entries added
            /// later appear through them as well.
            /// </summary>
            private static Dictionary<string, int> m_StringToMarkContentType_BoltedConnection = new Dictionary<string, int>();

            /// <summary>
            /// Filled in the static constructor from GetLocalizedViewTypes2D, in the same way as
            /// the mark content map above.
            /// </summary>
            private static Dictionary<string, int> m_StringToPresentType_BoltedConnection = new Dictionary<string, int>();

            /// <summary>
            /// Choice maps for a joint view cube with the text-only designation. It differs from
            /// the node-note table below in the NameFormat and NameType entries. It differs from
            /// the non-joint tables in the Designation entry. Every other entry points at the same
            /// shared dictionary instance.
            /// </summary>
            private static Dictionary<PropertyID.eProperty, Dictionary<string, int>> m_EnumDict_TextWithoutNote_CubeIsJointTrue = new Dictionary<PropertyID.eProperty, Dictionary<string, int>>()
            {
                { PropertyID.eProperty.Projection_PresentType, m_StringToPresentTypeDict },
                { PropertyID.eProperty.Projection_NameFormat, m_StringToNameFormatDictTextWithoutNote },
                { PropertyID.eProperty.Projection_NameType, m_StringToNameTypeDictTextWithoutNote },
                { PropertyID.eProperty.Projection_Designation, m_StringToDesignationDictCubeIsJointTrue },
                { PropertyID.eProperty.Projection_HiddenLinesScaleSource, m_StringToHiddenLinesScaleSource },
                { PropertyID.eProperty.Projection_WeldsPresentType, m_StringToWeldsPresentTypeDict },

                { PropertyID.eProperty.SpecType_PresentType, m_StringToPresentTypeDict },
                { PropertyID.eProperty.SpecType_MarkNoteType_Beam, m_StringToMarkNoteTypeDict_Beam },
                { PropertyID.eProperty.SpecType_MarkNoteType_Column, m_StringToMarkNoteTypeDict_ColumnPlate },
                { PropertyID.eProperty.SpecType_MarkNoteType_Plate, m_StringToMarkNoteTypeDict_ColumnPlate },
                { PropertyID.eProperty.SpecType_MarkContentType_Beam, m_StringToMarkContentTypeDict_BeamColumn },
                { PropertyID.eProperty.SpecType_MarkContentType_Column, m_StringToMarkContentTypeDict_BeamColumn },
                { PropertyID.eProperty.SpecType_MarkContentType_Plate, m_StringToMarkContentTypeDict_Plate },
                { PropertyID.eProperty.SpecType_MarkNoteType_BoltedConnection, m_StringToMarkNoteType_BoltedConnection },
                { PropertyID.eProperty.SpecType_MarkContentType_BoltedConnection, m_StringToMarkContentType_BoltedConnection },
                { PropertyID.eProperty.SpecType_PresentType_BoltedConnection, m_StringToPresentType_BoltedConnection }
            };
            /// <summary>
            /// Joint view cube with node-note designation: name format loses the no-format entry
            /// and name type keeps only automatic, matching the node-note rules in the setters.
            /// </summary>
            private static Dictionary<PropertyID.eProperty, Dictionary<string, int>> m_EnumDict_NodeNote_CubeIsJointTrue = new Dictionary<PropertyID.eProperty, Dictionary<string, int>>()
            {
                { PropertyID.eProperty.Projection_PresentType, m_StringToPresentTypeDict },
                { PropertyID.eProperty.Projection_NameFormat, m_StringToNameFormatDictNodeNote },
                { PropertyID.eProperty.Projection_NameType, m_StringToNameTypeDictNodeNote },
                { PropertyID.eProperty.Projection_Designation, m_StringToDesignationDictCubeIsJointTrue },
                { PropertyID.eProperty.Projection_HiddenLinesScaleSource, m_StringToHiddenLinesScaleSource },
                { PropertyID.eProperty.Projection_WeldsPresentType, m_StringToWeldsPresentTypeDict },

                { PropertyID.eProperty.SpecType_PresentType, m_StringToPresentTypeDict },
                { PropertyID.eProperty.SpecType_MarkNoteType_Beam, m_StringToMarkNoteTypeDict_Beam },
                { PropertyID.eProperty.SpecType_MarkNoteType_Column, m_StringToMarkNoteTypeDict_ColumnPlate },
                { PropertyID.eProperty.SpecType_MarkNoteType_Plate, m_StringToMarkNoteTypeDict_ColumnPlate },
                { PropertyID.eProperty.SpecType_MarkContentType_Beam, m_StringToMarkContentTypeDict_BeamColumn },
                { PropertyID.eProperty.SpecType_MarkContentType_Column, m_StringToMarkContentTypeDict_BeamColumn },
                { PropertyID.eProperty.SpecType_MarkContentType_Plate, m_StringToMarkContentTypeDict_Plate },
                { PropertyID.eProperty.SpecType_MarkNoteType_BoltedConnection, m_StringToMarkNoteType_BoltedConnection },
                { PropertyID.eProperty.SpecType_MarkContentType_BoltedConnection, m_StringToMarkContentType_BoltedConnection },
                { PropertyID.eProperty.SpecType_PresentType_BoltedConnection, m_StringToPresentType_BoltedConnection }
            };
            /// <summary>
            /// Non-joint view cube with text-only designation. The designation list offers
            /// text-only alone, while name format and name type keep all their entries.
            /// </summary>
            private static Dictionary<PropertyID.eProperty, Dictionary<string, int>> m_EnumDict_TextWithoutNote_CubeIsJointFalse = new Dictionary<PropertyID.eProperty, Dictionary<string, int>>()
            {
                { PropertyID.eProperty.Projection_PresentType, m_StringToPresentTypeDict },
                { PropertyID.eProperty.Projection_NameFormat, m_StringToNameFormatDictTextWithoutNote },
                { PropertyID.eProperty.Projection_NameType, m_StringToNameTypeDictTextWithoutNote },
                { PropertyID.eProperty.Projection_Designation, m_StringToDesignationDictCubeIsJointFalse },
                { PropertyID.eProperty.Projection_HiddenLinesScaleSource, m_StringToHiddenLinesScaleSource },
                { PropertyID.eProperty.Projection_WeldsPresentType, m_StringToWeldsPresentTypeDict },

                { PropertyID.eProperty.SpecType_PresentType, m_StringToPresentTypeDict },
                { PropertyID.eProperty.SpecType_MarkNoteType_Beam, m_StringToMarkNoteTypeDict_Beam },
                { PropertyID.eProperty.SpecType_MarkNoteType_Column, m_StringToMarkNoteTypeDict_ColumnPlate },
                { PropertyID.eProperty.SpecType_MarkNoteType_Plate, m_StringToMarkNoteTypeDict_ColumnPlate },
                { PropertyID.eProperty.SpecType_MarkContentType_Beam, m_StringToMarkContentTypeDict_BeamColumn },
                { PropertyID.eProperty.SpecType_MarkContentType_Column, m_StringToMarkContentTypeDict_BeamColumn },
                { PropertyID.eProperty.SpecType_MarkContentType_Plate, m_StringToMarkContentTypeDict_Plate },
                { PropertyID.eProperty.SpecType_MarkNoteType_BoltedConnection, m_StringToMarkNoteType_BoltedConnection },
                { PropertyID.eProperty.SpecType_MarkContentType_BoltedConnection, m_StringToMarkContentType_BoltedConnection },
                { PropertyID.eProperty.SpecType_PresentType_BoltedConnection, m_StringToPresentType_BoltedConnection }
            };
            /// <summary>
            /// Non-joint view cube with node-note designation. This pairing can still be reached
            /// when settings already hold eNodeNote, because the designation list for non-joint
            /// cubes does not offer it but the stored value is read as is.
            /// </summary>
            private static Dictionary<PropertyID.eProperty, Dictionary<string, int>> m_EnumDict_NodeNote_CubeIsJointFalse = new Dictionary<PropertyID.eProperty, Dictionary<string, int>>()
            {
                { PropertyID.eProperty.Projection_PresentType, m_StringToPresentTypeDict },
                { PropertyID.eProperty.Projection_NameFormat, m_StringToNameFormatDictNodeNote },
                { PropertyID.eProperty.Projection_NameType, m_StringToNameTypeDictNodeNote },
                { PropertyID.eProperty.Projection_Designation, m_StringToDesignationDictCubeIsJointFalse },
                { PropertyID.eProperty.Projection_HiddenLinesScaleSource, m_StringToHiddenLinesScaleSource },
                { PropertyID.eProperty.Projection_WeldsPresentType, m_StringToWeldsPresentTypeDict },

                { PropertyID.eProperty.SpecType_PresentType, m_StringToPresentTypeDict },
                { PropertyID.eProperty.SpecType_MarkNoteType_Beam, m_StringToMarkNoteTypeDict_Beam },
                { PropertyID.eProperty.SpecType_MarkNoteType_Column, m_StringToMarkNoteTypeDict_ColumnPlate },
                { PropertyID.eProperty.SpecType_MarkNoteType_Plate, m_StringToMarkNoteTypeDict_ColumnPlate },
                { PropertyID.eProperty.SpecType_MarkContentType_Beam, m_StringToMarkContentTypeDict_BeamColumn },
                { PropertyID.eProperty.SpecType_MarkContentType_Column, m_StringToMarkContentTypeDict_BeamColumn },
                { PropertyID.eProperty.SpecType_MarkContentType_Plate, m_StringToMarkContentTypeDict_Plate },
                { PropertyID.eProperty.SpecType_MarkNoteType_BoltedConnection, m_StringToMarkNoteType_BoltedConnection },
                { PropertyID.eProperty.SpecType_MarkContentType_BoltedConnection, m_StringToMarkContentType_BoltedConnection },
                { PropertyID.eProperty.SpecType_PresentType_BoltedConnection, m_StringToPresentType_BoltedConnection }
            };
            /// <summary>
            /// Second level of the choice lookup for joint view cubes, keyed by the current
            /// designation. A designation value missing here makes GetEnumNamesDict return false,
            /// and the view model keeps its previous list.
            /// </summary>
            private static Dictionary<ProjectionSettings.eDesignation, Dictionary<PropertyID.eProperty, Dictionary<string, int>>> m_EnumDictCubeIsJointTrue = new Dictionary<ProjectionSettings.eDesignation, Dictionary<PropertyID.eProperty, Dictionary<string, int>>>()
            {
                { ProjectionSettings.eDesignation.eTextWithoutNote, m_EnumDict_TextWithoutNote_CubeIsJointTrue },
                { ProjectionSettings.eDesignation.eNodeNote, m_EnumDict_NodeNote_CubeIsJointTrue }
            };
            /// <summary>
            /// Second level for non-joint view cubes, with the same two designation keys as the
            /// joint table.
            /// </summary>
            private static Dictionary<ProjectionSettings.eDesignation, Dictionary<PropertyID.eProperty, Dictionary<string, int>>> m_EnumDictCubeIsJointFalse = new Dictionary<ProjectionSettings.eDesignation, Dictionary<PropertyID.eProperty, Dictionary<string, int>>>()
            {
                { ProjectionSettings.eDesignation.eTextWithoutNote, m_EnumDict_TextWithoutNote_CubeIsJointFalse },
                { ProjectionSettings.eDesignation.eNodeNote, m_EnumDict_NodeNote_CubeIsJointFalse }
            };
            /// <summary>
            /// Root of the three-level choice lookup: joint flag, then designation, then property.
            /// Example: joint false, designation eTextWithoutNote and property
            /// Projection_Designation resolve to m_StringToDesignationDictCubeIsJointFalse, whose
            /// single entry is text-only.
            /// </summary>
            private static Dictionary<bool, Dictionary<ProjectionSettings.eDesignation, Dictionary<PropertyID.eProperty, Dictionary<string, int>>>> m_EnumDict = new Dictionary<bool, Dictionary<ProjectionSettings.eDesignation, Dictionary<PropertyID.eProperty, Dictionary<string, int>>>>()
            {
                { true, m_EnumDictCubeIsJointTrue },
                { false, m_EnumDictCubeIsJointFalse }
            };

            /// <summary>
            /// Setters for properties whose source is ObjectType. The beam, column and plate
            /// variants share one forwarder each because the instance method reads the target
            /// settings from the PropertyID's source, not from the property key.
            /// </summary>
            private static readonly Dictionary<PropertyID.eProperty, SetProperty> m_SpecType_PropertySettersDelegateDict
                        = new Dictionary<PropertyID.eProperty, SetProperty>
                        {   {PropertyID.eProperty.SpecType_PresentType, new SetProperty(SetSpecTypeProp_PresentType)},
                            {PropertyID.eProperty.SpecType_ShowSectionHatch, new SetProperty(SetSpecTypeProp_ShowSectionHatch)},
                            {PropertyID.eProperty.SpecType_ShowHoles, new SetProperty(SetSpecTypeProp_ShowHoles)},
                            {PropertyID.eProperty.SpecType_MarkNoteType_Beam, new SetProperty(SetSpecTypeProp_MarkNoteType)},
                            {PropertyID.eProperty.SpecType_MarkNoteType_Column, new SetProperty(SetSpecTypeProp_MarkNoteType)},
                            {PropertyID.eProperty.SpecType_MarkNoteType_Plate, new SetProperty(SetSpecTypeProp_MarkNoteType)},
                            {PropertyID.eProperty.SpecType_MarkContentType_Beam, new SetProperty(SetSpecTypeProp_MarkContentType)},
                            {PropertyID.eProperty.SpecType_MarkContentType_Column, new SetProperty(SetSpecTypeProp_MarkContentType)},
                            {PropertyID.eProperty.SpecType_MarkContentType_Plate, new SetProperty(SetSpecTypeProp_MarkContentType)},
                            {PropertyID.eProperty.SpecType_MarkNoteType_BoltedConnection, new SetProperty(SetSpecTypeProp_BoltedConnMarkNoteType)},
                            {PropertyID.eProperty.SpecType_MarkContentType_BoltedConnection, new SetProperty(SetSpecTypeProp_BoltedConnMarkContentType)},
                            {PropertyID.eProperty.SpecType_PresentType_BoltedConnection, new SetProperty(SetSpecTypeProp_BoltedConnPresentType)}
                        };
            /// <summary>
            /// Setters for the Object source. They use the same property keys as the ObjectType
            /// table but forward to per-object methods that pass the source's ObjectID or bolted
            /// connection component ID.
            /// </summary>
            private static readonly Dictionary<PropertyID.eProperty, SetProperty> m_SpecTypeObject_PropertySettersDelegateDict
                        = new Dictionary<PropertyID.eProperty, SetProperty>
                        {   {PropertyID.eProperty.SpecType_PresentType, new SetProperty(SetSpecTypeObjectProp_PresentType)},
                            {PropertyID.eProperty.SpecType_ShowSectionHatch, new SetProperty(SetSpecTypeObjectProp_ShowSectionHatch)},
                            {PropertyID.eProperty.SpecType_ShowHoles, new SetProperty(SetSpecTypeObjectProp_ShowHoles)},
                            {PropertyID.eProperty.SpecType_MarkNoteType_Beam, new SetProperty(SetSpecTypeObjectProp_MarkNoteType)},
                            {PropertyID.eProperty.SpecType_MarkNoteType_Column, new SetProperty(SetSpecTypeObjectProp_MarkNoteType)},
                            {PropertyID.eProperty.SpecType_MarkNoteType_Plate, new SetProperty(SetSpecTypeObjectProp_MarkNoteType)},
                            {PropertyID.eProperty.SpecType_MarkContentType_Beam, new SetProperty(SetSpecTypeObjectProp_MarkContentType)},
                            {PropertyID.eProperty.SpecType_MarkContentType_Column, new SetProperty(SetSpecTypeObjectProp_MarkContentType)},
                            {PropertyID.eProperty.SpecType_MarkContentType_Plate, new SetProperty(SetSpecTypeObjectProp_MarkContentType)},
                            {PropertyID.eProperty.SpecType_MarkNoteType_BoltedConnection, new SetProperty(SetSpecTypeObjectProp_BoltedConnMarkNoteType)},
                            {PropertyID.eProperty.SpecType_MarkContentType_BoltedConnection, new SetProperty(SetSpecTypeObjectProp_BoltedConnMarkContentType)},
                            {PropertyID.eProperty.SpecType_PresentType_BoltedConnection, new SetProperty(SetSpecTypeObjectProp_BoltedConnPresentType)}
                        };
            /// <summary>
            /// Projection setters. Projection_FullName has no entry, so writing Value on that row
            /// is a no-op because SetPropertyValue finds no setter.
            /// </summary>
            private static readonly Dictionary<PropertyID.eProperty, SetProperty> m_Projection_PropertySettersDelegateDict
                        = new Dictionary<PropertyID.eProperty, SetProperty>
                        {   {PropertyID.eProperty.Projection_Designation, new SetProperty(SetProjProp_Designation)},
                            {PropertyID.eProperty.Projection_NameType, new SetProperty(SetProjProp_NameType)},
                            {PropertyID.eProperty.Projection_NameFormat, new SetProperty(SetProjProp_NameFormat)},
                            {PropertyID.eProperty.Projection_UserName, new SetProperty(SetProjProp_UserName)},
                            {PropertyID.eProperty.Projection_AutoUpdate, new SetProperty(SetProjProp_AutoUpdate)},
                            {PropertyID.eProperty.Projection_PresentType, new SetProperty(SetProjProp_PresentType)},
                            {PropertyID.eProperty.Projection_ShowAxisGrid, new SetProperty(SetProjProp_ShowAxisGrid)},
                            {PropertyID.eProperty.Projection_ShowHeaderText, new SetProperty(SetProjProp_ShowHeaderText)},
                            {PropertyID.eProperty.Projection_ShowHiddenLines, new SetProperty(SetProjProp_ShowHiddenLines)},
                            {PropertyID.eProperty.Projection_HiddenLinesScaleSource, new SetProperty(SetProjProp_HiddenLinesScaleSource)},
                            {PropertyID.eProperty.Projection_HiddenLinesScale, new SetProperty(SetProjProp_HiddenLinesScale)},
                            {PropertyID.eProperty.Projection_ShowScaleInHeaderText, new SetProperty(SetProjProp_ShowScaleInHeaderText)},
                            {PropertyID.eProperty.Projection_ShowWelds, new SetProperty(SetProjProp_ShowWelds)},
                            {PropertyID.eProperty.Projection_WeldsPresentType, new SetProperty(SetProjProp_WeldsPresentType)},
                            {PropertyID.eProperty.Projection_TextHeight, new SetProperty(SetProjProp_TextHeight)},
                            {PropertyID.eProperty.Projection_TextStyle, new SetProperty(SetProjProp_TextStyle)}
                        };
            /// <summary>
            /// Top level of the setter lookup, selecting the per-source table. A source with no
            /// entry here yields no setter at all.
            /// </summary>
            private static readonly Dictionary<PropertySourceID.ePropertySource, Dictionary<PropertyID.eProperty, SetProperty>> m_PropertySettersDelegateDict
                        = new Dictionary<PropertySourceID.ePropertySource, Dictionary<PropertyID.eProperty, SetProperty>>
                        {
                            {PropertySourceID.ePropertySource.Projection, m_Projection_PropertySettersDelegateDict},
                            {PropertySourceID.ePropertySource.ObjectType, m_SpecType_PropertySettersDelegateDict},
                            {PropertySourceID.ePropertySource.Object, m_SpecTypeObject_PropertySettersDelegateDict}
                        };

            /// <summary>
            /// Getters for the ObjectType source. These read the settings-wide value and never
            /// touch IsOverriden.
            /// </summary>
            private static readonly Dictionary<PropertyID.eProperty, GetProperty> m_SpecType_PropertyGettersDelegateDict
                        = new Dictionary<PropertyID.eProperty, GetProperty>
                        {   {PropertyID.eProperty.SpecType_PresentType, new GetProperty(GetSpecTypeProp_PresentType)},
                            {PropertyID.eProperty.SpecType_ShowSectionHatch, new GetProperty(GetSpecTypeProp_ShowSectionHatch)},
                            {PropertyID.eProperty.SpecType_ShowHoles, new GetProperty(GetSpecTypeProp_ShowHoles)},
                            {PropertyID.eProperty.SpecType_MarkNoteType_Beam, new GetProperty(GetSpecTypeProp_MarkNoteType)},
                            {PropertyID.eProperty.SpecType_MarkNoteType_Column, new GetProperty(GetSpecTypeProp_MarkNoteType)},
                            {PropertyID.eProperty.SpecType_MarkNoteType_Plate, new GetProperty(GetSpecTypeProp_MarkNoteType)},
                            {PropertyID.eProperty.SpecType_MarkContentType_Beam, new GetProperty(GetSpecTypeProp_MarkContentType)},
                            {PropertyID.eProperty.SpecType_MarkContentType_Column, new GetProperty(GetSpecTypeProp_MarkContentType)},
                            {PropertyID.eProperty.SpecType_MarkContentType_Plate, new GetProperty(GetSpecTypeProp_MarkContentType)},
                            {PropertyID.eProperty.SpecType_MarkNoteType_BoltedConnection, new GetProperty(GetSpecTypeProp_BoltedConnMarkNoteType)},
                            {PropertyID.eProperty.SpecType_MarkContentType_BoltedConnection, new GetProperty(GetSpecTypeProp_BoltedConnMarkContentType)},
                            {PropertyID.eProperty.SpecType_PresentType_BoltedConnection, new GetProperty(GetSpecTypeProp_BoltedConnPresentType)}
                        };
            /// <summary>
            /// Getters for the Object source. Their forwarders pass true, so each read through this
            /// table also refreshes IsOverriden.
            /// </summary>
            private static readonly Dictionary<PropertyID.eProperty, GetProperty> m_SpecTypeObject_PropertyGettersDelegateDict
                        = new Dictionary<PropertyID.eProperty, GetProperty>
                        {   {PropertyID.eProperty.SpecType_PresentType, new GetProperty(GetSpecTypeObjectProp_PresentType)},
                            {PropertyID.eProperty.SpecType_ShowSectionHatch, new GetProperty(GetSpecTypeObjectProp_ShowSectionHatch)},
                            {PropertyID.eProperty.SpecType_ShowHoles, new GetProperty(GetSpecTypeObjectProp_ShowHoles)},
                            {PropertyID.eProperty.SpecType_MarkNoteType_Beam, new GetProperty(GetSpecTypeObjectProp_MarkNoteType)},
                            {PropertyID.eProperty.SpecType_MarkNoteType_Column, new GetProperty(GetSpecTypeObjectProp_MarkNoteType)},
                            {PropertyID.eProperty.SpecType_MarkNoteType_Plate, new GetProperty(GetSpecTypeObjectProp_MarkNoteType)},
                            {PropertyID.eProperty.SpecType_MarkContentType_Beam, new GetProperty(GetSpecTypeObjectProp_MarkContentType)},
                            {PropertyID.eProperty.SpecType_MarkContentType_Column, new GetProperty(GetSpecTypeObjectProp_MarkContentType)},
                            {PropertyID.eProperty.SpecType_MarkContentType_Plate, new GetProperty(GetSpecTypeObjectProp_MarkContentType)},
                            {PropertyID.eProperty.SpecType_MarkNoteType_BoltedConnection, new GetProperty(GetSpecTypeObjectProp_BoltedConnMarkNoteType)},
                            {PropertyID.eProperty.SpecType_MarkContentType_BoltedConnection, new GetProperty(GetSpecTypeObjectProp_BoltedConnMarkContentType)},
                            {PropertyID.eProperty.SpecType_PresentType_BoltedConnection, new GetProperty(GetSpecTypeObjectProp_BoltedConnPresentType)}
                        };
            /// <summary>
            /// Projection getters. Projection_UserName reads the name built by
            /// KmViewInstance.sBuildNameBySettings rather than the stored UserName, and
            /// Projection_FullName is read-only and computed the same way.
            /// </summary>
            private static readonly Dictionary<PropertyID.eProperty, GetProperty> m_Projection_PropertyGettersDelegateDict
                        = new Dictionary<PropertyID.eProperty, GetProperty>
                        {   {PropertyID.eProperty.Projection_Designation, new GetProperty(GetProjProp_Designation)},
                            {PropertyID.eProperty.Projection_NameType, new GetProperty(GetProjProp_NameType)},
                            {PropertyID.eProperty.Projection_NameFormat, new GetProperty(GetProjProp_NameFormat)},
                            {PropertyID.eProperty.Projection_UserName, new GetProperty(GetProjProp_Name)},
                            {PropertyID.eProperty.Projection_FullName, new GetProperty(GetProjProp_FullName)},
                            {PropertyID.eProperty.Projection_AutoUpdate, new GetProperty(GetProjProp_AutoUpdate)},
                            {PropertyID.eProperty.Projection_PresentType, new GetProperty(GetProjProp_PresentType)},
                            {PropertyID.eProperty.Projection_ShowAxisGrid, new GetProperty(GetProjProp_ShowAxisGrid)},
                            {PropertyID.eProperty.Projection_ShowHeaderText, new GetProperty(GetProjProp_ShowHeaderText)},
                            {PropertyID.eProperty.Projection_ShowHiddenLines, new GetProperty(GetProjProp_ShowHiddenLines)},
                            {PropertyID.eProperty.Projection_HiddenLinesScaleSource, new GetProperty(GetProjProp_HiddenLinesScaleSource)},
                            {PropertyID.eProperty.Projection_HiddenLinesScale, new GetProperty(GetProjProp_HiddenLinesScale)},
                            {PropertyID.eProperty.Projection_ShowScaleInHeaderText, new GetProperty(GetProjProp_ShowScaleInHeaderText)},
                            {PropertyID.eProperty.Projection_ShowWelds, new GetProperty(GetProjProp_ShowWelds)},
                            {PropertyID.eProperty.Projection_WeldsPresentType, new GetProperty(GetProjProp_WeldsPresentType)},
                            {PropertyID.eProperty.Projection_TextHeight, new GetProperty(GetProjProp_TextHeight)},
                            {PropertyID.eProperty.Projection_TextStyle, new GetProperty(GetProjProp_TextStyle)}
                        };
            /// <summary>
            /// Top level of the getter lookup, parallel to the setter table.
            /// </summary>
            private static readonly Dictionary<PropertySourceID.ePropertySource, Dictionary<PropertyID.eProperty, GetProperty>> m_PropertyGettersDelegateDict
                        = new Dictionary<PropertySourceID.ePropertySource, Dictionary<PropertyID.eProperty, GetProperty>>
                        {
                            {PropertySourceID.ePropertySource.Projection, m_Projection_PropertyGettersDelegateDict},
                            {PropertySourceID.ePropertySource.ObjectType, m_SpecType_PropertyGettersDelegateDict},
                            {PropertySourceID.ePropertySource.Object, m_SpecTypeObject_PropertyGettersDelegateDict}
                        };

            /// <summary>
            /// Projection properties whose editability depends on other settings. Properties absent
            /// here never have IsReadOnly changed by Update and keep their current flag, false for
            /// a fresh instance.
            /// </summary>
            private static readonly Dictionary<PropertyID.eProperty, SetReadOnly> m_ProjectionReadOnlyDelegatesDict
                        = new Dictionary<PropertyID.eProperty, SetReadOnly>
                        {
                            {PropertyID.eProperty.Projection_Designation,new SetReadOnly(SetReadOnly_Projection_Designation)},
                            {PropertyID.eProperty.Projection_NameType,new SetReadOnly(SetReadOnly_Projection_NameType)},
                            {PropertyID.eProperty.Projection_NameFormat,new SetReadOnly(SetReadOnly_Projection_NameFormat)},
                            {PropertyID.eProperty.Projection_FullName,new SetReadOnly(SetReadOnly_Projection_FullName)},
                            {PropertyID.eProperty.Projection_UserName,new SetReadOnly(SetReadOnly_Projection_UserName)},
                            {PropertyID.eProperty.Projection_ShowScaleInHeaderText,new SetReadOnly(SetReadOnly_Projection_ShowScaleInHeaderText)},
                            {PropertyID.eProperty.Projection_TextHeight,new SetReadOnly(SetReadOnly_Projection_TextHeight)},
                            {PropertyID.eProperty.Projection_TextStyle,new SetReadOnly(SetReadOnly_Projection_TextStyle)},
                            {PropertyID.eProperty.Projection_HiddenLinesScaleSource,new SetReadOnly(SetReadOnly_Projection_HiddenLinesScaleSource)},
                            {PropertyID.eProperty.Projection_HiddenLinesScale,new SetReadOnly(SetReadOnly_Projection_HiddenLinesScale)},
                            {PropertyID.eProperty.Projection_WeldsPresentType,new SetReadOnly(SetReadOnly_Projection_WeldsPresentType)}
                        };

            /// <summary>
            /// For the ObjectType source, only the three mark-content properties have a read-only
            /// rule, all tied to the mark note type.
            /// </summary>
            private static readonly Dictionary<PropertyID.eProperty, SetReadOnly> m_SpecTypeReadOnlyDelegatesDict
                        = new Dictionary<PropertyID.eProperty, SetReadOnly>
                        {
                            {PropertyID.eProperty.SpecType_MarkContentType_Beam,new SetReadOnly(SetReadOnly_SpecType_MarkContentType) },
                            {PropertyID.eProperty.SpecType_MarkContentType_Column,new SetReadOnly(SetReadOnly_SpecType_MarkContentType) },
                            {PropertyID.eProperty.SpecType_MarkContentType_Plate,new SetReadOnly(SetReadOnly_SpecType_MarkContentType) },
                        };

            /// <summary>
            /// Object-source counterpart of the table above. It reads the per-object note type
            /// without touching IsOverriden.
            /// </summary>
            private static readonly Dictionary<PropertyID.eProperty, SetReadOnly> m_SpecTypeObjectReadOnlyDelegatesDict
                        = new Dictionary<PropertyID.eProperty, SetReadOnly>
                        {
                            {PropertyID.eProperty.SpecType_MarkContentType_Beam,new SetReadOnly(SetReadOnly_SpecTypeObject_MarkContentType) },
                            {PropertyID.eProperty.SpecType_MarkContentType_Column,new SetReadOnly(SetReadOnly_SpecTypeObject_MarkContentType) },
                            {PropertyID.eProperty.SpecType_MarkContentType_Plate,new SetReadOnly(SetReadOnly_SpecTypeObject_MarkContentType) },
                        };

            /// <summary>
            /// Top level of the read-only lookup, keyed by property source in the same way as the
            /// getter and setter tables.
            /// </summary>
            private static readonly Dictionary<PropertySourceID.ePropertySource, Dictionary<PropertyID.eProperty, SetReadOnly>> m_ReadOnlyDelegatesDict
                        = new Dictionary<PropertySourceID.ePropertySource, Dictionary<PropertyID.eProperty, SetReadOnly>>
                        {
                            {PropertySourceID.ePropertySource.Projection, m_ProjectionReadOnlyDelegatesDict},
                            {PropertySourceID.ePropertySource.ObjectType, m_SpecTypeReadOnlyDelegatesDict},
                            {PropertySourceID.ePropertySource.Object, m_SpecTypeObjectReadOnlyDelegatesDict}
                        };

            /// <summary>
            /// Runs after all static field initializers, so the two bolted-connection maps already
            /// exist and are already shared by the composite tables when they are filled here.
            /// </summary>
            static GeneralViewModelData()
            {
                // The indexer is used instead of Add, so two flags sharing one localized string do
                // not throw; the later one overwrites the earlier. The map key is the display
                // string and the value is the flag as int.
                foreach (var item in KmBoltedConnectionInstance.GetLocalizedMarkNoteFlags())
                {
                    m_StringToMarkContentType_BoltedConnection[item.Value] = (int)item.Key;
                }

                // Fills presentation choices for bolted connections the same way, with the same
                // last-wins rule for repeated text.
                foreach (var item in KmBoltedConnectionInstance.GetLocalizedViewTypes2D())
                {
                    m_StringToPresentType_BoltedConnection[item.Value] = (int)item.Key;
                }
            }

            /// <summary>
            /// Two-level lookup: the source selects a table and the property selects the delegate.
            /// On any miss it returns false with setter null. Example: source Projection with
            /// Projection_FullName finds the table but no entry, so false.
            /// </summary>
            public static bool GetSetter(PropertySourceID.ePropertySource propSource, PropertyID.eProperty property, out SetProperty setter)
            {
                setter = null;
                if (m_PropertySettersDelegateDict.TryGetValue(propSource, out var generalSetters))
                {
                    if (generalSetters.TryGetValue(property, out setter))
                    {
                        return true;
                    }
                }
                return false;
            }
            /// <summary>
            /// Same two-level lookup over the getter tables. Callers treat false as no value and
            /// leave their state unchanged.
            /// </summary>
            public static bool GetGetter(PropertySourceID.ePropertySource propSource, PropertyID.eProperty property, out GetProperty getter)
            {
                getter = null;
                if (m_PropertyGettersDelegateDict.TryGetValue(propSource, out var generalSetters))
                {
                    if (generalSetters.TryGetValue(property, out getter))
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Walks joint flag, then designation, then property. On success the out value is the
            /// shared static dictionary, not a copy, so changes made to it through
            /// EnumNamesDictionary would show in every row using it.
            /// </summary>
            public static bool GetEnumNamesDict(PropertyID.eProperty property, bool typeOfViewCubeIsJoint, 
                ProjectionSettings.eDesignation designation, out Dictionary<string, int> enumNames)
            {
                // This empty default survives when the first or second lookup misses. If only the
                // innermost lookup misses, TryGetValue overwrites it. In both cases the method
                // returns false and Update_EnumNamesDictionary ignores the out value.
                enumNames = new Dictionary<string, int>();
                
                // Example: a joint cube with designation eNodeNote and property
                // Projection_NameType ends in m_StringToNameTypeDictNodeNote, giving one automatic
                // entry.
                if (m_EnumDict.TryGetValue(typeOfViewCubeIsJoint, out var dict))
                {
                    if (dict.TryGetValue(designation, out var nodeNoteDict))
                    {
                        if (nodeNoteDict.TryGetValue(property, out enumNames))
                        {
                            return true;
                        }
                    }
                }

                return false;
            }

            /// <summary>
            /// Builds string-list choices for properties whose options come from the model instead
            /// of a fixed enum. Only Projection_HiddenLinesScale has a list here, and every other
            /// property returns false.
            /// </summary>
            public static bool GetEnumNamesList(PropertyID.eProperty property, out List<string> enumNames)
            {
                enumNames = new List<string>();

                switch (property)
                {
                    case PropertyID.eProperty.Projection_HiddenLinesScale:
                        {
                            // The scales are read from the current style each time, so the list
                            // follows style changes on the next Update.
                            List<string>? modelScales = McObjectManager.CurrentStyle.GetScales();

                            if (modelScales != null)
                            {
                                foreach (string scale in modelScales)
                                {
                                    // Null or empty scale strings are dropped. For example, three
                                    // scales with one empty give a two-entry list.
                                    if (!string.IsNullOrEmpty(scale))
                                    {
                                        enumNames.Add(scale);
                                    }
                                }
                            }
                            // Returns true even when the style has no scales, so the view model
                            // receives an empty list rather than keeping a stale one.
                            return true;
                        }
                    default:
                        break;
                }

                return false;
            }

            /// <summary>
            /// Looks up the read-only rule for a source and property in two levels. False means the
            /// property has no rule, and Update_ReadOnly then leaves IsReadOnly as it is.
            /// </summary>
            public static bool GetReadOnlySetterDelegate(PropertySourceID.ePropertySource propSource, PropertyID.eProperty property, out SetReadOnly readOnlySetter)
            {
                readOnlySetter = null;
                if (m_ReadOnlyDelegatesDict.TryGetValue(propSource, out var dict))
                {
                    if (dict.TryGetValue(property, out readOnlySetter))
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Static forwarders referenced by the tables above. Each one calls the private
            /// instance method of the same name on the view model passed in, so the instance
            /// methods hold all the logic.
            /// </summary>
            private static void SetProjProp_Designation(KmProjectionPropertyViewModel vm, object value) => vm.SetProjProp_Designation(value);
            private static void SetProjProp_NameType(KmProjectionPropertyViewModel vm, object value) => vm.SetProjProp_NameType(value);
            private static void SetProjProp_NameFormat(KmProjectionPropertyViewModel vm, object value) => vm.SetProjProp_NameFormat(value);
            private static void SetProjProp_UserName(KmProjectionPropertyViewModel vm, object value) => vm.SetProjProp_UserName(value);
            private static void SetProjProp_AutoUpdate(KmProjectionPropertyViewModel vm, object value) => vm.SetProjProp_AutoUpdate(value);
            private static void SetProjProp_PresentType(KmProjectionPropertyViewModel vm, object value) => vm.SetProjProp_PresentType(value);
            private static void SetProjProp_ShowAxisGrid(KmProjectionPropertyViewModel vm, object value) => vm.SetProjProp_ShowAxisGrid(value);
            private static void SetProjProp_ShowHeaderText(KmProjectionPropertyViewModel vm, object value) => vm.SetProjProp_ShowHeaderText(value);
            private static void SetProjProp_ShowHiddenLines(KmProjectionPropertyViewModel vm, object value) => vm.SetProjProp_ShowHiddenLines(value);
            private static void SetProjProp_HiddenLinesScaleSource(KmProjectionPropertyViewModel vm, object value) => vm.SetProjProp_HiddenLinesScaleSource(value);
            private static void SetProjProp_HiddenLinesScale(KmProjectionPropertyViewModel vm, object value) => vm.SetProjProp_HiddenLinesScale(value);
            private static void SetProjProp_ShowScaleInHeaderText(KmProjectionPropertyViewModel vm, object value) => vm.SetProjProp_ShowScaleInHeaderText(value);
            private static void SetProjProp_ShowWelds(KmProjectionPropertyViewModel vm, object value) => vm.SetProjProp_ShowWelds(value);
            private static void SetProjProp_WeldsPresentType(KmProjectionPropertyViewModel vm, object value) => vm.SetProjProp_WeldsPresentType(value);
            private static void SetProjProp_TextHeight(KmProjectionPropertyViewModel vm, object value) => vm.SetProjProp_TextHeight(value);
            private static void SetProjProp_TextStyle(KmProjectionPropertyViewModel vm, object value) => vm.SetProjProp_TextStyle(value);
            /// <summary>
            /// Projection getter forwarders. Projection_UserName maps to GetProjProp_Name, so that
            /// row shows the built name.
            /// </summary>
            private static object GetProjProp_Designation(KmProjectionPropertyViewModel vm) => vm.GetProjProp_Designation();
            private static object GetProjProp_NameType(KmProjectionPropertyViewModel vm) => vm.GetProjProp_NameType();
            private static object GetProjProp_NameFormat(KmProjectionPropertyViewModel vm) => vm.GetProjProp_NameFormat();
            private static object GetProjProp_Name(KmProjectionPropertyViewModel vm) => vm.GetProjProp_Name();
            private static object GetProjProp_FullName(KmProjectionPropertyViewModel vm) => vm.GetProjProp_FullName();
            private static object GetProjProp_AutoUpdate(KmProjectionPropertyViewModel vm) => vm.GetProjProp_AutoUpdate();
            private static object GetProjProp_PresentType(KmProjectionPropertyViewModel vm) => vm.GetProjProp_PresentType();
            private static object GetProjProp_ShowAxisGrid(KmProjectionPropertyViewModel vm) => vm.GetProjProp_ShowAxisGrid();
            private static object GetProjProp_ShowHeaderText(KmProjectionPropertyViewModel vm) => vm.GetProjProp_ShowHeaderText();
            private static object GetProjProp_ShowHiddenLines(KmProjectionPropertyViewModel vm) => vm.GetProjProp_ShowHiddenLines();
            private static object GetProjProp_HiddenLinesScaleSource(KmProjectionPropertyViewModel vm) => vm.GetProjProp_HiddenLinesScaleSource();
            private static object GetProjProp_HiddenLinesScale(KmProjectionPropertyViewModel vm) => vm.GetProjProp_HiddenLinesScale();
            private static object GetProjProp_ShowScaleInHeaderText(KmProjectionPropertyViewModel vm) => vm.GetProjProp_ShowScaleInHeaderText();
            private static object GetProjProp_ShowWelds(KmProjectionPropertyViewModel vm) => vm.GetProjProp_ShowWelds();
            private static object GetProjProp_WeldsPresentType(KmProjectionPropertyViewModel vm) => vm.GetProjProp_WeldsPresentType();
            private static object GetProjProp_TextHeight(KmProjectionPropertyViewModel vm) => vm.GetProjProp_TextHeight();
            private static object GetProjProp_TextStyle(KmProjectionPropertyViewModel vm) => vm.GetProjProp_TextStyle();

            /// <summary>
            /// Read-only forwarders call instance methods that assign IsReadOnly directly.
            /// </summary>
            private static void SetReadOnly_Projection_Designation(KmProjectionPropertyViewModel vm) => vm.SetReadOnly_Projection_Designation();
            private static void SetReadOnly_Projection_NameType(KmProjectionPropertyViewModel vm) => vm.SetReadOnly_Projection_NameType();
            private static void SetReadOnly_Projection_NameFormat(KmProjectionPropertyViewModel vm) => vm.SetReadOnly_Projection_NameFormat();
            private static void SetReadOnly_Projection_FullName(KmProjectionPropertyViewModel vm) => vm.SetReadOnly_Projection_FullName();
            private static void SetReadOnly_Projection_UserName(KmProjectionPropertyViewModel vm) => vm.SetReadOnly_Projection_UserName();
            private static void SetReadOnly_Projection_ShowScaleInHeaderText(KmProjectionPropertyViewModel vm) => vm.SetReadOnly_Projection_ShowScaleInHeaderText();
            private static void SetReadOnly_Projection_TextHeight(KmProjectionPropertyViewModel vm) => vm.SetReadOnly_Projection_TextHeight();
            private static void SetReadOnly_Projection_TextStyle(KmProjectionPropertyViewModel vm) => vm.SetReadOnly_Projection_TextStyle();
            private static void SetReadOnly_Projection_HiddenLinesScaleSource(KmProjectionPropertyViewModel vm) => vm.SetReadOnly_Projection_HiddenLinesScaleSource();
            private static void SetReadOnly_Projection_HiddenLinesScale(KmProjectionPropertyViewModel vm) => vm.SetReadOnly_Projection_HiddenLinesScale();
            private static void SetReadOnly_Projection_WeldsPresentType(KmProjectionPropertyViewModel vm) => vm.SetReadOnly_Projection_WeldsPresentType();

            /// <summary>
            /// The ObjectType and Object sources use separate rules because they read the note type
            /// from different levels of the settings.
            /// </summary>
            private static void SetReadOnly_SpecType_MarkContentType(KmProjectionPropertyViewModel vm) => vm.SetReadOnly_SpecType_MarkContentType();
            private static void SetReadOnly_SpecTypeObject_MarkContentType(KmProjectionPropertyViewModel vm) => vm.SetReadOnly_SpecTypeObject_MarkContentType();

            /// <summary>
            /// ObjectType setter forwarders. Beam, column and plate share one instance method per
            /// kind of value.
            /// </summary>
            private static void SetSpecTypeProp_PresentType(KmProjectionPropertyViewModel vm, object value) => vm.SetSpecTypeProp_PresentType(value);
            private static void SetSpecTypeProp_ShowSectionHatch(KmProjectionPropertyViewModel vm, object value) => vm.SetSpecTypeProp_ShowSectionHatch(value);
            private static void SetSpecTypeProp_ShowHoles(KmProjectionPropertyViewModel vm, object value) => vm.SetSpecTypeProp_ShowHoles(value);
            private static void SetSpecTypeProp_MarkNoteType(KmProjectionPropertyViewModel vm, object value) => vm.SetSpecTypeProp_MarkNoteType(value);
            private static void SetSpecTypeProp_MarkContentType(KmProjectionPropertyViewModel vm, object value) => vm.SetSpecTypeProp_MarkContentType(value);
            private static void SetSpecTypeProp_BoltedConnMarkNoteType(KmProjectionPropertyViewModel vm, object value) => vm.SetSpecTypeProp_BoltedConnMarkNoteType(value);
            private static void SetSpecTypeProp_BoltedConnMarkContentType(KmProjectionPropertyViewModel vm, object value) => vm.SetSpecTypeProp_BoltedConnMarkContentType(value);
            private static void SetSpecTypeProp_BoltedConnPresentType(KmProjectionPropertyViewModel vm, object value) => vm.SetSpecTypeProp_BoltedConnPresentType(value);

            /// <summary>
            /// ObjectType getter forwarders, reading settings-wide values.
            /// </summary>
            private static object GetSpecTypeProp_PresentType(KmProjectionPropertyViewModel vm) => vm.GetSpecTypeProp_PresentType();
            private static object GetSpecTypeProp_ShowSectionHatch(KmProjectionPropertyViewModel vm) => vm.GetSpecTypeProp_ShowSectionHatch();
            private static object GetSpecTypeProp_ShowHoles(KmProjectionPropertyViewModel vm) => vm.GetSpecTypeProp_ShowHoles();
            private static object GetSpecTypeProp_MarkNoteType(KmProjectionPropertyViewModel vm) => vm.GetSpecTypeProp_MarkNoteType();
            private static object GetSpecTypeProp_MarkContentType(KmProjectionPropertyViewModel vm) => vm.GetSpecTypeProp_MarkContentType();
            private static object GetSpecTypeProp_BoltedConnMarkNoteType(KmProjectionPropertyViewModel vm) => vm.GetSpecTypeProp_BoltedConnMarkNoteType();
            private static object GetSpecTypeProp_BoltedConnMarkContentType(KmProjectionPropertyViewModel vm) => vm.GetSpecTypeProp_BoltedConnMarkContentType();
            private static object GetSpecTypeProp_BoltedConnPresentType(KmProjectionPropertyViewModel vm) => vm.GetSpecTypeProp_BoltedConnPresentType();

            /// <summary>
            /// Object setter forwarders, which write per-object overrides.
            /// </summary>
            private static void SetSpecTypeObjectProp_PresentType(KmProjectionPropertyViewModel vm, object value) => vm.SetSpecTypeObjectProp_PresentType(value);
            private static void SetSpecTypeObjectProp_ShowSectionHatch(KmProjectionPropertyViewModel vm, object value) => vm.SetSpecTypeObjectProp_ShowSectionHatch(value);
            private static void SetSpecTypeObjectProp_ShowHoles(KmProjectionPropertyViewModel vm, object value) => vm.SetSpecTypeObjectProp_ShowHoles(value);
            private static void SetSpecTypeObjectProp_MarkNoteType(KmProjectionPropertyViewModel vm, object value) => vm.SetSpecTypeObjectProp_MarkNoteType(value);
            private static void SetSpecTypeObjectProp_MarkContentType(KmProjectionPropertyViewModel vm, object value) => vm.SetSpecTypeObjectProp_MarkContentType(value);
            private static void SetSpecTypeObjectProp_BoltedConnMarkNoteType(KmProjectionPropertyViewModel vm, object value) => vm.SetSpecTypeObjectProp_BoltedConnMarkNoteType(value);
            private static void SetSpecTypeObjectProp_BoltedConnMarkContentType(KmProjectionPropertyViewModel vm, object value) => vm.SetSpecTypeObjectProp_BoltedConnMarkContentType(value);
            private static void SetSpecTypeObjectProp_BoltedConnPresentType(KmProjectionPropertyViewModel vm, object value) => vm.SetSpecTypeObjectProp_BoltedConnPresentType(value);

            /// <summary>
            /// Every Object getter passes true so that IsOverriden follows the value each time the
            /// row is refreshed.
            /// </summary>
            private static object GetSpecTypeObjectProp_PresentType(KmProjectionPropertyViewModel vm) => vm.GetSpecTypeObjectProp_PresentType(true);
            private static object GetSpecTypeObjectProp_ShowSectionHatch(KmProjectionPropertyViewModel vm) => vm.GetSpecTypeObjectProp_ShowSectionHatch(true);
            private static object GetSpecTypeObjectProp_ShowHoles(KmProjectionPropertyViewModel vm) => vm.GetSpecTypeObjectProp_ShowHoles(true);
            private static object GetSpecTypeObjectProp_MarkNoteType(KmProjectionPropertyViewModel vm) => vm.GetSpecTypeObjectProp_MarkNoteType(true);
            private static object GetSpecTypeObjectProp_MarkContentType(KmProjectionPropertyViewModel vm) => vm.GetSpecTypeObjectProp_MarkContentType(true);
            private static object GetSpecTypeObjectProp_BoltedConnMarkNoteType(KmProjectionPropertyViewModel vm) => vm.GetSpecTypeObjectProp_BoltedConnMarkNoteType(true);
            private static object GetSpecTypeObjectProp_BoltedConnMarkContentType(KmProjectionPropertyViewModel vm) => vm.GetSpecTypeObjectProp_BoltedConnMarkContentType(true);
            private static object GetSpecTypeObjectProp_BoltedConnPresentType(KmProjectionPropertyViewModel vm) => vm.GetSpecTypeObjectProp_BoltedConnPresentType(true);
        }

        /// <summary>
        /// Supplies the ProjectionSettings, view instance and view cube read by every getter and
        /// setter, and receives the AddState call after each accepted change.
        /// </summary>
        private IPropertyVMSupport m_DialogVM;

        /// <summary>
        /// Identifies the property and its source. Its runtime type matters: SpecTypeSourceID and
        /// BoltConnCompPropertyID casts decide which settings and IDs are used.
        /// </summary>
        private PropertyID m_PropID;

        private string m_DisplayName = string.Empty;

        private string m_GroupName = string.Empty;

        /// <summary>
        /// Last value read through the getter table. Writing Value does not assign this field; it
        /// changes only when Update_Value stores a value read back from the settings.
        /// </summary>
        private object m_Value;

        private bool m_IsReadOnly;

        /// <summary>
        /// Set only by the Object-source getters, from the per-object override flag returned by the
        /// specification settings.
        /// </summary>
        private bool m_IsOverriden;

        /// <summary>
        /// Starts as an empty dictionary so a property without choices binds to an empty map rather
        /// than null.
        /// </summary>
        private Dictionary<string, int> m_EnumNamesDictionary = new Dictionary<string, int>();

        /// <summary>
        /// Empty until GetEnumNamesList supplies scales for the hidden-lines scale property.
        /// </summary>
        private List<string> m_EnumNamesList = new List<string>();

        /// <summary>
        /// Builds a live row: stores the dialog and property, takes the localized display name when
        /// the PropertyID is present, then runs Update to pull the value, group, read-only state
        /// and choices.
        /// </summary>
        public KmProjectionPropertyViewModel(IPropertyVMSupport dialogVM, PropertyID propID)
        {
            m_DialogVM = dialogVM;

            m_PropID = propID;

            if (m_PropID != null)
            {
                m_DisplayName = m_PropID.GetLocalName();
            }

            // Update needs m_DialogVM and m_PropID, so it runs after both are assigned.
            Update();
        }

        /// <summary>
        /// Builds a row around a value given by the caller without calling Update. GroupName,
        /// IsReadOnly, IsOverriden and both choice collections keep their defaults until Update is
        /// called.
        /// </summary>
        public KmProjectionPropertyViewModel(IPropertyVMSupport dialogVM, PropertyID propID, object value)
        {
            m_DialogVM = dialogVM;

            m_PropID = propID;

            m_Value = value;

            if (m_PropID != null)
            {
                m_DisplayName = m_PropID.GetLocalName();
            }
        }

        public IPropertyVMSupport DialogVM => m_DialogVM;

        public PropertyID PropID => m_PropID;

        public string DisplayName => m_DisplayName;

        /// <summary>
        /// Set by Update from GetGroupName. Change notification is raised only when the text
        /// differs.
        /// </summary>
        public string GroupName
        {
            get => m_GroupName;
            set
            {
                if (value != m_GroupName)
                {
                    m_GroupName = value;

                    NotifyPropertyChanged(() => GroupName);
                }
            }
        }

        /// <summary>
        /// The setter does not store the value. It sends it to the matching setting through
        /// SetPropertyValue, and the displayed value changes only when Update reads the setting
        /// back.
        /// </summary>
        public object Value
        {
            get => m_Value;
            set
            {
                // This is a comparison of two object references. A different boxed copy of the
                // same value passes it and reaches the setter, which then does its own comparison
                // against the settings.
                if (m_Value != value)
                {
                    SetPropertyValue(value);
                }
            }
        }

        /// <summary>
        /// The private setter lets only the read-only rules change it. A notification is raised
        /// only on a real change.
        /// </summary>
        public bool IsReadOnly
        {
            get => m_IsReadOnly;
            private set
            {
                if (m_IsReadOnly != value)
                {
                    m_IsReadOnly = value;

                    NotifyPropertyChanged(() => IsReadOnly);
                }
            }
        }

        /// <summary>
        /// Private setter, so only the Object-source getters update it, each time they run with
        /// setIsOverriden true.
        /// </summary>
        public bool IsOverriden
        {
            get => m_IsOverriden;
            private set
            {
                if (m_IsOverriden != value)
                {
                    m_IsOverriden = value;

                    NotifyPropertyChanged(() => IsOverriden);
                }
            }
        }

        /// <summary>
        /// Integer view of Value for enum selectors. The getter returns the enum's numeric value,
        /// or -1 when Value is not an enum, such as a bool, string or null. The setter assigns an
        /// int, so the property setters receive a boxed int.
        /// </summary>
        public int EnumValue
        {
            get
            {
                // Unboxing a boxed enum to int works when its underlying type is int. Example: a
                // boxed eNameType.eUserName returns the number of that member.
                if (Value is System.Enum ob)
                {
                    return (int)Value;
                }

                return -1;
            }

            // Assigning routes through Value, so a choice from EnumNamesDictionary reaches the
            // setter as an int; Enum.IsDefined accepts it and the cast turns it back into the
            // enum.
            set
            {
                Value = value;
            }
        }

        /// <summary>
        /// Display-name-to-int map bound by the view. It is replaced as a whole by
        /// Update_EnumNamesDictionary, and the notification is raised only when a different
        /// dictionary instance is assigned.
        /// </summary>
        public Dictionary<string, int> EnumNamesDictionary
        {
            get => m_EnumNamesDictionary;
            set
            {
                if (m_EnumNamesDictionary != value)
                {
                    m_EnumNamesDictionary = value;

                    NotifyPropertyChanged(() => EnumNamesDictionary);
                }
            }
        }

        /// <summary>
        /// String choices for properties fed from the style, currently the hidden-lines scale. It
        /// is replaced as a whole, like the dictionary above.
        /// </summary>
        public List<string> EnumNamesList
        {
            get => m_EnumNamesList;
            set
            {
                if (m_EnumNamesList != value)
                {
                    m_EnumNamesList = value;

                    NotifyPropertyChanged(() => EnumNamesList);
                }
            }
        }

        /// <summary>
        /// Stores a freshly read value and notifies both Value and EnumValue, because EnumValue is
        /// derived from it.
        /// </summary>
        private void Update_Value(object value)
        {
            // The first read always stores the value. Later reads store it only if the runtime
            // type matches the previous one and the object reference differs, so a getter that
            // changes its returned type is ignored after the first read.
            if (m_Value == null || (m_Value.GetType() == value.GetType() && m_Value != value))
            {
                m_Value = value;

                NotifyPropertyChanged(() => Value);
                NotifyPropertyChanged(() => EnumValue);
            }
        }

        /// <summary>
        /// Resolves the setter from source and property and invokes it. A missing entry does
        /// nothing, which is how computed rows such as Projection_FullName stay unchanged.
        /// </summary>
        private void SetPropertyValue(object value)
        {
            if (GeneralViewModelData.GetSetter(m_PropID.PropSourceID.PropertySource, m_PropID.Property, out var setter))
            {
                setter.Invoke(this, value);
            }
        }

        /// <summary>
        /// Re-reads everything shown for this row. The order puts the value first, then the group,
        /// read-only flag and choice lists; the read-only rules and choice selection read the
        /// settings directly, so they see the same state.
        /// </summary>
        public void Update()
        {
            // A null from the getter, or no getter at all, leaves the previous value in place.
            if (GetPropertyValue(out var value))
            {
                Update_Value(value);
            }

            // Group name depends only on the property key, not on the current settings.
            GroupName = GeneralViewModelData.GetGroupName(PropID.Property);

            // Other rows' settings can change this row's editability, for example toggling the
            // header text, so the flag is recomputed on every Update.
            Update_ReadOnly();

            // The choice list depends on the current designation and cube type, so it is rebuilt
            // each Update as well.
            Update_EnumNamesDictionary();

            Update_EnumNameslist();
        }

        /// <summary>
        /// Calls the read-only rule for this source and property. Properties without a rule keep
        /// their current IsReadOnly.
        /// </summary>
        private void Update_ReadOnly()
        {
            if (GeneralViewModelData.GetReadOnlySetterDelegate(m_PropID.PropSourceID.PropertySource, m_PropID.Property, out var setIsReadOnly))
            {
                setIsReadOnly.Invoke(this);
            }
        }

        /// <summary>
        /// Works out whether the view is a joint cube and picks the choice map for this property
        /// under the current designation.
        /// </summary>
        private void Update_EnumNamesDictionary()
        {
            bool typeOfViewCubeIsJoint = false;

            // A view cube takes priority. The view instance's flag is used only when there is no
            // cube, and when neither exists the cube counts as non-joint.
            var viewCube = GetViewCube();

            if(viewCube != null)
            {
                typeOfViewCubeIsJoint = viewCube.ViewCubeType == Km3dViewCube.eViewCubeType.Joint;
            }
            else
            {
                var viewInstance = GetViewInstance();

                if(viewInstance != null)
                {
                    typeOfViewCubeIsJoint = viewInstance.TypeOfVIewCubeIsJoint;
                }
            }

            // Designation is always read from the projection settings, even for specification-type
            // rows, because it selects the second level of the lookup. On a miss the previous
            // dictionary stays.
            if (GeneralViewModelData.GetEnumNamesDict(m_PropID.Property, typeOfViewCubeIsJoint, (ProjectionSettings.eDesignation)GetProjProp_Designation(), out var enumNames))
            {
                EnumNamesDictionary = enumNames;
            }
        }

        /// <summary>
        /// Replaces EnumNamesList only when GetEnumNamesList recognises the property; for other
        /// properties the list keeps its earlier content.
        /// </summary>
        private void Update_EnumNameslist()
        {
            if (GeneralViewModelData.GetEnumNamesList(m_PropID.Property, out var enumNames))
            {
                EnumNamesList = enumNames;
            }
        }

        /// <summary>
        /// Returns true only when a getter exists and returns non-null. The out value stays null
        /// otherwise, and Update then skips Update_Value.
        /// </summary>
        private bool GetPropertyValue(out object value)
        {
            value = null;

            if (GeneralViewModelData.GetGetter(m_PropID.PropSourceID.PropertySource, m_PropID.Property, out var getter))
            {
                value = getter.Invoke(this);
            }

            if (value != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The three accessors below read the dialog view model on each call, so rows always see
        /// its current settings, view instance and cube.
        /// </summary>
        private ProjectionSettings? GetProjectionSettings()
        {
            return m_DialogVM.ProjSettings;
        }

        private KmViewInstance? GetViewInstance()
        {
            return m_DialogVM.ViewInstance;
        }

        private Km3dViewCube? GetViewCube()
        {
            return m_DialogVM.ViewCube;
        }

        /// <summary>
        /// Writes a new designation and enforces its rule: node notes use automatic naming. An
        /// integer that is not a defined eDesignation is ignored without a change or AddState.
        /// </summary>
        private void SetProjProp_Designation(object value)
        {
            var projSettings = GetProjectionSettings();

            // Rejects values Enum.IsDefined does not accept, so a stray integer from the view
            // never reaches the settings.
            if (Enum.IsDefined(typeof(ProjectionSettings.eDesignation), value) == false)
            {
                return;
            }

            var designation = (ProjectionSettings.eDesignation)value;

            // An equal value makes no change and no AddState, so re-selecting the current item has
            // no effect.
            if (projSettings.Designation != designation)
            {
                projSettings.Designation = designation;

                // Switching to node note resets a non-automatic NameType to eAuto in the same
                // step, before AddState, so the recorded state already holds both changes.
                if (projSettings.Designation == ProjectionSettings.eDesignation.eNodeNote && projSettings.NameType != ProjectionSettings.eNameType.eAuto)
                {
                    projSettings.NameType = ProjectionSettings.eNameType.eAuto;
                }

                m_DialogVM.AddState();
            }
        }

        /// <summary>
        /// Sets the name type after an Enum.IsDefined check. The read-only rule blocks this row
        /// under node note, but the setter itself does not check the designation.
        /// </summary>
        private void SetProjProp_NameType(object value)
        {
            var projSettings = GetProjectionSettings();

            if (Enum.IsDefined(typeof(ProjectionSettings.eNameType), value) == false)
            {
                return;
            }

            var nameType = (ProjectionSettings.eNameType)value;

            if (projSettings.NameType != nameType)
            {
                projSettings.NameType = nameType;

                m_DialogVM.AddState();
            }
        }

        /// <summary>
        /// Sets the name format under the same pattern: validate, compare, write, then AddState.
        /// </summary>
        private void SetProjProp_NameFormat(object value)
        {
            var projSettings = GetProjectionSettings();

            if (Enum.IsDefined(typeof(ProjectionSettings.eNameFormat), value) == false)
            {
                return;
            }

            var format = (ProjectionSettings.eNameFormat)value;

            if (projSettings.NameFormat != format)
            {
                projSettings.NameFormat = format;
                m_DialogVM.AddState();
            }
        }

        /// <summary>
        /// Stores the user-given name. A non-string or null value becomes the empty string, so
        /// clearing the field stores empty text.
        /// </summary>
        private void SetProjProp_UserName(object value)
        {
            var projSettings = GetProjectionSettings();

            var userName = value as string ?? string.Empty;

            if (projSettings.UserName != userName)
            {
                projSettings.UserName = userName;

                m_DialogVM.AddState();
            }
        }

        /// <summary>
        /// Bool setting. A null or non-bool value is treated as false, so it can switch the option
        /// off.
        /// </summary>
        private void SetProjProp_AutoUpdate(object value)
        {
            var projSettings = GetProjectionSettings();

            var autoUpdate = (value as bool?) ?? false;

            if (projSettings.AutoUpdate != autoUpdate)
            {
                projSettings.AutoUpdate = autoUpdate;

                m_DialogVM.AddState();
            }
        }

        /// <summary>
        /// Presentation type for the projection, validated against KmPresentType.
        /// </summary>
        private void SetProjProp_PresentType(object value)
        {
            var projSettings = GetProjectionSettings();

            if (Enum.IsDefined(typeof(KmObject.KmPresentType), value) == false)
            {
                return;
            }

            var presentType = (KmObject.KmPresentType)value;

            if (projSettings.PresentType != presentType)
            {
                projSettings.PresentType = presentType;

                m_DialogVM.AddState();
            }
        }

        /// <summary>
        /// Axis grid toggle, where null or non-bool input counts as false.
        /// </summary>
        private void SetProjProp_ShowAxisGrid(object value)
        {
            var projSettings = GetProjectionSettings();

            var showAxisGrid = (value as bool?) ?? false;

            if (projSettings.ShowAxisGrid != showAxisGrid)
            {
                projSettings.ShowAxisGrid = showAxisGrid;

                m_DialogVM.AddState();
            }
        }

        /// <summary>
        /// Header text toggle. Its value controls the read-only state of the designation, naming
        /// and text rows on their next Update.
        /// </summary>
        private void SetProjProp_ShowHeaderText(object value)
        {
            var projSettings = GetProjectionSettings();

            var showHeaderText = (value as bool?) ?? false;

            if (projSettings.ShowHeaderText != showHeaderText)
            {
                projSettings.ShowHeaderText = showHeaderText;

                m_DialogVM.AddState();
            }
        }

        /// <summary>
        /// Hidden lines toggle, which gates the editability of the scale source and scale rows.
        /// </summary>
        private void SetProjProp_ShowHiddenLines(object value)
        {
            var projSettings = GetProjectionSettings();

            var showHL = (value as bool?) ?? false;

            if (projSettings.ShowHiddenLines != showHL)
            {
                projSettings.ShowHiddenLines = showHL;

                m_DialogVM.AddState();
            }
        }

        /// <summary>
        /// Hidden-lines scale source, validated as eHiddenLinesScaleSource. Choosing eUser makes
        /// the scale row editable on its next Update.
        /// </summary>
        private void SetProjProp_HiddenLinesScaleSource(object value)
        {
            var projSettings = GetProjectionSettings();

            if (Enum.IsDefined(typeof(ProjectionSettings.eHiddenLinesScaleSource), value) == false)
            {
                return;
            }

            var source = (ProjectionSettings.eHiddenLinesScaleSource)value;

            if (projSettings.HiddenLinesScaleSource != source)
            {
                projSettings.HiddenLinesScaleSource = source;

                m_DialogVM.AddState();
            }
        }

        /// <summary>
        /// Stores the scale as text, as offered by EnumNamesList; null or non-string becomes empty.
        /// </summary>
        private void SetProjProp_HiddenLinesScale(object value)
        {
            var projSettings = GetProjectionSettings();

            var scale = value as string ?? string.Empty;

            if (projSettings.HiddenLinesScale != scale)
            {
                projSettings.HiddenLinesScale = scale;

                m_DialogVM.AddState();
            }
        }

        /// <summary>
        /// Controls whether the scale appears in the header text, with null or non-bool input read
        /// as false.
        /// </summary>
        private void SetProjProp_ShowScaleInHeaderText(object value)
        {
            var projSettings = GetProjectionSettings();

            var show = (value as bool?) ?? false;

            if (projSettings.ShowScaleInHeaderText != show)
            {
                projSettings.ShowScaleInHeaderText = show;

                m_DialogVM.AddState();
            }
        }

        /// <summary>
        /// Welds toggle, which gates the weld presentation row.
        /// </summary>
        private void SetProjProp_ShowWelds(object value)
        {
            var projSettings = GetProjectionSettings();

            var showWelds = (value as bool?) ?? false;

            if (projSettings.ShowWelds != showWelds)
            {
                projSettings.ShowWelds = showWelds;

                m_DialogVM.AddState();
            }
        }

        /// <summary>
        /// Any defined KmPresentType is accepted here, including the one missing from the weld
        /// choice list.
        /// </summary>
        private void SetProjProp_WeldsPresentType(object value)
        {
            var projSettings = GetProjectionSettings();

            if (Enum.IsDefined(typeof(KmObject.KmPresentType), value) == false)
            {
                return;
            }

            var presentType = (KmObject.KmPresentType)value;

            if (projSettings.WeldsPresentType != presentType)
            {
                projSettings.WeldsPresentType = presentType;

                m_DialogVM.AddState();
            }
        }

        /// <summary>
        /// Sets the header text height. A non-double value becomes 0.0 and is then judged by the
        /// same test as real input.
        /// </summary>
        private void SetProjProp_TextHeight(object value)
        {
            var projSettings = GetProjectionSettings();

            var height = (value as double?) ?? 0.0;

            // The value is written only when Pelvira.Util.FGE accepts it against 0.0 and FNE
            // reports it different from the stored height. If either test fails, nothing is stored
            // and AddState is not called.
            if (Pelvira.Util.FGE(height, 0.0) && Pelvira.Util.FNE(height, projSettings.TextHeight))
            {
                projSettings.TextHeight = height;

                m_DialogVM.AddState();
            }
        }

        /// <summary>
        /// Stores the text style name, with null or non-string input turned into the empty string.
        /// </summary>
        private void SetProjProp_TextStyle(object value)
        {
            var projSettings = GetProjectionSettings();

            var style = value as string ?? string.Empty;

            if (projSettings.TextStyle != style)
            {
                projSettings.TextStyle = style;

                m_DialogVM.AddState();
            }
        }

        /// <summary>
        /// Projection getters return the stored setting boxed as object. The read-only rules cast
        /// these back to nullable types.
        /// </summary>
        private object? GetProjProp_Designation()
        {
            var projSettings = GetProjectionSettings();
            return projSettings.Designation;
        }

        private object? GetProjProp_NameType()
        {
            var projSettings = GetProjectionSettings();
            return projSettings.NameType;
        }

        private object? GetProjProp_NameFormat()
        {
            var projSettings = GetProjectionSettings();
            return projSettings.NameFormat;
        }

        /// <summary>
        /// Returns the short name produced by sBuildNameBySettings from the cube, instance and
        /// settings, or the empty string when building fails. This row shows the computed name, not
        /// necessarily the stored UserName.
        /// </summary>
        private object? GetProjProp_Name()
        {
            var projSettings = GetProjectionSettings();

            var viewInstance = GetViewInstance();

            // The same builder yields full, short and main names, and this getter keeps only the
            // short one.
            if (KmViewInstance.sBuildNameBySettings(GetViewCube(), viewInstance, projSettings, out var fullName, out var name, out var mainName))
            {
                return name;
            }

            return string.Empty;
        }

        /// <summary>
        /// Same build as above but returns the full name. This row has no setter and its read-only
        /// rule always locks it.
        /// </summary>
        private object? GetProjProp_FullName()
        {
            var projSettings = GetProjectionSettings();

            var viewInstance = GetViewInstance();

            if (KmViewInstance.sBuildNameBySettings(GetViewCube(), viewInstance, projSettings, out var fullName, out var name, out var mainName))
            {
                return fullName;
            }

            return string.Empty;
        }

        /// <summary>
        /// The remaining getters read the matching field from the current projection settings.
        /// </summary>
        private object? GetProjProp_AutoUpdate()
        {
            var projSettings = GetProjectionSettings();
            return projSettings.AutoUpdate;
        }

        private object? GetProjProp_PresentType()
        {
            var projSettings = GetProjectionSettings();
            return projSettings.PresentType;
        }

        private object GetProjProp_ShowAxisGrid()
        {
            var projSettings = GetProjectionSettings();
            return projSettings.ShowAxisGrid;
        }

        private object? GetProjProp_ShowHeaderText()
        {
            var projSettings = GetProjectionSettings();
            return projSettings.ShowHeaderText;
        }

        private object? GetProjProp_ShowHiddenLines()
        {
            var projSettings = GetProjectionSettings();
            return projSettings.ShowHiddenLines;
        }

        private object? GetProjProp_HiddenLinesScaleSource()
        {
            var projSettings = GetProjectionSettings();
            return projSettings.HiddenLinesScaleSource;
        }

        private object? GetProjProp_HiddenLinesScale()
        {
            var projSettings = GetProjectionSettings();
            return projSettings.HiddenLinesScale;
        }

        private object? GetProjProp_ShowScaleInHeaderText()
        {
            var projSettings = GetProjectionSettings();
            return projSettings.ShowScaleInHeaderText;
        }

        private object? GetProjProp_ShowWelds()
        {
            var projSettings = GetProjectionSettings();
            return projSettings.ShowWelds;
        }

        private object? GetProjProp_WeldsPresentType()
        {
            var projSettings = GetProjectionSettings();
            return projSettings.WeldsPresentType;
        }

        private object? GetProjProp_TextHeight()
        {
            var projSettings = GetProjectionSettings();
            return projSettings.TextHeight;
        }

        private object? GetProjProp_TextStyle()
        {
            var projSettings = GetProjectionSettings();
            return projSettings.TextStyle;
        }


        /// <summary>
        /// Resolves the specification-type settings this row edits: projection settings from the
        /// dialog, the source ID as SpecTypeSourceID, and its entry in SpecTypeSettingsDict.
        /// Returns false at the first missing link, leaving later outs null.
        /// </summary>
        private bool TryGetSpecTypeSettings(out ProjectionSettings projSettings, out SpecTypeSourceID specTypeSourceID, out SpecTypeSettings specTypeSettings)
        {
            projSettings = null;
            specTypeSourceID = null;
            specTypeSettings = null;

            projSettings = GetProjectionSettings();

            // No projection settings means no specification settings, so callers fall back to
            // defaults or skip the write.
            if (projSettings == null)
            {
                return false;
            }

            // Only sources of type SpecTypeSourceID carry a SettingsID and ObjectID. A
            // Projection-source PropertyID fails here.
            specTypeSourceID = m_PropID.PropSourceID as SpecTypeSourceID;

            if (specTypeSourceID == null)
            {
                return false;
            }

            // A SettingsID missing from the dictionary leaves specTypeSettings null and returns
            // false.
            if (projSettings.SpecTypeSettingsDict.TryGetValue(specTypeSourceID.SettingsID, out specTypeSettings) == false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sets the settings-wide presentation type after resolving the settings and checking the
        /// enum value. It writes and calls AddState only when the value differs from the one
        /// currently returned.
        /// </summary>
        private void SetSpecTypeProp_PresentType(object value)
        {
            if (TryGetSpecTypeSettings(out var projSettings, out var soourceID, out var specTypeSettings) == false)
            {
                return;
            }

            if (Enum.IsDefined(typeof(KmObject.KmPresentType), value) == false)
            {
                return;
            }

            var presentType = (KmObject.KmPresentType)value;

            // The second out of the Get method is discarded here; the settings-wide setters
            // compare only the value.
            specTypeSettings.GetPresentType(out var curReturnValue, out _);

            if (curReturnValue != presentType)
            {
                specTypeSettings.SetPresentType(presentType);

                m_DialogVM.AddState();
            }
        }

        /// <summary>
        /// Bool setters for specification types treat null or non-bool input as false, like the
        /// projection toggles.
        /// </summary>
        private void SetSpecTypeProp_ShowSectionHatch(object value)
        {
            if (TryGetSpecTypeSettings(out var projSettings, out var soourceID, out var specTypeSettings) == false)
            {
                return;
            }

            var show = (value as bool?) ?? false;

            specTypeSettings.GetShowSectionHatch(out var curReturnValue, out var _);

            if (curReturnValue != show)
            {
                specTypeSettings.SetShowSectionHatch(show);

                m_DialogVM.AddState();
            }
        }

        private void SetSpecTypeProp_ShowHoles(object value)
        {
            if (TryGetSpecTypeSettings(out var projSettings, out var soourceID, out var specTypeSettings) == false)
            {
                return;
            }

            var show = (value as bool?) ?? false;

            specTypeSettings.GetShowHoles(out var curReturnValue, out var _);

            if (curReturnValue != show)
            {
                specTypeSettings.SetShowHoles(show);

                m_DialogVM.AddState();
            }
        }

        /// <summary>
        /// One method serves the beam, column and plate note-type rows. Which settings it changes
        /// comes from the row's SpecTypeSourceID, not from the property key.
        /// </summary>
        private void SetSpecTypeProp_MarkNoteType(object value)
        {
            if (TryGetSpecTypeSettings(out var projSettings, out var soourceID, out var specTypeSettings) == false)
            {
                return;
            }

            if (Enum.IsDefined(typeof(KmObject.KmMarkNoteType), value) == false)
            {
                return;
            }

            var type = (KmObject.KmMarkNoteType)value;

            specTypeSettings.GetMarkNoteType(out var curReturnValue, out var _);

            if (curReturnValue != type)
            {
                specTypeSettings.SetMarkNoteType(type);

                m_DialogVM.AddState();
            }
        }

        /// <summary>
        /// Shared by the three mark-content rows. Its read-only rule locks it when the note type is
        /// text-only.
        /// </summary>
        private void SetSpecTypeProp_MarkContentType(object value)
        {
            if (TryGetSpecTypeSettings(out var projSettings, out var soourceID, out var specTypeSettings) == false)
            {
                return;
            }

            if (Enum.IsDefined(typeof(KmObject.KmMarkContentType), value) == false)
            {
                return;
            }

            var type = (KmObject.KmMarkContentType)value;

            specTypeSettings.GetMarkContentType(out var curReturnValue, out var _);

            if (curReturnValue != type)
            {
                specTypeSettings.SetMarkContentType(type);

                m_DialogVM.AddState();
            }
        }

        /// <summary>
        /// Sets the bolted connection note type after an Enum.IsDefined check on MarkNoteType.
        /// </summary>
        private void SetSpecTypeProp_BoltedConnMarkNoteType(object value)
        {
            if (TryGetSpecTypeSettings(out var projSettings, out var soourceID, out var specTypeSettings) == false)
            {
                return;
            }

            if (Enum.IsDefined(typeof(KmBoltedConnectionInstance.MarkNoteType), value) == false)
            {
                return;
            }

            var type = (KmBoltedConnectionInstance.MarkNoteType)value;

            specTypeSettings.GetBoltedConnMarkNoteType(out var curReturnValue, out var _);

            if (curReturnValue != type)
            {
                specTypeSettings.SetBoltedConnMarkNoteType(type);

                m_DialogVM.AddState();
            }
        }

        /// <summary>
        /// Mark content for bolted connections is a MarkNoteFlags value and is cast without an
        /// Enum.IsDefined check. Combined flag values therefore pass, while a value that is neither
        /// that enum nor its underlying type fails at the cast.
        /// </summary>
        private void SetSpecTypeProp_BoltedConnMarkContentType(object value)
        {
            if (TryGetSpecTypeSettings(out var projSettings, out var soourceID, out var specTypeSettings) == false)
            {
                return;
            }

#pragma warning disable CS8605
            var type = (KmBoltedConnectionInstance.MarkNoteFlags)value;
#pragma warning restore CS8605

            specTypeSettings.GetBoltedConnMarkContentType(out var curReturnValue, out var _);

            if (curReturnValue != type)
            {
                specTypeSettings.SetBoltedConnMarkContentType(type);

                m_DialogVM.AddState();
            }
        }

        /// <summary>
        /// Bolted connection presentation, validated as ViewType2D.
        /// </summary>
        private void SetSpecTypeProp_BoltedConnPresentType(object value)
        {
            if (TryGetSpecTypeSettings(out var projSettings, out var soourceID, out var specTypeSettings) == false)
            {
                return;
            }

            if (Enum.IsDefined(typeof(KmBoltedConnectionInstance.ViewType2D), value) == false)
            {
                return;
            }

            var type = (KmBoltedConnectionInstance.ViewType2D)value;

            specTypeSettings.GetBoltedConnPresentType(out var curReturnValue, out var _);

            if (curReturnValue != type)
            {
                specTypeSettings.SetBoltedConnPresentType(type);

                m_DialogVM.AddState();
            }
        }

        /// <summary>
        /// Settings-wide presentation type. kSimple is returned when the settings cannot be
        /// resolved, so the row shows a value instead of staying empty.
        /// </summary>
        private object? GetSpecTypeProp_PresentType()
        {
            var returnValue = KmObject.KmPresentType.kSimple;

            if (TryGetSpecTypeSettings(out var projSettings, out var soourceID, out var specTypeSettings) == false)
            {
                return returnValue;
            }

            specTypeSettings.GetPresentType(out returnValue, out var _);

            return returnValue;
        }

        /// <summary>
        /// Defaults to false when no settings resolve, so an unresolved row reads as off.
        /// </summary>
        private object? GetSpecTypeProp_ShowSectionHatch()
        {
            bool returnValue = false;

            if (TryGetSpecTypeSettings(out var projSettings, out var soourceID, out var specTypeSettings) == false)
            {
                return returnValue;
            }

            specTypeSettings.GetShowSectionHatch(out returnValue, out var _);

            return returnValue;
        }

        private object? GetSpecTypeProp_ShowHoles()
        {
            bool returnValue = false;

            if (TryGetSpecTypeSettings(out var projSettings, out var soourceID, out var specTypeSettings) == false)
            {
                return returnValue;
            }

            specTypeSettings.GetShowHoles(out returnValue, out var _);

            return returnValue;
        }

        /// <summary>
        /// Defaults to kNone when no settings resolve. SetReadOnly_SpecType_MarkContentType reads
        /// this value, so an unresolved row leaves mark content editable.
        /// </summary>
        private object? GetSpecTypeProp_MarkNoteType()
        {
            var returnValue = KmObject.KmMarkNoteType.kNone;

            if (TryGetSpecTypeSettings(out var projSettings, out var soourceID, out var specTypeSettings) == false)
            {
                return returnValue;
            }

            specTypeSettings.GetMarkNoteType(out returnValue, out var _);

            return returnValue;
        }

        /// <summary>
        /// Defaults to kPosition, the first entry of the beam and column content map.
        /// </summary>
        private object? GetSpecTypeProp_MarkContentType()
        {
            var returnValue = KmObject.KmMarkContentType.kPosition;

            if (TryGetSpecTypeSettings(out var projSettings, out var soourceID, out var specTypeSettings) == false)
            {
                return returnValue;
            }

            specTypeSettings.GetMarkContentType(out returnValue, out var _);

            return returnValue;
        }

        private object? GetSpecTypeProp_BoltedConnMarkNoteType()
        {
            var returnValue = KmBoltedConnectionInstance.MarkNoteType.None;

            if (TryGetSpecTypeSettings(out var projSettings, out var soourceID, out var specTypeSettings) == false)
            {
                return returnValue;
            }

            specTypeSettings.GetBoltedConnMarkNoteType(out returnValue, out var _);

            return returnValue;
        }

        /// <summary>
        /// Defaults to MarkNoteFlags.None when settings are missing.
        /// </summary>
        private object? GetSpecTypeProp_BoltedConnMarkContentType()
        {
            var returnValue = KmBoltedConnectionInstance.MarkNoteFlags.None;

            if (TryGetSpecTypeSettings(out var projSettings, out var soourceID, out var specTypeSettings) == false)
            {
                return returnValue;
            }

            specTypeSettings.GetBoltedConnMarkContentType(out returnValue, out var _);

            return returnValue;
        }

        /// <summary>
        /// Defaults to ViewType2D.Full when settings are missing.
        /// </summary>
        private object? GetSpecTypeProp_BoltedConnPresentType()
        {
            var returnValue = KmBoltedConnectionInstance.ViewType2D.Full;

            if (TryGetSpecTypeSettings(out var projSettings, out var soourceID, out var specTypeSettings) == false)
            {
                return returnValue;
            }

            specTypeSettings.GetBoltedConnPresentType(out returnValue, out var _);

            return returnValue;
        }


        /// <summary>
        /// Per-object setters write an override for the source's ObjectID. The object-level Get
        /// returns the effective value directly, and the write happens only when it differs.
        /// </summary>
        private void SetSpecTypeObjectProp_PresentType(object value)
        {
            if (TryGetSpecTypeSettings(out var projSettings, out var soourceID, out var specTypeSettings) == false)
            {
                return;
            }

            // ObjectID comes from the same SpecTypeSourceID that selected the settings, so the
            // override is stored in that settings entry.
            var id = soourceID.ObjectID;

            if (Enum.IsDefined(typeof(KmObject.KmPresentType), value) == false)
            {
                return;
            }

            var presentType = (KmObject.KmPresentType)value;

            // Comparing against the effective value means choosing the value the object already
            // shows does not create an override.
            var curReturnValue = specTypeSettings.GetPresentType(id, out var _);

            if (curReturnValue != presentType)
            {
                specTypeSettings.SetPresentType(id, presentType);

                m_DialogVM.AddState();
            }
        }

        /// <summary>
        /// Per-object section hatch, with null or non-bool input read as false, as in the
        /// settings-wide version.
        /// </summary>
        private void SetSpecTypeObjectProp_ShowSectionHatch(object value)
        {
            if (TryGetSpecTypeSettings(out var projSettings, out var soourceID, out var specTypeSettings) == false)
            {
                return;
            }

            var id = soourceID.ObjectID;

            var show = (value as bool?) ?? false;

            var curReturnValue = specTypeSettings.GetShowSectionHatch(id, out var _);

            if (curReturnValue != show)
            {
                specTypeSettings.SetShowSectionHatch(id, show);

                m_DialogVM.AddState();
            }
        }

        private void SetSpecTypeObjectProp_ShowHoles(object value)
        {
            if (TryGetSpecTypeSettings(out var projSettings, out var soourceID, out var specTypeSettings) == false)
            {
                return;
            }

            var id = soourceID.ObjectID;

            var show = (value as bool?) ?? false;

            var curReturnValue = specTypeSettings.GetShowHoles(id, out var _);

            if (curReturnValue != show)
            {
                specTypeSettings.SetShowHoles(id, show);

                m_DialogVM.AddState();
            }
        }

        /// <summary>
        /// Per-object note type. Changing it affects the per-object mark content read-only rule on
        /// the next Update.
        /// </summary>
        private void SetSpecTypeObjectProp_MarkNoteType(object value)
        {
            if (TryGetSpecTypeSettings(out var projSettings, out var soourceID, out var specTypeSettings) == false)
            {
                return;
            }

            var id = soourceID.ObjectID;

            if (Enum.IsDefined(typeof(KmObject.KmMarkNoteType), value) == false)
            {
                return;
            }

            var type = (KmObject.KmMarkNoteType)value;

            var curReturnValue = specTypeSettings.GetMarkNoteType(id, out var _);

            if (curReturnValue != type)
            {
                specTypeSettings.SetMarkNoteType(id, type);

                m_DialogVM.AddState();
            }
        }

        private void SetSpecTypeObjectProp_MarkContentType(object value)
        {
            if (TryGetSpecTypeSettings(out var projSettings, out var soourceID, out var specTypeSettings) == false)
            {
                return;
            }

            var id = soourceID.ObjectID;

            if (Enum.IsDefined(typeof(KmObject.KmMarkContentType), value) == false)
            {
                return;
            }

            var type = (KmObject.KmMarkContentType)value;

            var curReturnValue = specTypeSettings.GetMarkContentType(id, out var _);

            if (curReturnValue != type)
            {
                specTypeSettings.SetMarkContentType(id, type);

                m_DialogVM.AddState();
            }
        }

        /// <summary>
        /// Per-object bolted connection note type, validated as MarkNoteType.
        /// </summary>
        private void SetSpecTypeObjectProp_BoltedConnMarkNoteType(object value)
        {
            if (TryGetSpecTypeSettings(out var projSettings, out var soourceID, out var specTypeSettings) == false)
            {
                return;
            }

            var id = soourceID.ObjectID;

            if (Enum.IsDefined(typeof(KmBoltedConnectionInstance.MarkNoteType), value) == false)
            {
                return;
            }

            var type = (KmBoltedConnectionInstance.MarkNoteType)value;

            var curReturnValue = specTypeSettings.GetBoltedConnMarkNoteType(id, out var _);

            if (curReturnValue != type)
            {
                specTypeSettings.SetBoltedConnMarkNoteType(id, type);

                m_DialogVM.AddState();
            }
        }

        /// <summary>
        /// Per-object bolted connection mark content is keyed by the connection component ID from a
        /// BoltConnCompPropertyID, not by ObjectID.
        /// </summary>
        private void SetSpecTypeObjectProp_BoltedConnMarkContentType(object value)
        {
            if (TryGetSpecTypeSettings(out var projSettings, out var soourceID, out var specTypeSettings) == false)
            {
                return;
            }

            // A PropertyID of any other type has no component ID, so the write is skipped and
            // AddState is not called.
            if ((m_PropID as BoltConnCompPropertyID) is not BoltConnCompPropertyID boltConnCompPropertyID)
            {
                return;
            }

#pragma warning disable CS8605
            var type = (KmBoltedConnectionInstance.MarkNoteFlags)value;
#pragma warning restore CS8605

            // Compares against the effective flags for that component and writes only on a
            // difference; the flags are not validated with Enum.IsDefined.
            var curReturnValue = specTypeSettings.GetBoltedConnMarkContentType(boltConnCompPropertyID.BoltedConnectionCompID, out var _);

            if (curReturnValue != type)
            {
                specTypeSettings.SetBoltedConnMarkContentType(boltConnCompPropertyID.BoltedConnectionCompID, type);

                m_DialogVM.AddState();
            }
        }

        /// <summary>
        /// Per-object bolted connection presentation keyed by ObjectID, validated as ViewType2D.
        /// </summary>
        private void SetSpecTypeObjectProp_BoltedConnPresentType(object value)
        {
            if (TryGetSpecTypeSettings(out var projSettings, out var soourceID, out var specTypeSettings) == false)
            {
                return;
            }

            var id = soourceID.ObjectID;

            if (Enum.IsDefined(typeof(KmBoltedConnectionInstance.ViewType2D), value) == false)
            {
                return;
            }

            var type = (KmBoltedConnectionInstance.ViewType2D)value;

            var curReturnValue = specTypeSettings.GetBoltedConnPresentType(id, out var _);

            if (curReturnValue != type)
            {
                specTypeSettings.SetBoltedConnPresentType(id, type);

                m_DialogVM.AddState();
            }
        }

        /// <summary>
        /// Reads the effective per-object value. When setIsOverriden is true it also copies the
        /// override flag into IsOverriden, which the view can use to mark overridden rows.
        /// Unresolved settings return the default and leave IsOverriden unchanged.
        /// </summary>
        private object? GetSpecTypeObjectProp_PresentType(bool setIsOverriden)
        {
            var returnValue = KmObject.KmPresentType.kSimple;

            if (TryGetSpecTypeSettings(out var projSettings, out var soourceID, out var specTypeSettings) == false)
            {
                return returnValue;
            }

            var id = soourceID.ObjectID;

            // The override flag comes back from the same call, so value and flag match.
            returnValue = specTypeSettings.GetPresentType(id, out var isOverriden);

            // Callers that only need the value for another rule pass false, so this row's
            // IsOverriden is not replaced by another property's flag.
            if (setIsOverriden == true)
            {
                IsOverriden = isOverriden;
            }

            return returnValue;
        }

        /// <summary>
        /// Same value-and-flag read for section hatch, returning false when no settings resolve.
        /// </summary>
        private object? GetSpecTypeObjectProp_ShowSectionHatch(bool setIsOverriden)
        {
            bool returnValue = false;

            if (TryGetSpecTypeSettings(out var projSettings, out var soourceID, out var specTypeSettings) == false)
            {
                return returnValue;
            }

            var id = soourceID.ObjectID;

            returnValue = specTypeSettings.GetShowSectionHatch(id, out var isOverriden);

            if (setIsOverriden == true)
            {
                IsOverriden = isOverriden;
            }

            return returnValue;
        }

        private object? GetSpecTypeObjectProp_ShowHoles(bool setIsOverriden)
        {
            bool returnValue = false;

            if (TryGetSpecTypeSettings(out var projSettings, out var soourceID, out var specTypeSettings) == false)
            {
                return returnValue;
            }

            var id = soourceID.ObjectID;

            returnValue = specTypeSettings.GetShowHoles(id, out var isOverriden);

            if (setIsOverriden == true)
            {
                IsOverriden = isOverriden;
            }

            return returnValue;
        }

        /// <summary>
        /// Per-object note type. SetReadOnly_SpecTypeObject_MarkContentType calls it with false to
        /// decide editability without touching IsOverriden.
        /// </summary>
        private object? GetSpecTypeObjectProp_MarkNoteType(bool setIsOverriden)
        {
            var returnValue = KmObject.KmMarkNoteType.kNone;

            if (TryGetSpecTypeSettings(out var projSettings, out var soourceID, out var specTypeSettings) == false)
            {
                return returnValue;
            }

            var id = soourceID.ObjectID;

            returnValue = specTypeSettings.GetMarkNoteType(id, out var isOverriden);

            if (setIsOverriden == true)
            {
                IsOverriden = isOverriden;
            }

            return returnValue;
        }

        /// <summary>
        /// Per-object mark content, returning kPosition when no settings resolve.
        /// </summary>
        private object? GetSpecTypeObjectProp_MarkContentType(bool setIsOverriden)
        {
            var returnValue = KmObject.KmMarkContentType.kPosition;

            if (TryGetSpecTypeSettings(out var projSettings, out var soourceID, out var specTypeSettings) == false)
            {
                return returnValue;
            }

            var id = soourceID.ObjectID;

            returnValue = specTypeSettings.GetMarkContentType(id, out var isOverriden);

            if (setIsOverriden == true)
            {
                IsOverriden = isOverriden;
            }

            return returnValue;
        }

        private object? GetSpecTypeObjectProp_BoltedConnMarkNoteType(bool setIsOverriden)
        {
            var returnValue = KmBoltedConnectionInstance.MarkNoteType.None;

            if (TryGetSpecTypeSettings(out var projSettings, out var soourceID, out var specTypeSettings) == false)
            {
                return returnValue;
            }

            var id = soourceID.ObjectID;

            returnValue = specTypeSettings.GetBoltedConnMarkNoteType(id, out var isOverriden);

            if (setIsOverriden == true)
            {
                IsOverriden = isOverriden;
            }

            return returnValue;
        }

        /// <summary>
        /// Reads component-level flags. The override flag follows the component ID, not ObjectID.
        /// </summary>
        private object? GetSpecTypeObjectProp_BoltedConnMarkContentType(bool setIsOverriden)
        {
            var returnValue = KmBoltedConnectionInstance.MarkNoteFlags.None;

            if (TryGetSpecTypeSettings(out var projSettings, out var soourceID, out var specTypeSettings) == false)
            {
                return returnValue;
            }

            // Without a BoltConnCompPropertyID the default None is returned and IsOverriden stays
            // as it was.
            if ((m_PropID as BoltConnCompPropertyID) is not BoltConnCompPropertyID boltConnCompPropertyID)
            {
                return returnValue;
            }

            returnValue = specTypeSettings.GetBoltedConnMarkContentType(boltConnCompPropertyID.BoltedConnectionCompID, out var isOverriden);

            if (setIsOverriden == true)
            {
                IsOverriden = isOverriden;
            }

            return returnValue;
        }

        /// <summary>
        /// Per-object bolted connection presentation, returning Full when no settings resolve.
        /// </summary>
        private object? GetSpecTypeObjectProp_BoltedConnPresentType(bool setIsOverriden)
        {
            var returnValue = KmBoltedConnectionInstance.ViewType2D.Full;

            if (TryGetSpecTypeSettings(out var projSettings, out var soourceID, out var specTypeSettings) == false)
            {
                return returnValue;
            }

            var id = soourceID.ObjectID;

            returnValue = specTypeSettings.GetBoltedConnPresentType(id, out var isOverriden);

            if (setIsOverriden == true)
            {
                IsOverriden = isOverriden;
            }

            return returnValue;
        }

        /// <summary>
        /// Locks the designation while header text is off. It reads the setting itself, not the
        /// header row, so the order in which rows update does not matter.
        /// </summary>
        private void SetReadOnly_Projection_Designation()
        {
            bool isReadOnly = false;

            // The cast to bool? yields null when the getter returns null, and null compares
            // unequal to false, so the row stays editable in that case.
            if ((bool?)GetProjProp_ShowHeaderText() == false)
            {
                //Заголовок отключён
                isReadOnly = true;
            }

            IsReadOnly = isReadOnly;
        }

        /// <summary>
        /// Name type is locked when the header is off or the designation is node note. Either
        /// condition alone is enough, since each can only set the flag to true.
        /// </summary>
        private void SetReadOnly_Projection_NameType()
        {
            bool isReadOnly = false;

            if ((bool?)GetProjProp_ShowHeaderText() == false)
            {
                //Заголовок отключён
                isReadOnly = true;
            }

            // Matches SetProjProp_Designation, which forces NameType to eAuto for node notes, so
            // this row cannot undo that setting.
            if ((ProjectionSettings.eDesignation?)GetProjProp_Designation() == ProjectionSettings.eDesignation.eNodeNote)
            {
                //Указатель узла фиксирует тип наименования в "eAuto"
                isReadOnly = true;
            }

            IsReadOnly = isReadOnly;
        }

        private void SetReadOnly_Projection_NameFormat()
        {
            bool isReadOnly = false;

            if ((bool?)GetProjProp_ShowHeaderText() == false)
            {
                //Заголовок отключён
                isReadOnly = true;
            }

            IsReadOnly = isReadOnly;
        }

        /// <summary>
        /// The full name is computed, and this row has no setter, so it is always read-only.
        /// </summary>
        private void SetReadOnly_Projection_FullName()
        {
            IsReadOnly = true;
        }

        /// <summary>
        /// The user name is editable only when the header is on and NameType is eUserName. Example:
        /// header on with eAuto gives read-only; header on with eUserName gives editable.
        /// </summary>
        private void SetReadOnly_Projection_UserName()
        {
            bool isReadOnly = false;

            if ((bool?)GetProjProp_ShowHeaderText() == false)
            {
                //Заголовок отключён
                isReadOnly = true;
            }

            // A null name type also counts as not eUserName, so the row locks.
            if ((ProjectionSettings.eNameType?)GetProjProp_NameType() != ProjectionSettings.eNameType.eUserName)
            {
                //В другом режиме имя не редактируется
                isReadOnly = true;
            }

            IsReadOnly = isReadOnly;
        }

        /// <summary>
        /// The scale-in-header, text height and text style rules repeat the header check: read-only
        /// while header text is off.
        /// </summary>
        private void SetReadOnly_Projection_ShowScaleInHeaderText()
        {
            bool isReadOnly = false;

            if ((bool?)GetProjProp_ShowHeaderText() == false)
            {
                //Заголовок отключён
                isReadOnly = true;
            }

            IsReadOnly = isReadOnly;
        }

        private void SetReadOnly_Projection_TextHeight()
        {
            bool isReadOnly = false;

            if ((bool?)GetProjProp_ShowHeaderText() == false)
            {
                //Заголовок отключён
                isReadOnly = true;
            }

            IsReadOnly = isReadOnly;
        }

        private void SetReadOnly_Projection_TextStyle()
        {
            bool isReadOnly = false;

            if ((bool?)GetProjProp_ShowHeaderText() == false)
            {
                //Заголовок отключён
                isReadOnly = true;
            }

            IsReadOnly = isReadOnly;
        }

        /// <summary>
        /// Scale source is editable only while hidden lines are shown.
        /// </summary>
        private void SetReadOnly_Projection_HiddenLinesScaleSource()
        {
            bool isReadOnly = false;

            if ((bool?)GetProjProp_ShowHiddenLines() == false)
            {
                //Невидимые линии отключены
                isReadOnly = true;
            }

            IsReadOnly = isReadOnly;
        }

        /// <summary>
        /// The scale needs both hidden lines on and a user scale source. Example: lines on with
        /// eModel gives read-only; lines on with eUser gives editable.
        /// </summary>
        private void SetReadOnly_Projection_HiddenLinesScale()
        {
            bool isReadOnly = false;

            if ((bool?)GetProjProp_ShowHiddenLines() == false)
            {
                //Невидимые линии отключены
                isReadOnly = true;
            }

            // Any other source, or a null one, locks the row, because the scale then comes from
            // the model, object or sheet instead of the list.
            if ((ProjectionSettings.eHiddenLinesScaleSource?)GetProjProp_HiddenLinesScaleSource() != ProjectionSettings.eHiddenLinesScaleSource.eUser)
            {
                //В другом режиме масштаб невидимых линий не редактируется
                isReadOnly = true;
            }

            IsReadOnly = isReadOnly;
        }

        /// <summary>
        /// The weld presentation row is locked while welds are hidden.
        /// </summary>
        private void SetReadOnly_Projection_WeldsPresentType()
        {
            bool isReadOnly = false;

            if ((bool?)GetProjProp_ShowWelds() == false)
            {
                //Сварные швы не показываются
                isReadOnly = true;
            }

            IsReadOnly = isReadOnly;
        }

        /// <summary>
        /// Settings-wide mark content is locked when the note type is text-only. The same rule
        /// applies to the beam, column and plate rows.
        /// </summary>
        private void SetReadOnly_SpecType_MarkContentType()
        {
            bool isReadOnly = false;

            // If settings are missing, the note getter returns kNone, so the content row stays
            // editable.
            if ((KmObject.KmMarkNoteType?)GetSpecTypeProp_MarkNoteType() == KmObject.KmMarkNoteType.kOnlyTextNote)
            {
                isReadOnly = true;
            }

            IsReadOnly = isReadOnly;
        }

        /// <summary>
        /// Per-object version, reading the object's effective note type with false so this row's
        /// IsOverriden keeps reflecting its own mark content.
        /// </summary>
        private void SetReadOnly_SpecTypeObject_MarkContentType()
        {
            bool isReadOnly = false;

            // The override status of the note type does not matter here; only its effective value
            // decides the lock.
            if ((KmObject.KmMarkNoteType?)GetSpecTypeObjectProp_MarkNoteType(false) == KmObject.KmMarkNoteType.kOnlyTextNote)
            {
                isReadOnly = true;
            }

            IsReadOnly = isReadOnly;
        }
    }
}
