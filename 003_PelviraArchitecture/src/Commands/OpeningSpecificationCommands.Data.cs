using Pelvira;
using Pelvira.DatabaseServices;
using System;

namespace Pelvira.Architecture.Commands
{
	/// <summary>
	/// Данные об одном проёме, используемые при построении спецификации.
	/// </summary>
	internal sealed class OpeningInfo
	{
		/// <summary>
		/// Загружает данные о проёме из объекта
		/// </summary>
		/// <param name="objectId">Идентификатор объекта</param>
		/// <returns>Данные об объекте или null, если объект не является подходящим объектом.</returns>
		public static OpeningInfo Create(McObjectId objectId)
		{
			if (objectId.IsNull)
			{
				return null;
			}
			
			McEntity entity = objectId.GetObjectOfType<McEntity>();

			if (entity == null)
			{
				return null;
			}
			
			bool isWindow = false;
			
			// isWindow is set by the first test; any class other than window or door is rejected.
			if (!(isWindow = (entity.ClassID == McPTWindow.TypeID))
				&& entity.ClassID != McPTDoor.TypeID)
			{
				return null;
			}
			
			// Проверяем, что объект подходит для обработки 
			
			try
			{
				McDbEntity dbEntity = entity.DbEntity;
				
				if (dbEntity == null)
				{
					return null;
				}
				
				OpeningInfo info = new OpeningInfo();
				
				info.OpeningGuid = dbEntity.Guid;
				
				// Util.ObjectToString turns each property into a string before Validate trims
				// them.
				info.OpeningPosition = Pelvira.Util.ObjectToString(dbEntity.ObjectProperties["sPosition"]);
				info.OpeningMark = Pelvira.Util.ObjectToString(dbEntity.ObjectProperties["sStandart"]);
				info.OpeningName = Pelvira.Util.ObjectToString(dbEntity.ObjectProperties["sDesignation"]);
				info.OpeningType = Pelvira.Util.ObjectToString(dbEntity.ObjectProperties["sFillType"]);
				
				info.FrontName = Pelvira.Util.ObjectToString(dbEntity.ObjectProperties["Facade"]);
				info.FloorName = Pelvira.Util.ObjectToString(dbEntity.ObjectProperties["Floor"]);
				
				info.OpeningDescription = Pelvira.Util.ObjectToString(dbEntity.ObjectProperties["sNote"]);
				// A missing "massa" property falls back to an empty string.
				info.OpeningMass = Pelvira.Util.ObjectToString(dbEntity.ObjectProperties.GetValueEx("massa", string.Empty));
				info.OpeningIsWindow = isWindow;
				
				// Validate calls Trim, so any property left null here throws and the object is
				// rejected by the catch.
				info.Validate();
				
				return info;
			}
			catch (Exception)
			{
				// Если не удается загрузить информацию об объекте, считаем его недопустимым
				return null;
			}
		}
		/// <summary>
		/// Идентификатор проёма
		/// </summary>
		public Guid OpeningGuid;
		/// <summary>
		/// Позиция
		/// </summary>
		public string OpeningPosition;
		/// <summary>
		/// Марка
		/// </summary>
		public string OpeningMark;
		/// <summary>
		/// Наименование
		/// </summary>
		public string OpeningName;
		/// <summary>
		/// Заполнение проёма
		/// </summary>
		public string OpeningType;
		/// <summary>
		/// Этаж, к которому относится проём
		/// </summary>
		public string FloorName;
		/// <summary>
		/// Фасад, к которому относится проём.
		/// </summary>
		public string FrontName;

		/// <summary>
		/// Empty front, floor and position become the "not defined" text, so grouping never sees an
		/// empty key.
		/// </summary>
		void Validate()
		{
			FrontName = FrontName.Trim();
			FloorName = FloorName.Trim();
			OpeningPosition = OpeningPosition.Trim();

			if (string.IsNullOrEmpty(FrontName))
			{
				FrontName = Controls.OpeningsSpecificationResources.NotDefined;
			}
			
			if (string.IsNullOrEmpty(FloorName))
			{
				FloorName = Controls.OpeningsSpecificationResources.NotDefined;
			}
			
			if (string.IsNullOrEmpty(OpeningPosition))
			{
				OpeningPosition = Controls.OpeningsSpecificationResources.NotDefined;
			}
		}

		/// <summary>
		/// Описание
		/// </summary>
		public string OpeningDescription;
		/// <summary>
		/// Масса
		/// </summary>
		public string OpeningMass;
		/// <summary>
		/// True, если это окно.
		/// </summary>
		public bool OpeningIsWindow;
	}
}
