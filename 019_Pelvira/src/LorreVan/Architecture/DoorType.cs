/*
 * Wraps an IFC door type and builds new ones from an opening size and a list of panel
 * descriptions. In IFC2x3 models the door type is stored as a door style, and in IFC4 models as a
 * door type. The public constructor checks the panel list against the operation type and rebinds
 * each panel description to the new object. It then builds a rectangular profile representation
 * and, unless the operation type is NOTDEFINED, a body made of one extruded box per panel.
 * GetPanelProperties reads back the panel property sets attached during that step. OperationType
 * hides the schema difference by converting between the style and type enumerations.
 */
using LorreVan.Internal;
using System;
using System.Collections.Generic;

using Xbim.Common;
using ifc4 = Xbim.Ifc4;
using System.Linq;

namespace LorreVan.Architecture
{
    public class DoorType : ProductType
    {
		internal DoorType(Model model, ifc4.Interfaces.IIfcDoorStyle ifc) : base(model, ifc)
		{
		}

		internal DoorType(Model model, ifc4.Interfaces.IIfcDoorType ifc) : base(model, ifc)
		{
		}

		/// <summary>
		/// Создает экземпляр класса ProductType, представляющего Тип двери.
		/// </summary>
		/// <param name="model">LorreVan модель, в которой будет создана Дверь.</param>
		/// <param name="name">Имя типа.</param>
		/// <param name="width">Ширина проема</param>
		/// <param name="height">Высота проема</param>
		/// <param name="panelDescriptions">Список описаний дверных панелей.
		/// ВНИМАНИЕ! Если список пуст, необходимо, чтобы operationType == IfcDoorStyleOperationEnum.NOTDEFINED.
		/// В противном случае будет сгенерировано исключение.
		/// </param>
		/// <param name="operationType">Тип операции запорного устройства.</param>
		public DoorType(Model model, string name,
						double width, double height,
						IEnumerable<DoorPanelProperties> panelDescriptions,
						ifc4.Interfaces.IfcDoorTypeOperationEnum operationType = ifc4.Interfaces.IfcDoorTypeOperationEnum.SINGLE_SWING_LEFT
					   )
			: base(model)
		{
			try
			{
				// Проверка:
				if (panelDescriptions != null && panelDescriptions.Count() == 0 || panelDescriptions == null)
				{
					// A null or empty panel list is accepted only with NOTDEFINED; any other
					// operation type throws here, and the catch below cancels the object change.
					if (operationType != ifc4.Interfaces.IfcDoorTypeOperationEnum.NOTDEFINED)
					{
						throw new ArgumentException("Список описаний дверных панелей может быть пуст только если operationType == IfcDoorStyleOperationEnum.NOTDEFINED. В таком случае считается, что в двери нет дверных панелей.");
					}
				}

				{
					// Если panelsDescription == null, то вызываем конструктор для создания двери без дверных панелей:
					List<DoorPanelProperties> panelDescriptionsNew = new List<DoorPanelProperties>();
					if (panelDescriptions != null)
					{
						foreach (var item in panelDescriptions)
						{
							// Each description is recreated with this type as its owner, keeping
							// Position, Depth, Width and OperationType, so the property sets
							// attached below come from these copies rather than from the caller's
							// objects.
							panelDescriptionsNew.Add(new DoorPanelProperties(this, null, item.Position, item.Depth, item.Width, item.OperationType));
						}
					}
					panelDescriptions = panelDescriptionsNew;
				}

				OperationType = operationType;


				// Внешняя граница рамы:
				List<ifc4.Interfaces.IIfcRepresentation> ifcRepresentations = new List<ifc4.Interfaces.IIfcRepresentation>();
				ifc4.Interfaces.IIfcProfileDef ifcRectangleProfileDef = IfcCreator.RectangleProfileDef(model, width, height);
				ifcRepresentations.Add(IfcCreator.CreateProfileRepresentation(model, Profile.GetContour(ifcRectangleProfileDef)));

				// 3. Body.
				List<ifc4.Interfaces.IIfcRepresentationItem> ifcRepresentationItems = new List<ifc4.Interfaces.IIfcRepresentationItem>();
				// With NOTDEFINED no body representation is created, so any panels passed in are
				// copied but neither drawn nor attached.
				if (operationType != ifc4.Interfaces.IfcDoorTypeOperationEnum.NOTDEFINED)
				{
					foreach (var panelDescription in panelDescriptions)
					{
						double panelWidth = panelDescription.Width;
						// Depth falls back to 50 when the description leaves it unset.
						double panelDepth = panelDescription.Depth ?? 50;

						double? distanceToPanelFromLeft = null;
						// Panel width is a fraction of the opening. For width 900 and panel width
						// 0.5 the box is 450 wide; a LEFT or NOTDEFINED panel is centred at
						// 900*0.5/2 = 225 from the left edge, and a RIGHT panel at 900*(1-0.25) =
						// 675.
						switch (panelDescription.Position)
						{
							case ifc4.Interfaces.IfcDoorPanelPositionEnum.LEFT:
							case ifc4.Interfaces.IfcDoorPanelPositionEnum.NOTDEFINED:
								distanceToPanelFromLeft = (width * panelWidth) / 2.0;
								break;
							case ifc4.Interfaces.IfcDoorPanelPositionEnum.RIGHT:
								distanceToPanelFromLeft = width * (1.0 - (panelWidth / 2.0));
								break;
						}

						// Positions other than LEFT, RIGHT and NOTDEFINED leave the distance null,
						// so that panel gets neither geometry nor an attached property set.
						if (distanceToPanelFromLeft != null)
						{
							ifc4.Interfaces.IIfcRepresentationItem panelIfcRepresentationItem = IfcCreator.ExtrudedAreaSolidRect(model, height, panelWidth * width, panelDepth, distanceToPanelFromLeft.Value, panelDepth / 2.0);
							ifcRepresentationItems.Add(panelIfcRepresentationItem);

							// Attaching the panel's property set to the type is what lets
							// GetPanelProperties find it later.
							Native.HasPropertySets.Add(panelDescription.Native);
						}
					}


					ifcRepresentations.Add(IfcCreator.CreateBodyRepresentation(model, ifcRepresentationItems));
				}

				InitCommonRepresentations(ifcRepresentations);

				if (name != null)
					Name = name;
			}
			catch (Exception)
			{
				// Any failure cancels the object change and rethrows; FinishObjectChange in the
				// finally block runs on success and failure alike.
				CancelObjectChange();
				throw;
			}
			finally
			{
				FinishObjectChange();
			}
		}

		internal ifc4.Interfaces.IIfcTypeProduct Native { get { return _NativeIfcObject as ifc4.Interfaces.IIfcTypeProduct; } }
		ifc4.Interfaces.IIfcDoorStyle Native2x3 { get { return _NativeIfcObject as ifc4.Interfaces.IIfcDoorStyle; } }
		ifc4.Interfaces.IIfcDoorType Native4 { get { return _NativeIfcObject as ifc4.Interfaces.IIfcDoorType; } }

		internal ifc4.Interfaces.IfcDoorTypeOperationEnum OperationType
		{
			get
			{
				// The wrapped entity is either a 2x3 door style or an IFC4 door type; if it is
				// neither, both accessors throw NotImplementedException.
				if (Native2x3 != null)
				{
					return Convert(Native2x3.OperationType);
				}
				if (Native4 != null)
				{
					return Native4.OperationType;
				}
				throw new NotImplementedException();
			}
			set
			{
				if (Native2x3 != null)
				{
					Native2x3.OperationType = Convert(value);
					return;
				}

				if (Native4 != null)
				{
					Native4.OperationType = value;
					return;
				}
				throw new NotImplementedException();
			}
		}
	
		/// <summary>
		/// IFC2x3 models get a door style with construction type NOTDEFINED,
		/// ParameterTakesPrecedence true and Sizeable false; every other schema version gets an
		/// IFC4 door type with predefined type DOOR.
		/// </summary>
		protected override IPersistEntity CreateIfcEntity(ifc4.Interfaces.Create factory)
		{
			// Schema 2x3:
			if (Model.XBimModel.SchemaVersion == Xbim.Common.Step21.XbimSchemaVersion.Ifc2X3)
			{
				return factory.DoorStyle(ifc =>
				{
					ifc.ConstructionType = ifc4.Interfaces.IfcDoorStyleConstructionEnum.NOTDEFINED;
					ifc.ParameterTakesPrecedence = true;
					ifc.Sizeable = false;
				});
			}
			// Schema 4:
			return Model.XBimModel.Instances.New<ifc4.SharedBldgElements.IfcDoorType>(ifc =>
			{
				ifc.PredefinedType = ifc4.Interfaces.IfcDoorTypeEnum.DOOR;
			});
		}

		/// <summary>
		/// Возвращает список описаний дверных панелей.
		/// </summary>
		public IEnumerable<DoorPanelProperties> GetPanelProperties()
		{
			List<DoorPanelProperties> result = new List<DoorPanelProperties>();

			// Builds a new wrapper list on each call from the door panel property sets attached to
			// the type; other kinds of property set are skipped.
			foreach (ifc4.Interfaces.IIfcDoorPanelProperties panelProp in Native.HasPropertySets.OfType<ifc4.Interfaces.IIfcDoorPanelProperties>())
			{
				result.Add(new DoorPanelProperties(this, panelProp));
			}

			return result;
		}

		public ifc4.Interfaces.IIfcDoorLiningProperties GetDoorLiningProperties()
		{
			// Returns the first door lining property set attached to the type, or null when there
			// is none.
			return Native.HasPropertySets.OfType<ifc4.Interfaces.IIfcDoorLiningProperties>().FirstOrDefault();
		}

		/// <summary>
		/// USERDEFINED and NOTDEFINED map by name; every other member is cast by its underlying
		/// numeric value.
		/// </summary>
		static ifc4.Interfaces.IfcDoorTypeOperationEnum Convert(ifc4.Interfaces.IfcDoorStyleOperationEnum v)
		{
			switch (v)
			{
				case ifc4.Interfaces.IfcDoorStyleOperationEnum.USERDEFINED:
					return ifc4.Interfaces.IfcDoorTypeOperationEnum.USERDEFINED;
				case ifc4.Interfaces.IfcDoorStyleOperationEnum.NOTDEFINED:
					return ifc4.Interfaces.IfcDoorTypeOperationEnum.NOTDEFINED;
				default:
					return (ifc4.Interfaces.IfcDoorTypeOperationEnum)v;
			}
		}

		/// <summary>
		/// SWING_FIXED_LEFT and SWING_FIXED_RIGHT both become NOTDEFINED, so reading them back
		/// through a door style yields NOTDEFINED; members other than USERDEFINED and NOTDEFINED
		/// are cast by numeric value.
		/// </summary>
		static ifc4.Interfaces.IfcDoorStyleOperationEnum Convert(ifc4.Interfaces.IfcDoorTypeOperationEnum v)
		{
			switch (v)
			{
				case ifc4.Interfaces.IfcDoorTypeOperationEnum.USERDEFINED:
					return ifc4.Interfaces.IfcDoorStyleOperationEnum.USERDEFINED;
				case ifc4.Interfaces.IfcDoorTypeOperationEnum.SWING_FIXED_LEFT:
				case ifc4.Interfaces.IfcDoorTypeOperationEnum.SWING_FIXED_RIGHT:
					return ifc4.Interfaces.IfcDoorStyleOperationEnum.NOTDEFINED;
				case ifc4.Interfaces.IfcDoorTypeOperationEnum.NOTDEFINED:
					return ifc4.Interfaces.IfcDoorStyleOperationEnum.NOTDEFINED;
				default:
					return (ifc4.Interfaces.IfcDoorStyleOperationEnum)v;
			}
		}
	}
}
