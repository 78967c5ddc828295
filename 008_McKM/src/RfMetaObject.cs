/*
 * Wraps a project node that stands for one reinforcement meta object and reads or writes its data
 * as named properties on that node. A node may be a link: most data is read through BasePrjNode,
 * which follows LinkTo, while the assembly position and the deletion flag stay on the node itself.
 * Objects drawn on planes are bound by adding their insertion node to the "BoundRfObjs" group of
 * the base node, and the bound meta object's GUID is cached on the entity. Counts, masses and
 * position strings come from either user overrides or those bound insertions. Derived classes are
 * chosen by the stored class id in CreateMetaObject and customise behaviour through the virtual
 * hooks.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Text;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Objects;
using Pelvira.Projects;
using McKM;

namespace McKM
{
    /// <summary>
    /// Класс метаобъекта объектной модели.
    /// </summary>
	public class RfMetaObject : IMcDynamicProperties, IGenericMetaObj
	{
		/// <summary>The classes of reinforcement meta objects, as their nodes keep them ("rfMetaClassId"; see CreateMetaObject).</summary>
		public enum eMetaClassId
		{
			/// <summary>
			/// These values are the numbers stored under "rfMetaClassId"; CreateMetaObject switches
			/// on the same numbers, so the two must change together.
			/// </summary>
			Object = 0,
			Bar = 1,
			Grid = 2,
			Area = 3,
			Parametric = 4,
			Material = 5,
		}

		/// <summary>When an assembly's colour is shown on the faces or edges of its 3D objects (the project parameter 33211 for edges).</summary>
		public enum eAsmColorShowMode
		{
			None = 0,
			Always = 1,
		}

		/// <summary>
		/// Stays null when the constructor rejects its node and is set back to null by Delete;
		/// every accessor checks it and returns a neutral default (empty string, -1, 0, null or
		/// false) instead of failing.
		/// </summary>
		protected McPrjNode m_PrjNode;

		#region Свойства

        /// <summary>
        /// Получает строковый идентификатор общего типа объекта.
        /// </summary>
		public virtual string BaseTypeID
		{
			// The base class has no general type and returns an empty string. Together with
			// SubTypeID this value is the key for every project lookup of prefixes, suffixes,
			// subtypes and sibling objects in this class.
			get { return ""; }
		}

        /// <summary>
        /// Получает строковый идентификатор типа объекта (т.е. идентификатор подтипа общего типа).
        /// </summary>
		public string ObjectTypeID
		{
			get
			{
				return SubTypeID;
			}
		}

        /// <summary>
        /// Получает идентификатор класса модифицируемого объекта.
        /// </summary>
		public int MetaClassID
		{
			get
			{
				if (this.m_PrjNode == null)
					return -1;
                // Read through BasePrjNode, so a link node reports the class of the node it links
                // to, the same way TryGetMetaClassId resolves it.
                return this.BasePrjNode.ObjectProperties.GetIntValue("rfMetaClassId", -1);
			}
		}


        #region Имя
        /// <summary>
        /// Возвращает true, если установлено пользовательское имя.
        /// </summary>
		public bool HasCustomName
		{
			get { return this.CustomName.Length > 0; }
		}

        /// <summary>
        /// Получает пользовательское имя.
        /// </summary>
		public string CustomName
		{
			get
			{
				if (this.m_PrjNode == null)
					return "";
                // The cast assumes the stored value is a string; an empty string means no user
                // name, which HasCustomName relies on.
                return (string)this.BasePrjNode.ObjectProperties.GetValueEx("rfCustName", "");
			}
		}
        #endregion


        #region Масса
        /// <summary>
        /// Возвращает true, если установлено пользовательское значение массы.
        /// </summary>
		public bool HasCustomMass
		{
            // -1 is the unset marker for mass: the getter below returns it when there is no node
            // or the stored value will not convert, and ResetCustomMass writes it back.
            get { return Util.FGE(this.CustomMass, 0); }
		}

        /// <summary>
        /// Получает пользовательское (мануальное) значение массы.
        /// </summary>
		public double CustomMass
		{
			get
			{
				if (this.m_PrjNode == null)
					return -1;
				try
				{
                    var v = this.BasePrjNode.ObjectProperties.GetValueEx("rfMass", -1.0);
					return Convert.ToDouble(v);
				}
				catch
				{
				}
				return -1;
			}
		}
		#endregion

        #region Длина
        /// <summary>
        /// Возвращает true, если установлено пользовательское значение длины.
        /// </summary>
		public bool HasCustomLength
		{
            get { return Util.FGE(this.CustomLength, 0); }
		}

        /// <summary>
        /// Получает пользовательское (мануальное) значение длины.
        /// </summary>
		public double CustomLength
		{
			get
			{
				if (this.m_PrjNode == null)
					return -1;
				try
				{
                    // Same scheme as the mass: -1 means no user length, and ResetCustomLength
                    // writes -1.0 to clear it.
                    var v = this.BasePrjNode.ObjectProperties.GetValueEx("rfCustLength", -1.0);
					return Convert.ToDouble(v);
				}
				catch
				{
				}
				return -1;
			}
		}
		#endregion

        #region Количество
        /// <summary>
        /// Возвращает true, если установлено пользовательское значение количества.
        /// </summary>
		public bool HasCustomCount
		{
			get
			{
                // Zero and the -1 marker both count as not set, so a stored 0 leaves GetCount
                // deriving the count from the bound insertions.
                return this.CustomCount > 0;
			}
		}

        /// <summary>
        /// Получает пользовательское (мануальное) значение количества.
        /// </summary>
		public int CustomCount
		{
			get
			{
                if (this.m_PrjNode == null)
					return -1;
				try
				{
                    // The default is the int -1; any value that Convert.ToInt32 rejects is also
                    // reported as -1.
                    var v = this.BasePrjNode.ObjectProperties.GetValueEx("rfPrtCount", -1);
					return Convert.ToInt32(v);
				}
				catch
				{
				}
				return -1;
			}
		}
		#endregion

		/// <summary>
		/// Возвращает true, если значение в поле БД по количеству больше нуля.
		/// </summary>
		public bool HasDBAmount
		{
            // This amount is used by GetCount only when no insertions contribute to the count.
            get { return Util.FGT(this.DBAmount, 0); }
		}

		/// <summary>
		/// Получает значение из поля БД по количеству.
		/// </summary>
		public double DBAmount
		{
			get
			{
				// Without a node the amount is 0, but a stored value that fails to convert gives
				// -1.
				if (this.m_PrjNode == null)
					return 0;
				try
				{
                    var v = this.BasePrjNode.ObjectProperties.GetValueEx("rfDbAmount", 0.0);
					return Convert.ToDouble(v);
				}
				catch
				{
				}
				return -1;
			}
		}

        #region Марка
        /// <summary>
        /// Возвращает true, если установлено пользовательское значение марки.
        /// </summary>
		public bool HasCustomMark
		{
			get { return this.CustomMark.Length > 0; }
		}

        /// <summary>
        /// Получает пользовательское значение марки.
        /// </summary>
		public string CustomMark
		{
			get
			{
				if (this.m_PrjNode == null)
					return "";
                // An empty string means no user mark.
                return (string)this.BasePrjNode.ObjectProperties.GetValueEx("rfCustMark", "");
			}
		}
		#endregion

        #region Обозначение
        /// <summary>
        /// Возвращает true, если установлено пользовательское значение обозначения.
        /// </summary>
		public bool HasCustomDesignation
		{
			get { return this.CustomDesignation.Length > 0; }
		}

        /// <summary>
        /// Получает пользовательское значение обозначения.
        /// </summary>
		public string CustomDesignation
		{
			get
			{
				if (this.m_PrjNode == null)
					return "";
                // An empty string means no user designation.
                return (string)this.BasePrjNode.ObjectProperties.GetValueEx("rfCustDesign", "");
			}
		}
		#endregion

        #region Свойства узла
        /// <summary>
        /// Проект узла геометрических объектов ассоциированных с данным объектом ОМ (если m_PrjNode является ссылкой).
        /// </summary>
		public McPrjNode BasePrjNode
		{
			get
			{
				if (this.m_PrjNode == null)
					return null;
				// A link node holds no data of its own here, so the target of the link is returned
				// and all shared properties are read and written there.
				if (this.m_PrjNode.LinkTo != null)
					return this.m_PrjNode.LinkTo;
				return this.m_PrjNode;
			}
		}

        /// <summary>
        /// Проект узла объекта ОМ.
        /// </summary>
		public Pelvira.Projects.McPrjNode PrjNode
		{
			get { return this.m_PrjNode; }
		}

        /// <summary>
        /// Идентификатор объекта ОМ.
        /// </summary>
		public McObjectId ID
		{
            // McObjectId.Null is returned for a rejected or deleted object; Equals compares node
            // IDs in the same way.
            get { return this.m_PrjNode == null ? McObjectId.Null : m_PrjNode.ID; }
		}

		public KmProject Project
		{
			get 
			{ 
				if (this.m_PrjNode == null)
					return null;
				// Resolved from the wrapped node itself, not from the link target.
				return KmProject.ProjectFromNode(m_PrjNode);

			}
		}
        #endregion

        #region Позиция
        public string PartPositionWS
		{
			get
			{
				// The stored position without the subtype suffix, for example "K12".
				string sPos = "";
				if (this.m_PrjNode != null)
                    sPos = (string)this.BasePrjNode.ObjectProperties.GetValueEx("prtpos", "");
				return sPos;
			}
		}

		public string PartPosition
		{
			// The suffix comes from the subtype data; with a stored "K12" and a suffix "s" this
			// gives "K12s", and with no subtype found the suffix is empty.
			get { return PartPositionWS + GetSuffix(); }
		}

		public bool IsIgnoreAsmPosition
		{
			get 
			{
				// Grids and areas are the only classes for which this is true.
				return (this is RfMetaGrid || this is RfMetaArea);
			}

		}

        /// <summary>
        /// Порядковый номер позиции в пределах сборки (у объектов устанавливаемых в МСБ.
        /// </summary>
		public int AsmPosition
		{
			get
			{
                int idx = 0;
                if (this.m_PrjNode != null)
					idx = (int)m_PrjNode.ObjectProperties.GetValueEx("_pos", 0);
				return idx;
			}
		}

		public int PartPositionNumber
		{
			get	
			{
				// Takes everything from the first digit on; "K12" gives 12 and a string without
				// digits gives -1.
				return GetNumberFromPosString(PartPositionWS);
			}
		}
        #endregion

        #region Типы
        public string SubTypeID
		{
			get
			{
				string sID = "";
				if (this.m_PrjNode != null)
                    sID = (string)this.BasePrjNode.ObjectProperties.GetValueEx("rfSubTypeId", "");
				return sID;
			}
		}

		#endregion

		#region Группа, содержащая метаобъект
		public KmGroup HostGroup
		{
			get
			{
				if (this.m_PrjNode == null)
					return null;
				// The meta node sits in a group content node, which in turn sits in the group
				// node; a missing level at either step gives no group.
				McPrjNode groupContentNode = this.m_PrjNode.Parent;
				if (groupContentNode == null)
					return null;
				McPrjNode groupNode = groupContentNode.Parent;
				if (groupNode == null)
					return null;
				// A new KmGroup wrapper is built on every call.
				return new KmGroup(groupNode);
			}
		}
		#endregion

		/// <summary>
		/// Булевское свойство, определяющее возможность удаления складированного объекта.
		/// </summary>
		public bool DeletionProhibited
		{
			get
			{
				// Missing property reads as false, meaning deletion is allowed.
				bool bDeletionProhibited = false;
				if (this.m_PrjNode != null)
					bDeletionProhibited = (bool)m_PrjNode.ObjectProperties.GetValueEx("blockDel", false);
				return bDeletionProhibited;
			}
			set
			{
				if (this.m_PrjNode == null)
					return; 
				// Written to the wrapped node, not to the link target.
				m_PrjNode.ObjectProperties["blockDel"] = value;
			}
		}
		#endregion

        /// <summary>
        /// Конструктор объекта МК.
        /// </summary>
        /// <param name="metaObjectPrjNode"> Проект узла геометрических объектов ассоциированных с данным объектом ОМ. </param>
		public RfMetaObject(McPrjNode metaObjectPrjNode)
		{
			// Each of the checks below leaves m_PrjNode null, so the object is built but inert:
			// all its getters return defaults and setters return false.
			if (metaObjectPrjNode == null)
				return;
			KmProject prj = KmProject.ProjectFromNode(metaObjectPrjNode);
			if (prj == null)
				return;
            int mcID;
            // A node without a non-negative "rfMetaClassId" (on itself or on its link target) is
            // not a meta object.
            if (!TryGetMetaClassId(metaObjectPrjNode, out mcID))
				return;
			this.m_PrjNode = metaObjectPrjNode;
		}

        #region Свойства объекта
        /// <summary>
        /// Получение условного имени, соответствующего типу объекта.
        /// </summary>
        public virtual string GetDenomination()
        {
            // The base class names an object only by its user name, which is empty when none has
            // been set.
            return CustomName;
        }
        /// <summary>
        /// Получение информационного имени объекта.
        /// </summary>
        public virtual string GetInfoName()
        {
            return "";
        }
        /// <summary>
        /// Получение обозначения объекта.
        /// </summary>
        public virtual string GetDesignation()
        {
            return "";
        }

        /// <summary>
        /// Получение текста аннотации объекта.
        /// </summary>
        public virtual string GetAnnotation()
        {
            RfElementType.RfTypeData objSubType;
            if (!this.TryGetSubType(out objSubType))
                return "";
            // Only subtypes whose annotation kind is Mass produce text; every other kind, or a
            // missing subtype, gives an empty string.
            if (objSubType.m_annotation == RfAnnotationType.Mass)
            {
                // Rounded to two decimals before formatting, for example 12.3456 becomes 12.35,
                // followed by the localized unit string and a period.
                var strVal = Math.Round(GetTotalMass(true), 2).ToString();
                return string.Format("{0} {1}.", strVal, McKM.Resources.Strings.Units_kg);
            }
            return "";
        }


        /// <summary>
        /// Возвращает значение массы объекта.
        /// </summary>
        /// <param name="bIncludeInSpecOnly"> Только спецификационные объекты. </param>
        public virtual double GetTotalMass(bool bIncludeInSpecOnly)
        {
            // The base class knows only the user mass, so it returns -1 when none is set; the flag
            // is not used here.
            return CustomMass;
        }
        public string GetObjectType()
        {
            RfElementType.RfTypeData objSubType;
            if (!this.TryGetSubType(out objSubType))
                return string.Format("<{0}>", SubTypeID);
            return objSubType.m_sLocalName;
        }
        #endregion

        public bool SetAsmPosition(int value)
        {
            // Defaults to propagating the new position to all nodes of the host group.
            return SetAsmPosition(value, true);
        }

		/// <summary>
		/// Устанавливает значение позиции в пределах сборки для объекта.
		/// </summary>
		/// <param name="value"> Значение заданной позиции. </param>
        /// <param name="bUpdateAllNodes"> Обновить все или только текущую группу. </param>
        public bool SetAsmPosition(int value, bool bUpdateAllNodes)
		{ 
            if (this.m_PrjNode == null)
                return false;
            // Positions start at 1; zero and negative values are rejected before anything is
            // written.
            if (value < 1)
                return false;
			// Written on the wrapped node first, so the value is stored even when there is no host
			// group to propagate it.
			m_PrjNode.ObjectProperties["_pos"] = value;

            // Обновление позиции во всех узлах проекта изделия 
            KmGroup grp = HostGroup;
            if (bUpdateAllNodes && grp != null)
                grp.UpdateAllNodesAndPos(m_PrjNode, value, null);

            return true;
		}

        public bool SetPartPositionNumber(int value)
        {
            // Only the number is compared, so a call with the current number does nothing even if
            // the prefix differs from the project's prefix.
            if (value == this.PartPositionNumber)
                return false;

            KmProject prj = this.Project;
            if (prj == null)
                return false;

            string sPrefix = prj.GetPrefixForRfObject(BaseTypeID, SubTypeID);
            // The project prefix for this type is put in front, for example "K" and 7 give "K7";
            // all validation happens in SetPartPosition.
            return this.SetPartPosition(sPrefix + value);
        }

        public bool SetPartPosition(string value)
		{
            if (this.m_PrjNode == null)
                return false;

            if (value == null || value.Length == 0)
                return false;
            // Compared with the suffixed position, since callers may pass back what PartPosition
            // showed.
            if (value == this.PartPosition)
                return false; 

            KmProject prj = this.Project;
            if (prj == null)
                return false;

            #region Отрезанием суффикса из строки позиции, если он есть
            string sSuffix = this.GetSuffix();
            // Callers may pass the shown position with its suffix; for a suffix "s", "K12s"
            // becomes "K12", because only the unsuffixed form is stored under "prtpos".
            if (sSuffix.Length > 0 && value.EndsWith(sSuffix))
                value = value.Remove(value.Length - sSuffix.Length);
            #endregion

            string sSubTypeID = this.SubTypeID;
            // The prefix must match what the project expects for this base type and subtype,
            // otherwise nothing changes.
            if (!prj.IsCorrectPrefixForRfObject(value, BaseTypeID, sSubTypeID))
                return false;

            int iNumberInPos = GetNumberFromPosString(value);
            // A position that has no digits, or whose text from the first digit on is not a plain
            // integer (such as "K12a"), gives -1 and is rejected.
            if (iNumberInPos < 0)
                return false;

            #region Проверка уникальности номера позиции
            KmGroup grp = HostGroup;
            if (grp != null)
            {
                // Only objects of the same base type and subtype in the same host group are
                // checked, so the same number may be used by other subtypes. Objects outside any
                // group skip the check.
                IList<RfMetaObject> objs = grp.GetContainedRfMetaObjects(BaseTypeID, sSubTypeID);
                foreach (RfMetaObject obj in objs)
                {
                    if (obj.PartPositionNumber == iNumberInPos)
                        return false;
                }
            }
            #endregion

            // Stored on the base node, then derived classes are told and bound drawings refreshed,
            // in that order, so they see the new value.
            BasePrjNode.ObjectProperties["prtpos"] = value;
            this._OnPartPositionChanged(value);
            UpdateObjects(true);

            return true;
		}

        protected virtual void _OnPartPositionChanged(string value)
        { }

        /// <summary>
        /// Устанавливает значение типа объекта по наименованию.
        /// </summary>
        /// <param name="value"> Значение идентификатора. </param>
        public bool SetObjectType(string value)
        {
			KmProject prj = this.Project;
			if (prj == null)
				return false;
			RfSpecificationTypes types = prj.RfTypesData;
			if ( types == null )
				return false;

			// The subtype is looked up by its display name within the element type of this
			// object's base type and then set by id.
			RfElementType rfMetaObject = types.GetElementType(this.BaseTypeID);
			if ( rfMetaObject == null )
				return false;

			RfElementType.RfTypeData subType;
			if (!rfMetaObject.GetSubTypeByName(value, out subType))
				return false;

            return SetSubTypeId(subType.ID);
        }

        /// <summary>
        /// Устаналивает значение типа объекта по идентификатору.
        /// </summary>
        /// <param name="value"> Значение идентификатора. </param>
        public bool SetSubTypeId(string value)
        {
            if (this.m_PrjNode == null)
                return false;

            if (value == null || value.Length == 0)
                return false;
            // Setting the current subtype again changes nothing, which also keeps the position
            // from being renumbered.
            if (value == this.SubTypeID)
                return false;

            int iPos = 1;
            KmGroup grp = HostGroup;
            if (grp != null)
            {
                // A position number free for the new subtype in the host group is chosen; without
                // a group the number 1 is used.
                iPos = grp.GetFreePositonForRfMetaObject(BaseTypeID, value);
            }

            KmProject prj = Project;
            if (prj != null)
            {
                string sPrefix = prj.GetPrefixForRfObject(BaseTypeID, value);
                // The position is rewritten with the new subtype's prefix before the subtype id
                // itself is stored; without a project the old position string is kept.
                BasePrjNode.ObjectProperties["prtpos"] = sPrefix + iPos;
            }

            this.BasePrjNode.ObjectProperties["rfSubTypeId"] = value;
            // The hook and the drawing update run after both properties are stored.
            this._OnSubtypeIdChanged(value);
            UpdateObjects(true);
            return true;
        }

        protected virtual void _OnSubtypeIdChanged(string value)
        { }

        #region Пользовательские данные
        /// <summary>
        /// Устанавливает пользовательское имя.
        /// </summary>
        /// <param name="value"> Значение пользовательского имени. </param>
        public bool SetCustomName(string value)
        {
            if (this.m_PrjNode == null)
                return false;
            if (value == null)
                value = "";
            this.BasePrjNode.ObjectProperties["rfCustName"] = value;
            return true;
        }
        public bool SetCustomMark(string value)
        {
            if (this.m_PrjNode == null)
                return false;
            if (value == null)
                value = "";
            this.BasePrjNode.ObjectProperties["rfCustMark"] = value;
            return true;
        }
        public bool SetCustomDesignation(string value)
        {
            if (this.m_PrjNode == null)
                return false;
            if (value == null)
                value = "";
            this.BasePrjNode.ObjectProperties["rfCustDesign"] = value;
            return true;
        }

        /// <summary>
        /// Устанавливает значение массы пользователем.
        /// </summary>
		public bool SetCustomMass(double value)
		{
			if (m_PrjNode == null)
				return false;
            // Values rejected by Util.FLE against 0 are not stored, so a user mass cannot be set
            // to zero or a negative value here; ResetCustomMass is the way to clear it.
            if (Util.FLE(value, 0))
				return false;
            this.BasePrjNode.ObjectProperties["rfMass"] = value;
            return true;
        }

        public bool ResetCustomMass()
        {
            if (!HasCustomMass)
                return false;
            // Writes the same -1 marker that CustomMass returns when unset.
            BasePrjNode.ObjectProperties["rfMass"] = -1.0;
            return true;
        }

        /// <summary>
        /// Устанавливает значение длины пользователем.
        /// </summary>
		public virtual bool SetCustomLength(double value)
		{
			if (m_PrjNode == null)
				return false;
            // Same rule as SetCustomMass; use ResetCustomLength to clear the value.
            if (Util.FLE(value, 0))
				return false;
            this.BasePrjNode.ObjectProperties["rfCustLength"] = value;
            return true;
        }

		public  virtual void ResetCustomLength()
		{
            if (this.HasCustomLength)
            {
                // -1.0 is the unset marker read back by CustomLength.
                this.BasePrjNode.ObjectProperties["rfCustLength"] = -1.0;
            }
		}
		public void ResetCustomCount()
		{
            if (this.HasCustomCount)
            {
                // -1 is the unset marker; CustomCount and HasCustomCount read it as no user count.
                this.BasePrjNode.ObjectProperties["rfPrtCount"] = -1;
            }
		}
        /// <summary>
        /// Устанавливает значение количества пользователем.
        /// </summary>
		public bool SetCustomCount(int value)
		{
			if (m_PrjNode == null)
				return false;
			// Zero is accepted and stored, but HasCustomCount treats 0 as unset, so storing 0
			// makes GetCount derive the count again.
			if (value < 0)
				return false;

			// Compared with the effective count, which may itself be derived: if three insertions
			// give a count of 3, setting 3 stores nothing and the count stays derived.
			int oldAmount = this.GetCount(true);
			if (value == oldAmount)
				return false;
            this.BasePrjNode.ObjectProperties["rfPrtCount"] = value;
            return true;
		}

        public bool SetDBAmount(double value)
		{ 
			if (m_PrjNode == null)
				return false;
            // Negative amounts are rejected and an amount equal to the current one is not
            // rewritten.
            if (Util.FLT(value, 0))
				return false;
            if (Util.FEQ(value, this.DBAmount))
				return false;

            this.BasePrjNode.ObjectProperties["rfDbAmount"] = value; 
			return true;
        }

		public virtual bool SetCustomAmount(double value)
		{
            // The amount is truncated towards zero, so 2.9 becomes a count of 2.
            return this.SetCustomCount((int)value);
		}
		#endregion

        #region Работа с типами и подтипами
        /// <summary>
        /// Получает тип.
        /// </summary>
        public bool TryGetSubType(out RfElementType.RfTypeData subType)
        {
			KmProject prj = this.Project;
			if ( prj == null )
			{
				subType = null;
				return false;
			}
			// Both ids are required; an object with no project reports no subtype and an out value
			// of null.
			return prj.TryGetSubTypeForRfObject(this.BaseTypeID, this.SubTypeID, out subType);
        }

        /// <summary>
        /// Получает все имена типов.
        /// </summary>
        public string[] GetAllSpecificationTypes()
        {
			KmProject prj = this.Project;
			if ( prj == null )
				return new string[0];
			RfElementType objRfMetaObject = prj.GetRfElement(this.BaseTypeID);
			if ( objRfMetaObject == null )
				return new string[0];
			// Returns an empty array when there is no project or no element type for the base
			// type.
			return objRfMetaObject.GetSortedNames(false);
        }

        /// <summary>
        /// Возвращает суффикс объекта.
        /// </summary>
        public string GetSuffix()
        {
            RfElementType.RfTypeData objSubType;
            if (!this.TryGetSubType(out objSubType))
                return "";
            // Shared by PartPosition and SetPartPosition, so both agree on the suffix that is
            // added and removed.
            return objSubType.Suffix;
        }
        #endregion

        #region Работа с объектами биндинга
        /// <summary>
        /// Привязать к объекту ОМ объект на плоскости.
        /// </summary>
        /// <param name="objNode"> Узел геометрического объекта. </param>
        /// <param name="bUpdateObjectNow"> Принудительное обновление объекта. </param>
        public bool BindObject(McObjNode objNode, bool bUpdateObjectNow = false)
        {
            try
            {
                // Binding works on the insertion node that holds the object, so an object without
                // a parent insertion cannot be bound.
                if (objNode == null || objNode.Parent == null)
                    return false;

                // An insertion can be in only one meta object's group at a time: binding to this
                // object first removes it from any other.
                RfMetaObject objOldMO = GetBoundMetaObject(objNode);
                if (objOldMO != null)
                {
                    if (objOldMO.ID == this.ID)
                    {
                        return true;  // Объект уже привязан
                    }
                    else
                    {
                        // Объект был привязан к другому метаобъекту - пробуем откреплять
                        objOldMO.UnbindObject(objNode);
                    }
                }

                // Привязка объекта. Определяется в поле m_PrjNode.LinkTo
                this.BasePrjNode.GetOrCreateGroup("BoundRfObjs").Items.Add(objNode.Parent);

                // Устанавливаем кешированное значение привязанного МО - ID, т.к. нет биндинга к узлу.
                _SetCachedMetaObjectID(objNode, this.ID.ToGuid(), false);

                // Реакция в наследниках на привязку объекта. Его "оттюнинговка" согласно желаемым правилам
                this._OnBindObject(objNode);

                if (bUpdateObjectNow)
                    this._UpdateObject(objNode, true);
                return true;
            }
            catch
            {
            }
            return false;
        }

        protected virtual void _OnBindObject(McObjNode objNode)
        {
        }

        public virtual bool UpdateObjects(bool bForce = false)
        {
            try
            {
                var objNodes = this.GetBoundObjects(false);
                // Each bound object, counted or not, is passed to _UpdateObject; the base class
                // does nothing there, and exceptions stop the loop silently.
                foreach (var objNode in objNodes)
                {
                    this._UpdateObject(objNode, bForce);
                }
            }
            catch
            {
            }
            return false;
        }

        protected virtual bool _UpdateObject(McObjNode objNode, bool bForce)
        {
            return false;
        }

        /// <summary>
        /// Отвязать от объекта ОМ объект на плоскости.
        /// </summary>
        /// <param name="objNode"> Узел редактируемого объекта. </param>
        public bool UnbindObject(McObjNode objNode)
        {
            try
            {
                if (objNode == null || objNode.Parent == null)
                    return false;

                McNodeGroup grp = this.BasePrjNode.GetGroup("BoundRfObjs");
                if (grp == null)
                    return false;

                // Only an insertion that was in the group is cleared and reported to derived
                // classes; otherwise the result is false.
                if (grp.Items.Remove(objNode.Parent))
                {
                    // Откатывает значение ID присоединенного метаобъекта
                    _SetCachedMetaObjectID(objNode, Guid.Empty, false);

                    // Реакция в наследниках на отвязку объекта
                    this._OnUnbindObject(objNode);

                    return true;
                }
            }
            catch
            {
            }
            return false;
        }

        protected virtual void _OnUnbindObject(McObjNode objNode)
        {
        }
        #endregion

        public bool UpdatePartPosPrefix()
		{
            RfElementType.RfTypeData objSubType;
            if (!TryGetSubType(out objSubType))
				return false;
            // Nothing is written when the current prefix already matches the subtype's prefix, for
            // example "K12" with prefix "K".
            if (GetPrefixFromPosString(PartPositionWS) == objSubType.Prefix)
				return false;

			// Замена префикса в строке позиции
			// Сначала получаем число
			int iPosNum = this.PartPositionNumber;
            // The number is kept and only the prefix replaced, for example "A7" with prefix "K"
            // becomes "K7".
            BasePrjNode.ObjectProperties["prtpos"] = objSubType.Prefix + iPosNum;

			// Обновляем вывод на плоскости
			UpdateObjects(true);

			return true;
		}

		#region Методы, не относящиеся к свойствам объекта
		/// <summary>
		/// Возвращает список экземпляров привязанных объектов.
		/// </summary>
		/// <param name="bOpenDoc"> Открывать документ или нет. </param>
		public List<IRfGenericObjInst> GetGenericInstances(bool bOpenDoc, bool bUseInSpecOnly)
		{
            List<IRfGenericObjInst> objInstances = new List<IRfGenericObjInst>();
			List<McObjNode> objNodes = this.GetBoundObjects(bUseInSpecOnly);
			foreach (McObjNode objNode in objNodes)
			{
				// bOpenDoc is passed through, so with false objects in documents that are not
				// loaded are skipped.
				McDbEntity ent = objNode.GetObject(bOpenDoc);
				if (ent == null)
					continue;
                // Entities that already are generic instances are used directly; parametric
                // objects are wrapped, and anything else is left out.
                var objInst = ent.Entity as IRfGenericObjInst;
                if (objInst != null)
                {
                    objInstances.Add(objInst);
                    continue;
                }
				McParametricObject objParamObj = ent.Entity as McParametricObject;
				if (objParamObj == null)
					continue;
				objInstances.Add(new RfParametricObjectInstance(objParamObj));
			}
			return objInstances;
		}
		/// <summary>
		/// Функция возвращает список узлов вставки.
		/// </summary>
        public List<McInsertionNode> GetBoundInsertions(bool bIncludeInSpecOnly)
        {
            List<McInsertionNode> nodes = new List<McInsertionNode>();
            if (m_PrjNode == null)
                return nodes;
            try
            {
                McNodeGroup grp = this.BasePrjNode.GetGroup("BoundRfObjs");
                if (grp != null)
                {
                    foreach (var item in grp.Items)
                    {
                        // Group items for which the cast yields null are not insertions and are
                        // skipped.
                        McInsertionNode insNode = item.Cast<McInsertionNode>();
                        if (insNode != null)
                        {
                            if (bIncludeInSpecOnly)
                            {
                                // With the flag set, only insertions whose "rfUseInSpec" is true
                                // are kept.
                                if (GetIncludeInCalc(insNode))
                                    nodes.Add(insNode);
                            } 
                            else
                            {
                                nodes.Add(insNode);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return nodes;
        }

        /// <summary>
        /// Функция возвращает список привязанных к метаобъекту объектов.
        /// </summary>
        public List<McObjNode> GetBoundObjects(bool bIncludeInSpecOnly = false)
        {
            List<McObjNode> objects = new List<McObjNode>();
            foreach (McInsertionNode insNode in GetBoundInsertions(bIncludeInSpecOnly))
            {
                foreach (McObjNode objNode in insNode.GetObjects())
                {
                    // Null object nodes inside an insertion are skipped.
                    if (objNode != null)
                        objects.Add(objNode);
                }
            }
            return objects;
        }

        public McObjNode GetFirstObjectNode(bool bIncludeInSpecOnly)
        {
            List<McObjNode> objectNodes = this.GetBoundObjects(bIncludeInSpecOnly);
            if (objectNodes.Count == 0)
                return null;
            // Возвращает первый добавленный объект
            return objectNodes.GetMin(obj => obj.InsIndex);
        }

		public void TryModifyAllObjects()
		{
            var objNodes = this.GetBoundObjects(false);
			foreach (McObjNode objNode in objNodes)
			{
				McDbEntity dbEnt = objNode.GetObject(false);
				if (dbEnt == null || dbEnt.Entity == null)
					continue;
				// Objects whose entity is not loaded are skipped, since the document is not opened
				// here.
				dbEnt.Entity.TryModify(0);
			}
		}

		/// <summary>
		/// Получает отсортированные значения позиций для метаобъектов того же общего типа и подтипа, что и данный.
		/// </summary>
        public List<string> GetGroupSubTypePositions()
		{
			KmGroup objGrp = HostGroup;
			if (objGrp == null)
				return new List<string>();
			var arrPoss = objGrp.GetRfMetaObjectsPositions(BaseTypeID, SubTypeID);
			// Sorted by length first, then by text, so numbers sort naturally when the prefixes
			// match: "K10", "K2", "K1" become "K1", "K2", "K10".
			return arrPoss.OrderBy(pos => pos.Length).ThenBy(pos => pos).ToList();
		}

        public int GetBoundInsertionsCount(bool bIncludeInSpecOnly)
        {
            if (m_PrjNode == null)
                return 0;
            int count = 0;
            try
            {
                var insertionNodes = GetBoundInsertions(bIncludeInSpecOnly);
                // GetBoundInsertions never returns null and catches its own failures, so this
                // returns 0 only when there is nothing bound.
                if (insertionNodes != null)
                    count = insertionNodes.Count;
            }
            catch
            {
                count = 0;
            }
            return count;
        }

		/// <summary>
		/// Функция для подсчета количества объектов, привязанных к метаобъекту.
		/// количество объектов в метаобъекте считается только по привязанным геометрическим объектам на плоскостях.
		/// </summary>
		public int GetCount(bool bIncludeInSpecOnly = true)
		{
			if (m_PrjNode == null)
				return 0;
			int iCout = 0;
			try
			{
				// A user count above zero takes priority over everything derived below.
				if (HasCustomCount)
				{
					return CustomCount;
				}

				// Значение умножаем, только если есть объекты, привязанные к данному метаобъекту
                var insNodes = GetBoundInsertions(bIncludeInSpecOnly);
				foreach (McInsertionNode insNode in insNodes)
				{
                    // Each insertion adds its "rfObjsCount", with missing, zero or negative values
                    // counted as 1; insertions with 2, 0 and no value give 2 + 1 + 1 = 4.
                    int iCoutEx = Convert.ToInt32(insNode.ObjectProperties.GetValueEx("rfObjsCount", 1));
					if (iCoutEx < 1)
						iCoutEx = 1;
					iCout += iCoutEx;
				}

				// Фикс расчета количества физического объекта, попавшего с одной спецификационной строки
				if (iCout == 0)
				{
					// With no counted insertions, the amount from the database field is used,
					// truncated towards zero: 2.7 becomes 2.
					iCout = (int)DBAmount;
					if (iCout > 0)
					{ 
						// Например цельный массив несущих объектов попал с одной спец. строки
						KmGroup grp = HostGroup;
						if (grp != null)
						{
							int iPartsCount = grp.RfPartsCount;
							// The amount is multiplied by the group's part count only when that
							// count is above 1, for example 2 and 3 parts give 6.
							if (iPartsCount > 1)
								iCout *= iPartsCount;
						}
					}
				}

			}
			catch
			{
				// Any failure, including a stored count that will not convert, makes the result 0.
				iCout = 0;
			}

			return iCout;
		}

		public bool Delete()
		{
			try
			{
				if (this.m_PrjNode == null)
					return false;

				// The base node, which is the link target when there is one, is what gets erased.
				McPrjNode grpPrjNode = this.BasePrjNode;
				if (grpPrjNode == null)
					return false;
				// Удаляем вставки, привязанные к метаобъекту, затем сам узел метаобъекта.
                var insNodes = GetBoundInsertions(false);
				// Insertions are erased first, while the group that lists them can still be read
				// from the base node.
				foreach (McInsertionNode insNode in insNodes)
				{
					insNode.Erase(true);
				}
				grpPrjNode.Erase(false);
				// Clearing the reference turns this wrapper inert, so later calls return defaults
				// instead of touching erased nodes.
				m_PrjNode = null;
				return true;
			}
			catch
			{
			}
			return false;
		}
		#endregion

		#region Реализация Equals(), GetHashCode() и операторов == и !=
		/// <summary>
		/// Метаобъекты считаются равными, если равны их идентификаторы.
		/// </summary>
		public override bool Equals(object obj)
		{
			RfMetaObject rhs = obj as RfMetaObject;
			if (rhs == null)
				return false;
			McPrjNode grpNodeLhs = this.m_PrjNode;
			McPrjNode grpNodeRhs = rhs.m_PrjNode;
			// Two inert objects are equal to each other and never equal to a live one; live
			// objects compare by the IDs of their wrapped nodes.
			if (grpNodeLhs == null && grpNodeRhs == null)
				return true;
			if (grpNodeLhs == null || grpNodeRhs == null)
				return false;
			return grpNodeLhs.ID.Equals(grpNodeRhs.ID);
		}
		public static bool operator == (RfMetaObject obj1, RfMetaObject obj2)
		{ 
			// The casts to object make these comparisons by reference, so this operator does not
			// call itself.
			if (((object)obj1) == null && ((object)obj2) == null)
				return true;
			if (((object)obj1) == null && ((object)obj2) != null)
				return false;
			if (((object)obj1) != null && ((object)obj2) == null)
				return false;
			return obj1.Equals(obj2);
		}
		public static bool operator != (RfMetaObject obj1, RfMetaObject obj2)
		{ 
			return (!(obj1 == obj2));
		}
		public override int GetHashCode()
		{
			Guid idGrp = Guid.Empty;
			// The hash uses the base node's ID and is Guid.Empty's hash for an inert object.
			McPrjNode baseNode = this.BasePrjNode;
			if (baseNode != null)
				idGrp = (Guid)baseNode.ID;
			return idGrp.GetHashCode();
		}
		#endregion

		#region Статические методы
		protected static bool _SetCachedMetaObjectID(McObjNode objNode, Guid guid, bool bOpenDoc)
		{
			if (objNode == null)
				return false;
			McDbEntity dbEnt = objNode.GetObject(bOpenDoc);
			if (dbEnt == null)
				return false;
			// Only these four instance types carry a cached meta object GUID; for any other entity
			// nothing is written and the result is false.
			if (dbEnt.Entity is RfBarInstance)
			{
				(dbEnt.Entity as RfBarInstance).m__guidMO = guid;
				return true;
			}
			else if (dbEnt.Entity is RfGridInstance)
			{
				(dbEnt.Entity as RfGridInstance).m__guidMO = guid;
				return true;
			}
			else if (dbEnt.Entity is RfAreaInstance)
			{
				(dbEnt.Entity as RfAreaInstance).m__guidMO = guid;
				return true;
			}
			else if (dbEnt.Entity is RfContourInstance)
			{
				(dbEnt.Entity as RfContourInstance).m__guidMO = guid;
				return true;
			}
			return false;
		}
        /// <summary>
        /// Получить метаобъект, к которому привязан объект-примитив на плоскости.
        /// </summary>
        public static RfMetaObject GetBoundMetaObject(McObjNode objNode)
        {
            if (objNode == null || objNode.Parent == null)
                return null;
            // The insertion holding the object is looked up in "BoundRfObjs" groups, and only the
            // first such group is used; its parent is the meta object's node.
            var lstGrps = objNode.Parent.GroupedBy("BoundRfObjs");
            if (lstGrps == null || lstGrps.Count == 0)
                return null;
            var grp = lstGrps[0];
            if (grp.Parent == null)
                return null;
            // The concrete class is chosen from the node's stored class id, so the result may be a
            // derived type or null.
            return CreateMetaObject(grp.Parent);
        }

        /// <summary>
        /// Проверяет, следует ли включать такой объект в расчет.
        /// </summary>
		public static bool GetIncludeInCalc(McInsertionNode insNode)
		{
			if (insNode == null)
				return false;
			try
			{
				var value =insNode.ObjectProperties.GetValueEx("rfUseInSpec", false);
				// A missing property or a value that is not a bool reads as not included.
				if (!(value is bool))
					return false;
				return (bool)value;
			}
			catch
			{
			}
			return false;
		}
        public static bool SetIncludeInCalc(McInsertionNode insNode, bool value)
        {
            // By default the parametric objects of the insertion are refreshed after the change.
            return SetIncludeInCalc(insNode, value, true);
        }

		public static bool SetIncludeInCalc(McInsertionNode insNode, bool value, bool bUpdateObjects)
		{
			if (insNode == null)
				return false;
			try
			{
				var oldVal = insNode.ObjectProperties["rfUseInSpec"];
				// Setting the current value again returns false and does not refresh anything.
				if (oldVal != null && oldVal.Equals(value))
					return false;
                insNode.ObjectProperties["rfUseInSpec"] = value;
                if (bUpdateObjects)
                {
                    List<McObjNode> objNodes = insNode.GetObjects();

                    foreach (McObjNode objNode in objNodes)
                    {
                        // Only parametric objects are refreshed; other kinds of objects keep their
                        // current state.
                        if (objNode.ObjectCLSID != McParametricObject.TypeID)
                            continue;
                        McDbEntity dbEnt = objNode.GetObject(false);
                        if (dbEnt == null)
                            continue;
                        objNode.UpdateObject(dbEnt, true);
                    }
                }
				return true;
			}
			catch
			{
			}
			return false;
		}

		/// <summary>
		/// Проверяет, следует ли включать такой объект в расчет.
		/// </summary>
		public static bool GetIncludeInCalc(McDbEntity dbEnt)
		{
			if (dbEnt == null)
				return false;
			McObjNode objNode = dbEnt.ProjectNode;
			if (objNode == null)
				return false;
			// The flag lives on the insertion that holds the entity's object node.
			return GetIncludeInCalc(objNode.Parent);
		}

		/// <summary>
		/// Разрешает или запрещает учитывать объект в расчетах.
		/// </summary>
		public static bool SetIncludeInCalc(McDbEntity dbEnt, bool value)
		{
			if (dbEnt == null)
				return false;
			McObjNode objNode = dbEnt.ProjectNode;
			if (objNode == null)
				return false;
			// Delegates to the insertion overload, which also refreshes its parametric objects.
			return SetIncludeInCalc(objNode.Parent, value);
		}

        /// <summary>Stores the lengths of cut bars and their counts (pairs of length and count, as the distributions give them).</summary>
        public static bool SetCutBarsMap(McObjNode objNode, int iDisIdx, List<Tuple35<double, int>> barsMap)
        {
            // Each pair's First becomes the length and Second the count, then the list is stored
            // like the overload below.
            return SetCutBarsMap(objNode, iDisIdx, barsMap.ConvertAll(t => Tuple.Create(t.First, t.Second)));
        }

        public static bool SetCutBarsMap(McObjNode objNode, int iDisIdx, List<Tuple<double, int>> barsMap)
        {
            #region Формирование строки
            StringBuilder sb = new StringBuilder();
            foreach (var val in barsMap)
            {
                // Stored as "length:count" pairs joined by semicolons, for example lengths 1200
                // and 850 with counts 3 and 2 become "1200:3;850:2".
                if (sb.Length > 0)
                    sb.Append(";");
                sb.Append(val.Item1);
                sb.Append(':');
                sb.Append(val.Item2);
            }
            #endregion
            string sVal = sb.ToString();
            string sOldVal = "";
            try
            {
                // Each distribution index has its own property, for example index 0 uses
                // "cutBarsMap0".
                sOldVal = (string)objNode.ObjectProperties.GetValueEx("cutBarsMap" + iDisIdx, "");
            }
            catch
            {
            }
            // An unchanged string is not rewritten and returns false, so callers can tell whether
            // anything was stored.
            if (sOldVal.Equals(sVal))
                return false;
            objNode.ObjectProperties["cutBarsMap" + iDisIdx] = sb.ToString();
            return true;
        }
        public static List<Tuple<double, int>> GetCutBarsMap(McObjNode node, int iDisIdx)
        {
            List<Tuple<double, int>> barsMap = new List<Tuple<double, int>>();
            try
            {
                string barsMapVal = (string)node.ObjectProperties.GetValueEx("cutBarsMap" + iDisIdx, "");
                if (barsMapVal == null || barsMapVal.Length == 0)
                    return barsMap;
                foreach (var strVal in barsMapVal.Split(';'))
                {
                    string[] arrItem = strVal.Split(':');
                    // Pieces that do not split into exactly two parts are skipped rather than
                    // failing the whole list.
                    if (arrItem.Length != 2)
                        continue;
                    double dVal = Util.ToDoubleEx(arrItem[0]);
                    // Entries whose length is rejected by Util.FLT against 1 are dropped.
                    if (Util.FLT(dVal, 1))
                        continue;
                    // A count that will not parse becomes 0 but the entry is still kept.
                    int iFreq = Util.ToInt32Ex(arrItem[1], 0);
                    barsMap.Add(new Tuple<double, int>(dVal, iFreq));
                }
            }
            catch
            {
            }
            return barsMap;
        }
        #endregion

        public static bool TryGetMetaClassId(McPrjNode node, out int id)
        {
            id = -1;
            if (node == null)
                return false;
            // A link node is resolved to its target before reading, matching how BasePrjNode and
            // MetaClassID read the class.
            if (node.LinkTo != null)
                node = node.LinkTo;
            id = node.ObjectProperties.GetIntValue("rfMetaClassId", -1);
            // Zero is a valid class id; only negative values, including the -1 default for a
            // missing property, mean not a meta object.
            return (id > -1);
        }

        public static int GetNumberFromPosString(string strPostition)
        {
            int iPosNum = -1;
            if (strPostition != null)
            {   // Получаем только числовую часть из строки позиции
                for (int i = 0; i < strPostition.Length; i++)
                {
                    // Everything from the first digit to the end must form one integer: "K12"
                    // gives 12, "A1B2" fails to convert and gives -1, and an empty string gives
                    // -1.
                    if (Char.IsDigit(strPostition[i]))
                    {
                        try
                        {
                            iPosNum = Convert.ToInt32(strPostition.Substring(i));
                        }
                        catch
                        {
                            iPosNum = -1;
                        }
                        break;
                    }
                }
            }
            return iPosNum;
        }

        public static string GetPrefixFromPosString(string strPostition)
        {
            if (strPostition == null)
                return "";
            for (int i = 0; i < strPostition.Length; i++)
            {
                if (Char.IsDigit(strPostition[i]))
                {
                    // Returns the text before the first digit, so "K12" gives "K" and "12" gives
                    // an empty prefix.
                    return strPostition.Substring(0, i);
                }
            }
            // A string with no digits at all also gives an empty prefix, not the whole string.
            return "";
        }
        public static RfMetaObject CreateMetaObject(McPrjNode metaObjectPrjNode)
        {
            int id;
            if (!TryGetMetaClassId(metaObjectPrjNode, out id))
                return null;
            // Each case matches an eMetaClassId value; an unknown id returns null, so callers must
            // check the result.
            switch (id)
            {
                case 0:
                    return new RfMetaObject(metaObjectPrjNode);
                case 1:
                    return new RfMetaBar(metaObjectPrjNode);
                case 2:
                    return new RfMetaGrid(metaObjectPrjNode);
                case 3:
                    return new RfMetaArea(metaObjectPrjNode);
                case 4:
                    return new RfMetaParametric(metaObjectPrjNode);
                case 5:
                    return new RfMetaMaterial(metaObjectPrjNode);
                default:
                    return null;
            }
        }
        public static string GetMetaObjectName(int classID)
        {
            // Class 0 and any unknown id share the default name "rfmetaobject".
            switch (classID)
            {
                case 1:
                    return "rfmetaBar";
                case 2:
                    return "rfmetaGrid";
                case 3:
                    return "rfmetaArea";
                case 4:
                    return "rfmetaParametric";
                case 5:
                    return "rfmetaMaterial";
                default:
                    return "rfmetaobject";
            }
        }
        #region IMcDynamicProperties Members
        public virtual System.Collections.Generic.ICollection<McDynamicProperty> GetProperties(out bool exclusive)
        {
            // The base class exposes no dynamic properties and returns null; derived classes
            // override these members.
            exclusive = false;
            return null;
        }
 
        public virtual McDynamicProperty GetProperty(string name)
        {
            return null;
        }

        internal virtual object GetPropertyForFormat(string sTag)
        {
            // The base class has no value for any tag and returns an empty string.
            return "";
        }
 
        #endregion


    }
}
