/*
 * Collects the choices for selecting elements from an IFC file: the source path, a list of type
 * names, a storey condition filter, an output path and a flag word. The constructor makes every
 * string and object non-null, but the setters accept null. Flags is plain state with no automatic
 * bits. Flag_Architecture is the only bit defined here.
 */
using System;
using System.Collections.Generic;

namespace Pelvira.Bim
{
    // Выбор элементов для экспорта IFC
    public class JsSelect
    {
        string _IfcFilePath;                    // Файл ifc
        List<string> _TypeFilters;              // Фильтр типов ifc.
        JsConditionFilter _StoreyFilter;        // Фильтр по уровням.
        string _OutStructureFilePath;           // Файл результата.
        uint _Flags;                            // Набор флагов.

        public JsSelect()
        {
            _Flags = 0;
            _IfcFilePath = "";
            _TypeFilters = new List<string>();
            _StoreyFilter = new JsConditionFilter();
            _OutStructureFilePath = "";
        }
        public uint Flags
        {
            get
            {
                return this._Flags;
            }
            set
            {
                this._Flags = value;
            }
        }

        public string IfcFilePath
        {
            get
            {
                return this._IfcFilePath;
            }
            set
            {
                this._IfcFilePath = value;
            }
        }

        /// <summary>
        /// The getter returns the live list, so callers can add names without replacing it. The
        /// setter swaps in the caller's list object itself.
        /// </summary>
        public List<string> TypeFilters
        {
            get
            {
                return this._TypeFilters;
            }
            set
            {
                this._TypeFilters = value;
            }
        }

        public JsConditionFilter StoreyFilter
        {
            get
            {
                return this._StoreyFilter;
            }
            set
            {
                this._StoreyFilter = value;
            }
        }

        public String OutStructureFilePath
        {
            get
            {
                return this._OutStructureFilePath;
            }
            set
            {
                this._OutStructureFilePath = value;
            }
        }

        /// <summary>
        /// Test this bit with (Flags &amp; Flag_Architecture) != 0. Unlike the camera and
        /// translation classes, nothing here sets it automatically.
        /// </summary>
        public static uint Flag_Architecture = 0x1;
    }
}
