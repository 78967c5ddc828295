/*
 * Binds a dialog's standard-part list to the content of one or several selected objects: a
 * compound profile variant and a plate variant. The abstract base keeps the dialog view model and
 * defaults to no value, empty content and -1 parts. Getters turn the stored first part into a list
 * item through the dialog's AddTempParamObjectToHistoryList. Setters push the new content through
 * TryToSetValue. When an item picked from history is accepted, they also copy its material, and
 * for profiles its section type and selection, back into the dialog. Each setter ends by invoking
 * the callback and raising change notifications.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using Pelvira.Wpf.ViewModels;
using Pelvira.AplicationServices;
using System.Collections.Generic;
using Pelvira.Objects;
using McKM.UI.Models;

namespace McKM.UI.ViewModels
{
    public abstract class Multi_IMcDynamicProperties_Objects_ContentProperty_ViewModel : Multi_IMcDynamicProperties_Objects_Property_BaseViewModel
	{
		protected StdPartsContentEdit_ViewModel m_dialogVM;
		public Multi_IMcDynamicProperties_Objects_ContentProperty_ViewModel(StdPartsContentEdit_ViewModel dialogVM, OnValueChanged onValueChanged)
			: base(onValueChanged, null)
		{
			m_dialogVM = dialogVM;
		}

		public virtual StdItemViewModel Value { get; set; }

		/// <summary>
		/// Derived classes report emptiness from their property; the base, with no property, counts
		/// as empty.
		/// </summary>
		public virtual bool IsEmpty { get { return true; } }

		/// <summary>
		/// -1 means the part count is unknown, and derived classes fall back to it when the
		/// property holds no dictionary.
		/// </summary>
		public virtual int PartsCount { get { return -1; } }
	}

	public class Multi_IMcDynamicProperties_IKmCompoundParametricObject_ContentProperty_ViewModel : Multi_IMcDynamicProperties_Objects_ContentProperty_ViewModel
	{
		private Multi_IMcDynamocProperties_IKmCompoundParametricObjects_ContentProperty m_oiContProp;
		public Multi_IMcDynamicProperties_IKmCompoundParametricObject_ContentProperty_ViewModel
			(StdPartsContentEdit_ViewModel dialogVM, Multi_IMcDynamocProperties_IKmCompoundParametricObjects_ContentProperty prop, OnValueChanged onValueChanged)
			: base(dialogVM, onValueChanged)
		{
			m_oiContProp = prop;
		}

		public override StdItemViewModel Value
		{
			get
			{
				// When the selected objects hold different contents, null is returned so the list
				// shows no item.
				if (m_oiContProp != null && !m_oiContProp.IsValuesDifferent)
				{
					var dicObj = m_oiContProp.GetValue() as Dictionary<int, McParametricObject>;
					// Key 0 holds the first part, and only that part is shown in the list.
					if (dicObj != null && dicObj.ContainsKey(0) && m_dialogVM != null)
						return m_dialogVM.AddTempParamObjectToHistoryList(dicObj[0]);
				}
				return null;
			}

			set
			{
				if (m_oiContProp != null && m_dialogVM != null)
				{
					// A null item or one without a parametric object leaves the dictionary empty,
					// so the content is cleared.
					Dictionary<int, McParametricObject> dicObj = new Dictionary<int, McParametricObject>();
					if (value != null)
					{
						var paramObj = value.ParametricObject;
						if (paramObj != null)
						{
							dicObj.Add(0, paramObj);
                            try
                            {
                                var objSectionType = m_dialogVM as KmObjectWithSectionType_EditDialogViewModel;
                                if (objSectionType != null)
                                {
                                    var prSecType = objSectionType.SectionTypeProperty;
                                    // Only when all objects share one section type and that type
                                    // is multi-object is the same profile also stored under key 1,
                                    // so both parts match and PartsCount becomes 2.
                                    if (prSecType != null && !prSecType.IsValuesDifferent && CompositeSection.IsMutiObjectSection(objSectionType.GetSectionTypeValue()))
                                        dicObj.Add(1, paramObj);
                                }
                            }
                            catch (Exception ex)
                            {
                                McContext.DebugOutputMessage(ex);
                            }
						}
					}

					// The history sync and the callback run only if the property accepted the new
					// dictionary.
					if (m_oiContProp.TryToSetValue(dicObj))
					{
                        if (!m_oiContProp.IsValuesDifferent)
                        {
                            var stdItemViewModel = value;
                            if (stdItemViewModel != null && stdItemViewModel.WasAddedFromHistory)
                            {
                                var dlgObject = m_dialogVM as KmObjectWithSectionType_EditDialogViewModel;
                                if (dlgObject != null)
                                {
                                    // The section type is switched only when it differs; the item
                                    // is then reselected in the filtered list, because switching
                                    // the type refilters that list.
                                    if (dlgObject.GetSelectedSectiontype() != stdItemViewModel.SectionType)
                                    {
                                        dlgObject.SetSectionType(stdItemViewModel.SectionType, false);
                                        dlgObject.SelectInFilteredStdParts(false, stdItemViewModel.ElementID, stdItemViewModel.PrmCodes, false);
                                    }
                                }

                                // The material stored with the history entry is applied after the
                                // content.
                                m_dialogVM.MaterialProperty.Value = stdItemViewModel.Material;
                            }
                        }

                        // The callback receives the picked item itself; the plate variant passes
                        // the value read back from the property instead.
                        if (m_OnValueChanged != null)
							m_OnValueChanged(value);
					}
				}

				// Notifications are raised even when nothing was set, so the bindings snap back to
				// the stored value.
				NotifyPropertyChanged(() => Value);
				NotifyPropertyChanged(() => IsValuesDifferent);
			}
		}

		public override bool IsValuesDifferent
		{
			get
			{
				return m_oiContProp == null ? false : m_oiContProp.IsValuesDifferent;
			}
		}

		public override bool IsEmpty
		{
			get
			{
				return m_oiContProp == null ? true : m_oiContProp.IsEmpty;
			}
		}

		public override int PartsCount
		{
			get
			{
				if (m_oiContProp != null)
				{
					var dicObj = m_oiContProp.GetValue() as Dictionary<int, McParametricObject>;
					if (dicObj != null)
						return dicObj.Count();
				}

				// With no dictionary available, this falls back to the base -1.
				return base.PartsCount;
			}
		}
	}

	public class Multi_IMcDynamicProperties_Plates_ContentProperty_ViewModel : Multi_IMcDynamicProperties_Objects_ContentProperty_ViewModel
	{
		private Multi_IMcDynamocProperties_Plates_ContentProperty m_platesContProp;
		public Multi_IMcDynamicProperties_Plates_ContentProperty_ViewModel
			(StdPartsContentEdit_ViewModel dialogVM, Multi_IMcDynamocProperties_Plates_ContentProperty prop, OnValueChanged onValueChanged)
			: base(dialogVM, onValueChanged)
		{
			m_platesContProp = prop;
		}

		public override StdItemViewModel Value
		{
			get
			{
				if (m_platesContProp != null && !m_platesContProp.IsValuesDifferent)
				{
					var dicObj = m_platesContProp.GetValue() as Dictionary<int, McParametricObject>;
					if (dicObj != null && dicObj.ContainsKey(0) && m_dialogVM != null)
						return m_dialogVM.AddTempParamObjectToHistoryList(dicObj[0]);
				}
				return null;
			}

			set
			{
				SetContent(value, true);
			}
		}

		public void SetContent(StdItemViewModel value, bool bSetTypeDim)
		{
			if (m_platesContProp != null && m_dialogVM != null)
			{
				//поиск перед применением более длинным, т.к. нужно сохранять 
				//и существующие плиты типоразмера, для которых в WPF ViewModel нет информации 
				string sDimension = string.Empty;
				string sDesignation = string.Empty;
				if (value != null)
				{
					// The plate's dimension text comes from the parametric cache of plate elements
					// looked up by ElementID; an unknown ID leaves it empty.
					var allPlates = KmMain.ParametricCache.GetElements4Section(KmPlateInstance.TechFilterIndex, false);
					if (allPlates != null && allPlates.ContainsKey(value.ElementID))
						sDimension = allPlates[value.ElementID].Description;

					sDesignation = value.Designation;
				}

				// The dimension, the designation and the bSetTypeDim flag are passed to the
				// property together; the material and callback steps run only on success.
				if (m_platesContProp.TryToSetValue(sDimension, sDesignation, bSetTypeDim))
				{
                    if (!m_platesContProp.IsValuesDifferent)
                    {
                        var stdItemViewModel = value;
                        if (stdItemViewModel != null && stdItemViewModel.WasAddedFromHistory)
                        {
                            // Only an item picked from history carries a material to copy into the
                            // dialog.
                            m_dialogVM.MaterialProperty.Value = stdItemViewModel.Material;
                        }
                    }

                    // The callback gets Value read back from the property, so it reflects the
                    // content actually stored.
                    if (m_OnValueChanged != null)
						m_OnValueChanged(Value);
				}
			}

			NotifyPropertyChanged(() => Value);
			NotifyPropertyChanged(() => IsValuesDifferent);
		}

		public override bool IsValuesDifferent
		{
			get
			{
				return m_platesContProp == null ? false : m_platesContProp.IsValuesDifferent;
			}
		}

		public override bool IsEmpty
		{
			get
			{
				return m_platesContProp == null ? true : m_platesContProp.IsEmpty;
			}
		}

		public override int PartsCount
		{
			get
			{
				if (m_platesContProp != null)
				{
					var dicObj = m_platesContProp.GetValue() as Dictionary<int, McParametricObject>;
					if (dicObj != null)
						return dicObj.Count();
				}

				return base.PartsCount;
			}
		}
	}
}
