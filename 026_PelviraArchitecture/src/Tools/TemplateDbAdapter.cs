/*
 * Turns a stored template, identified by style category and template ID, into a database entity.
 * GetDbEntity calls GetPtObjectFromTemplate, which looks the template up through GetTemplate
 * without a dialog. It then maps the template's data type to one of five object kinds and binds
 * the template ID to the new object. GetTemplate can also be called on its own, optionally through
 * a browse dialog where the user picks the template.
 */
using Pelvira.DatabaseServices;
using System;
using System.Linq;

namespace Pelvira.Architecture.Tools
{
	internal class TemplateDbAdapter : IDbEntityProvider
	{
		private readonly StyleCategory _category;
		private readonly long _templateId;

		public TemplateDbAdapter(StyleCategory category, long templateId)
		{
			_category = category;
			_templateId = templateId;
		}

		public McDbEntity GetDbEntity()
		{
			McPtObject ptObject = GetPtObjectFromTemplate(_category, _templateId);

			return ptObject == null ? null : ptObject.DbEntity;
		}

		internal static DataServices.Element GetTemplate(StyleCategory category, bool showDialog)
		{
			return GetTemplate(category, showDialog, 0);
		}

		internal static DataServices.Element GetTemplate(StyleCategory category, bool showDialog, long templateId)
		{
			int dbDataType = StyleCategoryTools.GetDbDataType(category);
			DataServices.Element template = null;
			// When the category maps to data type 0, no query is made and null is returned.
			if (dbDataType != 0)
			{
				DataServices.ElementFilter elementFilter = new DataServices.ElementFilter();
				elementFilter.DataType = dbDataType;
				// An ID of 0 leaves the filter unrestricted by ID, so the first element of that
				// data type is taken, or the user's pick in the dialog.
				if (templateId != 0)
				{
					elementFilter.ID = templateId;
				}
				DataServices.Connection connection = new DataServices.Connection();
				try
				{
					template = showDialog ? connection.ShowElementBrowseDialog(elementFilter).FirstOrDefault() : connection.GetElements(elementFilter).FirstOrDefault();
				}
				catch (Exception)
				{
					// Any exception from the query or the dialog ends up here and is reported as
					// no template.
					template = null;
				}
			}
			return template;
		}

		private static McPtObject GetPtObjectFromTemplate(StyleCategory category, long templateId)
		{
			// Template ID 0 stands for no template, so GetTemplate never runs unfiltered by ID on
			// this path.
			if (templateId == 0)
			{
				return null;
			}
			var template = GetTemplate(category, false, templateId);
			return GetPtObjectFromTemplate(template);
		}

		private static McPtObject GetPtObjectFromTemplate(DataServices.Element template)
		{
			if (template == null)
			{
				return null;
			}
			McPtObject ptObject;

			// Only windows, doors, wall modifiers, columns and walls get an object; every other
			// data type leads to null.
			int dataType = template.DataType;
			if (dataType == DataServices.DbDataTypes.ObjWindow)
			{
				ptObject = new McPTWindow();
			}
			else if (dataType == DataServices.DbDataTypes.ObjDoor)
			{
				ptObject = new McPTDoor();
			}
			else if (dataType == DataServices.DbDataTypes.ObjWallModifier)
			{
				ptObject = new McPTWallModifier();
			}
			else if (dataType == DataServices.DbDataTypes.ObjColumn)
			{
				ptObject = new McPTColumn();
			}
			else if (dataType == DataServices.DbDataTypes.ObjWall)
			{
				ptObject = new McPTWall();
			}
			else
			{
				ptObject = null;
			}

			if (ptObject == null)
			{
				return null;
			}

			ptObject.SetTemplate(template.ID, true);

			return ptObject;
		}
	}
}
