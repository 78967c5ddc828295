/*
 * Wraps an IFC window type and builds new ones from an opening size, a partitioning and panel
 * descriptions. In IFC2x3 models the window type is a window style, and in IFC4 models a window
 * type. The public constructor checks the panel count against the partitioning and rebinds each
 * description to the new object. It then creates a rectangular profile representation and a body
 * of extruded boxes whose layout depends on the partitioning. GetPanelProperties returns the panel
 * property sets attached during that step. SetGlazingProperties writes the glass count and
 * thicknesses into named properties.
 */
using LorreVan.Internal;
using LorreVan.Units;
using System;
using System.Collections.Generic;
using System.Linq;

using Xbim.Common;
using ifc4 = Xbim.Ifc4;

namespace LorreVan.Architecture
{
    /// <summary>
    /// Тип окна.
    /// </summary>
    public class WindowType : ProductType
    {
		internal WindowType(Model model, ifc4.Interfaces.IIfcWindowStyle ifc) : base(model, ifc)
		{
		}

		internal WindowType(Model model, ifc4.Interfaces.IIfcWindowType ifc) : base(model, ifc)
		{
		}

		/// <summary>
		/// Создает экземпляр класса ProductType, представляющего Тип окна.
		/// </summary>
		/// <param name="model">LorreVan модель, в которой будет создано Окно.</param>
		/// <param name="name">Имя типа.</param>
		/// <param name="width">Ширина проема</param>
		/// <param name="height">Высота проема</param>
		/// <param name="partitioningType">Тип расположения оконной панели.</param>
		/// <param name="panelsDescription">Описания оконных панелей.</param>
		public WindowType(Model model, string name,
						double width, double height,
						IEnumerable<WindowPanelProperties> panelsDescription,
						ifc4.Interfaces.IfcWindowTypePartitioningEnum partitioningType = ifc4.Interfaces.IfcWindowTypePartitioningEnum.SINGLE_PANEL
					   )
			: base(model)
		{
			try
			{
				// Если panelsDescription == null, то вызываем конструктор для создания окна без оконных панелей:
				if (panelsDescription == null)
				{
					// A null list is treated as empty, which passes the count check only for
					// NOTDEFINED, USERDEFINED or unlisted partitionings.
					panelsDescription = new List<WindowPanelProperties>();
				}

				// Проверка:
				bool check = true;
				int panelsCount = panelsDescription.Count();
				// SINGLE_PANEL needs one description, both double layouts need two, and every
				// triple layout needs three; NOTDEFINED, USERDEFINED and any other value accept
				// any count, including none.
				switch (partitioningType)
				{
					case ifc4.Interfaces.IfcWindowTypePartitioningEnum.SINGLE_PANEL:
						check = (panelsCount == 1);
						break;
					case ifc4.Interfaces.IfcWindowTypePartitioningEnum.DOUBLE_PANEL_HORIZONTAL:
					case ifc4.Interfaces.IfcWindowTypePartitioningEnum.DOUBLE_PANEL_VERTICAL:
						check = (panelsCount == 2);
						break;
					case ifc4.Interfaces.IfcWindowTypePartitioningEnum.TRIPLE_PANEL_BOTTOM:
					case ifc4.Interfaces.IfcWindowTypePartitioningEnum.TRIPLE_PANEL_HORIZONTAL:
					case ifc4.Interfaces.IfcWindowTypePartitioningEnum.TRIPLE_PANEL_LEFT:
					case ifc4.Interfaces.IfcWindowTypePartitioningEnum.TRIPLE_PANEL_RIGHT:
					case ifc4.Interfaces.IfcWindowTypePartitioningEnum.TRIPLE_PANEL_TOP:
					case ifc4.Interfaces.IfcWindowTypePartitioningEnum.TRIPLE_PANEL_VERTICAL:
						check = (panelsCount == 3);
						break;
					case ifc4.Interfaces.IfcWindowTypePartitioningEnum.NOTDEFINED:
					case ifc4.Interfaces.IfcWindowTypePartitioningEnum.USERDEFINED:
					default:
						break;
				}

				if (!check)
				{
					ArgumentException ex = new ArgumentException("Number of panels doesn't match window operation type.", "partitioningType");
					// Callers see a FormatException whose inner ArgumentException names the
					// partitioningType parameter; the catch below cancels the change before it
					// propagates.
					throw new FormatException("", ex);
				}


				// Копируем коллекцию указанных в параметрах описаний оконных панелей, поскольку они были созданы как
				// ёще не привязанные ни к одному объекту.
				List<WindowPanelProperties> tmpPanelsDescription = new List<WindowPanelProperties>();
				foreach (var item in panelsDescription)
				{
					// The copies are owned by this type and take only Position, Depth and
					// OperationType from the caller's descriptions.
					tmpPanelsDescription.Add(new WindowPanelProperties(this, null, item.Position, item.Depth, null, item.OperationType));
				}
				panelsDescription = tmpPanelsDescription;


				// Устанавливаем общие параметры.
				this.Partitioning = partitioningType;


				// Внешняя граница рамы:
				List<ifc4.Interfaces.IIfcRepresentation> ifcRepresentations = new List<ifc4.Interfaces.IIfcRepresentation>();
				ifc4.Interfaces.IIfcProfileDef ifcRectangleProfileDef = IfcCreator.RectangleProfileDef(model, width, height);
				ifcRepresentations.Add(IfcCreator.CreateProfileRepresentation(model, Profile.GetContour(ifcRectangleProfileDef)));

				// 3. BODY:
				List<ifc4.Interfaces.IIfcRepresentationItem> ifcRepresentationItems = new List<ifc4.Interfaces.IIfcRepresentationItem>();

				// 3.1. Проём под стены:
				{
					double depth;

					// Если тип расположения панели - одна панелька в окне
					if (partitioningType == ifc4.Interfaces.IfcWindowTypePartitioningEnum.SINGLE_PANEL)
					{
						// SINGLE_PANEL draws one box across the full opening width, centred at
						// width/2, from the only description. Its depth defaults to 50, and its
						// property set is attached to the type.
						var prop = panelsDescription.First<WindowPanelProperties>();
						depth = prop.Depth ?? 50;

						{
							double panelWidth = width;
							double? distanceToPanelFromLeft = width / 2.0;

							var panelIfcRepresentationItem = IfcCreator.ExtrudedAreaSolidRect(model, height, panelWidth, depth, distanceToPanelFromLeft.Value, depth / 2.0);
							ifcRepresentationItems.Add(panelIfcRepresentationItem);
							Native.HasPropertySets.Add(prop.Native);
						}
					}

					// Если тип распоожения панели - две панельки одинакового размера расположенные горизонтально 
					else if (partitioningType == ifc4.Interfaces.IfcWindowTypePartitioningEnum.DOUBLE_PANEL_VERTICAL)
					{
						// Для каждой панели
						foreach (var propIterator in panelsDescription)
						{
							var propIteratorPosition = propIterator.Position;

							// DOUBLE_PANEL_VERTICAL halves the width: for width 1200 each box is
							// 600 wide, with a LEFT panel centred at 300 and a RIGHT panel at 900.
							// Descriptions with any other position get no box and no attached
							// property set.
							switch (propIteratorPosition)
							{
								case ifc4.Interfaces.IfcWindowPanelPositionEnum.LEFT:
									{
										// Default
										depth = propIterator.Depth ?? 50;

										double panelWidth = width / 2.0;
										double? distanceToPanelFromLeft = (width / 2.0) / 2.0;

										ifc4.Interfaces.IIfcRepresentationItem panelIfcRepresentationItem = IfcCreator.ExtrudedAreaSolidRect(model, height, panelWidth, depth, distanceToPanelFromLeft.Value, depth / 2.0);
										ifcRepresentationItems.Add(panelIfcRepresentationItem);
										Native.HasPropertySets.Add(propIterator.Native);
									}
									break;
								case ifc4.Interfaces.IfcWindowPanelPositionEnum.RIGHT:
									{
										// Default
										depth = propIterator.Depth ?? 50;

										double panelWidth = width / 2.0;
										double? distanceToPanelFromLeft = width * (3.0 / 4.0);

										ifc4.Interfaces.IIfcRepresentationItem panelIfcRepresentationItem = IfcCreator.ExtrudedAreaSolidRect(model, height, panelWidth, depth, distanceToPanelFromLeft.Value, depth / 2.0);
										ifcRepresentationItems.Add(panelIfcRepresentationItem);
										Native.HasPropertySets.Add(propIterator.Native);
									}
									break;
							}
						}
					}
					else
					{
						// Every other partitioning, including DOUBLE_PANEL_HORIZONTAL and all
						// triple layouts, gets one full-size box 0.1 metre deep, converted into
						// the project's default length unit. These layouts attach no panel
						// property sets.
						UnitOfMeasure uomMeters = new UnitOfMeasure(model, UnitName.Meters, UnitPrefix.None);

						depth = UnitConverter.ConvertValue(0.1, uomMeters, Project.DefaultUnits.DefaultLengthUnit);

						ifc4.Interfaces.IIfcRepresentationItem panelIfcRepresentationItem = IfcCreator.ExtrudedAreaSolidRect(model, height, width, depth, width / 2.0, depth / 2.0);
						ifcRepresentationItems.Add(panelIfcRepresentationItem);
					}
				}


				if (ifcRepresentations.Count > 0)
				{
					ifcRepresentations.Add(IfcCreator.CreateBodyRepresentation(model, ifcRepresentationItems));
				}

				InitCommonRepresentations(ifcRepresentations);

				if (name != null)
					Name = name;
			}
			catch (Exception)
			{
				// Any failure cancels the object change and rethrows; FinishObjectChange in the
				// finally block runs in both cases.
				CancelObjectChange();
				throw;
			}
			finally
			{
				FinishObjectChange();
			}
		}

		/// <summary>
		/// Native is the wrapped entity seen as a type product and is used to attach panel property
		/// sets. Native2x3 and Native4 are non-null only when the wrapped entity is a window style
		/// or a window type, respectively.
		/// </summary>
		internal ifc4.Interfaces.IIfcTypeProduct Native { get { return _NativeIfcObject as ifc4.Interfaces.IIfcTypeProduct; } }
		ifc4.Interfaces.IIfcWindowStyle Native2x3 { get { return _NativeIfcObject as ifc4.Interfaces.IIfcWindowStyle; } }
		ifc4.Interfaces.IIfcWindowType Native4 { get { return _NativeIfcObject as ifc4.Interfaces.IIfcWindowType; } }

		ifc4.Interfaces.IfcWindowTypePartitioningEnum Partitioning
		{
			get
			{
				if (Native2x3 != null)
				{
					// For 2x3 the partitioning is kept in the style's operation type and is cast
					// by numeric value in both directions. If the wrapped entity is neither kind,
					// both accessors throw NotImplementedException.
					return (ifc4.Interfaces.IfcWindowTypePartitioningEnum) Native2x3.OperationType;
				}
				if (Native4 != null)
				{
					return Native4.PartitioningType;
				}
				throw new NotImplementedException();
			}
			set
			{
				if (Native2x3 != null)
				{
					Native2x3.OperationType = (ifc4.Interfaces.IfcWindowStyleOperationEnum) value;
					return;
				}

				if (Native4 != null)
				{
					Native4.PartitioningType = value;
					return;
				}

				throw new NotImplementedException();
			}
		}

		/// <summary>
		/// IFC2x3 models get a window style with construction type NOTDEFINED,
		/// ParameterTakesPrecedence true and Sizeable false; other schema versions get an IFC4
		/// window type with predefined type WINDOW.
		/// </summary>
		protected override IPersistEntity CreateIfcEntity(ifc4.Interfaces.Create factory)
		{
			// Schema 2x3:
			if (Model.XBimModel.SchemaVersion == Xbim.Common.Step21.XbimSchemaVersion.Ifc2X3)
			{
				return factory.WindowStyle(ifc =>
				{
					ifc.ConstructionType = ifc4.Interfaces.IfcWindowStyleConstructionEnum.NOTDEFINED;
					ifc.ParameterTakesPrecedence = true;
					ifc.Sizeable = false;
				});
			}
			// Schema 4:
			return Model.XBimModel.Instances.New<ifc4.SharedBldgElements.IfcWindowType>(ifc =>
			{
				ifc.PredefinedType = ifc4.Interfaces.IfcWindowTypeEnum.WINDOW;
			});
		}

		/// <summary>
		/// Устанавливает общие свойства стекол.
		/// </summary>
		/// <param name="glassThickness">Толщина стёкол. Для одинарного остекления - значение одномерного массива остаётся равным единице. Если для индекса элемента значение неопределенно - оставляем пустым (но всё равно вписываем элемент в конец массива!). Количество определенных значений должно соответстовать количеству заполнений.</param>
		public void SetGlazingProperties(double?[] glassThickness)
		{
			// Accepts one to three entries and throws ArgumentException otherwise. For {4, null},
			// GlassCount becomes 2, GlassThickness1 gets 4 and GlassThickness2 gets null, while
			// GlassThickness3 is left unchanged because the loop stops at the array length.
			if (glassThickness.Count() < 1 || glassThickness.Count() > 3)
			{
				throw new ArgumentException("Количество стекол должно быть от 1 до 3");
			}

			// Количество стекол:
			if (glassThickness.Count() > 0)
			{
				Properties["GlassCount"].SetValue(glassThickness.Count());
			}

			// Толщины заполнений:
			for (int indexer = 1; indexer <= 3; indexer++)
			{
				if (indexer > glassThickness.Count())
				{
					break;
				}

				Properties["GlassThickness" + indexer.ToString()].SetValue(glassThickness[indexer - 1]);
			}
		}

		/// <summary>
		/// Возвращает список представлений об оконных панелях.
		/// </summary>
		public IEnumerable<WindowPanelProperties> GetPanelProperties()
		{
			List<WindowPanelProperties> result = new List<WindowPanelProperties>();

			// Builds a new wrapper list on each call from the window panel property sets attached
			// to the type; other kinds of property set are skipped.
			foreach (ifc4.Interfaces.IIfcWindowPanelProperties panelProp in Native.HasPropertySets.OfType<ifc4.Interfaces.IIfcWindowPanelProperties>())
			{
				result.Add(new WindowPanelProperties(this, panelProp));
			}

			return result;
		}
	}
}
