using System.Collections.Generic;
using Pelvira;
using McKM.UI.Models;

namespace McKM.UI.ViewModels
{
    /// <summary>
    /// Base of the edit dialogs of profiles: the section type of the objects ("prtSectionType")
    /// chooses the standard parts listed, and a change of it lists them anew.
    /// </summary>
    public abstract class KmObjectWithSectionType_EditDialogViewModel : StdPartsContentEdit_ViewModel
    {
        private Multi_IMcDynamicProperties_Objects_Property_ViewModel m_SectionTypeProperty;

        protected KmObjectWithSectionType_EditDialogViewModel(IMcDynamicProperties[] objects, bool bIsInitialEdit, string strRegistryFolder)
            : base(objects, bIsInitialEdit, strRegistryFolder)
        {
        }

        public Multi_IMcDynamicProperties_Objects_Property_ViewModel SectionTypeProperty
        {
            get { return m_SectionTypeProperty; }
        }

        /// <summary>
        /// The character that stands before a size of the section type in designations and lists
        /// (I for an I-beam, [ for a channel, L for an angle ...); '♥' for a section whose sizes have
        /// no such character.
        /// </summary>
        public static char GetSymbolByCompositeSectionType(KmObject.KmCompositeSectionType sectionType)
        {
            switch (sectionType)
            {
                case KmObject.KmCompositeSectionType.k1DoubleTee:
                    return 'I';
                case KmObject.KmCompositeSectionType.k1Tee:
                    return 'T';
                case KmObject.KmCompositeSectionType.k1Channel:
                case KmObject.KmCompositeSectionType.k2SolidClosedChannels:
                case KmObject.KmCompositeSectionType.k2OpenedChannels:
                    return '[';
                case KmObject.KmCompositeSectionType.k1AngleDiff:
                case KmObject.KmCompositeSectionType.k1AngleEqual:
                case KmObject.KmCompositeSectionType.k2SolidClosedAngles:
                case KmObject.KmCompositeSectionType.k2OpenedEqualAngles:
                case KmObject.KmCompositeSectionType.k2OpenedDiffShortAngles:
                case KmObject.KmCompositeSectionType.k2OpenedDiffLongAngles:
                case KmObject.KmCompositeSectionType.k2CrossEqualAngles:
                    return 'L';
                case KmObject.KmCompositeSectionType.k1Rectangular:
                case KmObject.KmCompositeSectionType.k1Square:
                    return '□';
                case KmObject.KmCompositeSectionType.k1Circular:
                    return 'Ø';
                default:
                    return '♥';
            }
        }

        /// <summary>The section type of the objects (kUndef when they differ).</summary>
        public KmObject.KmCompositeSectionType GetSectionTypeValue()
        {
            return m_SectionTypeProperty != null && !m_SectionTypeProperty.IsValuesDifferent
                ? KmObject.ObjectToSectionType(m_SectionTypeProperty.Value)
                : KmObject.KmCompositeSectionType.kUndef;
        }

        /// <summary>The section type chosen in the dialog.</summary>
        public KmObject.KmCompositeSectionType GetSelectedSectiontype()
        {
            return GetSectionTypeValue();
        }

        /// <summary>Gives the objects a section type; with bUpdateStdParts, the parts of that section are listed.</summary>
        public void SetSectionType(KmObject.KmCompositeSectionType sectionType, bool bUpdateStdParts)
        {
            if (m_SectionTypeProperty == null)
                return;
            m_SectionTypeProperty.Value = KmObject.SectionTypeToString(sectionType);
            NotifySectionTypeChanged();
            if (bUpdateStdParts)
                UpdateFilterdStdParts();
        }

        protected void NotifySectionTypeChanged()
        {
            NotifyPropertyChanged(() => SectionTypeProperty);
        }

        /// <summary>The section type changed: the parts of the new section are listed, with the content's part selected.</summary>
        protected virtual void On_SectionType_Changed()
        {
            NotifySectionTypeChanged();
            UpdateFilterdStdParts();
            ReadContentStdParts(false);
        }

        protected override void CreateProperties(IMcDynamicProperties[] objects)
        {
            base.CreateProperties(objects);
            m_SectionTypeProperty = objects != null && objects.Length > 0
                ? new Multi_IMcDynamicProperties_Objects_Property_ViewModel(
                    new Multi_IMcDynamicProperties_Objects_Property(objects, "prtSectionType"), value => On_SectionType_Changed(), string.Empty)
                : null;
        }

        protected override bool GetElements(out Dictionary<long, KmDbElementInfo> elements, out char symbol)
        {
            KmObject.KmCompositeSectionType sectionType = GetSectionTypeValue();
            symbol = GetSymbolByCompositeSectionType(sectionType);
            elements = sectionType != KmObject.KmCompositeSectionType.kUndef
                ? KmMain.ParametricCache.GetElements4Section(sectionType, true)
                : null;
            return elements != null;
        }

        protected override KmObject.KmCompositeSectionType GetStdPartsSectionType()
        {
            return GetSectionTypeValue();
        }

        protected override string GetHistoryNodeSystemName()
        {
            return "profile_history";
        }
    }
}
