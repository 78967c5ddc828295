using System;
using Pelvira;
using Pelvira.DataServices;
using System.Linq;
using Pelvira.Projects;
using Pelvira.AplicationServices;

namespace McKM
{
    //Описание одного типа композитного сечения / таблицы типовых элементов
    public class KmDbElementInfo
    {
        public string Name = "";   // name in Enum or from file
        public string Comment = ""; // comment or "user defined" 

        // Description = Name + " - " + Comment or simple Name
        public string Description = ""; // Displayed into combo box to user

        /// <summary>
        /// The rule has the form strTheName="..."; strTheType="..."; strTheSubType="..."; Cols=a,b,
        /// built in McParametricCache.GetElements4Section.
        /// </summary>
        public string Rule = "";  // internal rule string StrTheName="SL"; strTheType="Двутавр здоциклический сварной"; strTheSubType="ГОСТ 17809"
    }
}
