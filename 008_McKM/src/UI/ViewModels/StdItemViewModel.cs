using System.Linq;
using Pelvira;
using Pelvira.Objects;
using Pelvira.Wpf.ViewModels;

namespace McKM.UI.ViewModels
{
    /// <summary>
    /// A size of a standard part as the edit dialogs offer it (an entry of the history of used
    /// sizes, or the content of the edited objects): the part's database element, the parameter
    /// code of its row ("tableID:rowID"), its section type and material; the parametric object of
    /// that size gives its standard and designation.
    /// </summary>
    public class StdItemViewModel : ViewModelBase
    {
        private McParametricObject m_ParametricObject;

        public StdItemViewModel(KmObject.KmCompositeSectionType sectionType, long elementID, string prmCodes, string material, bool wasAddedFromHistory)
        {
            SectionType = sectionType;
            ElementID = elementID;
            PrmCodes = prmCodes ?? string.Empty;
            Material = material ?? string.Empty;
            WasAddedFromHistory = wasAddedFromHistory;
        }

        /// <summary>The size of a parametric object (the content of an edited object).</summary>
        public StdItemViewModel(McParametricObject paramObject, string material)
            : this(KmMain.ParametricCache.GetSectionType(paramObject.ElementID), paramObject.ElementID,
                  ReadPrmCodes(paramObject), material, false)
        {
            m_ParametricObject = paramObject;
        }

        public KmObject.KmCompositeSectionType SectionType { get; }

        public long ElementID { get; }

        public string PrmCodes { get; }

        public string Material { get; }

        /// <summary>The entry was picked from the history, so its material goes with it.</summary>
        public bool WasAddedFromHistory { get; }

        /// <summary>The part of the element (a copy from the parametric cache) set to the row of the parameter code.</summary>
        public McParametricObject ParametricObject
        {
            get
            {
                if (m_ParametricObject == null)
                {
                    m_ParametricObject = KmMain.ParametricCache.GetCopy(ElementID);
                    if (m_ParametricObject != null && !string.IsNullOrEmpty(PrmCodes))
                    {
                        m_ParametricObject.DbEntity.ObjectProperties[KmUtil.ParamCode] = PrmCodes;
                        m_ParametricObject.DbEntity.Update();
                    }
                }
                return m_ParametricObject;
            }
        }

        /// <summary>The standard (the common name of the part).</summary>
        public string Standard
        {
            get { return ParametricObject?.CommonName ?? string.Empty; }
        }

        /// <summary>The designation of the size ("Designation" of the part's values).</summary>
        public string Designation
        {
            get
            {
                McParametricObject obj = ParametricObject;
                if (obj == null)
                    return string.Empty;
                ExValue value = obj.Public.FirstOrDefault(x => x.Name == "Designation")
                    ?? obj.Protected.FirstOrDefault(x => x.Name == "Designation");
                return value != null ? value.AsString : string.Empty;
            }
        }

        public string DisplayName
        {
            get { return Designation + " " + Standard; }
        }

        /// <summary>Whether the entry stands for the same size and material.</summary>
        public bool IsSameAs(long elementID, string prmCodes, string material)
        {
            return ElementID == elementID && PrmCodes == (prmCodes ?? string.Empty) && Material == (material ?? string.Empty);
        }

        private static string ReadPrmCodes(McParametricObject paramObject)
        {
            string codes = paramObject.DbEntity.ObjectProperties.GetValueEx(KmUtil.ParamCode, string.Empty) as string;
            // An object of several tables keeps a code for each ("0:5;1:7"): the size is the first table's.
            return codes?.Split(';').FirstOrDefault(code => code.StartsWith("0:")) ?? codes;
        }
    }
}
