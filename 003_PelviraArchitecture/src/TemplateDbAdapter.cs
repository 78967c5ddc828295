/*
 * Two sources of a database entity behind one IDbEntityProvider interface. One asks the user to
 * pick an object in the drawing. The other builds a new object from a library template chosen by
 * category and id. Template lookup maps the category to a database data type and queries elements
 * through a Connection, either with a browse dialog or directly. It then creates the object class
 * matching the element's data type and applies the template to it.
 */
using System;
using System.Linq;

using Pelvira.DataServices;
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture
{
	internal class DbEntityFromDrawingProvider : IDbEntityProvider
	{
		public McDbEntity GetDbEntity()
		{
			// Returns null when the user picks nothing or the picked id cannot be opened.
			var selId = McObjectManager.SelectObject(Properties.Resources.EntityFromDrawingProvider_UserPrompt);
			if (selId == McObjectId.Null)
				return null;

			var entity = selId.GetObject();
			if (entity == null)
				return null;

			return entity.Cast<McDbEntity>();
		}
	}

	internal class TemplateDbAdapter : IDbEntityProvider
	{
		readonly StoreyObjectCategory _storeyObjectCategory;
		readonly long _templateId;

		public TemplateDbAdapter(StoreyObjectCategory storeyObjectCategory, long templateId)
		{
			_storeyObjectCategory = storeyObjectCategory;
			_templateId = templateId;
		}

		public McDbEntity GetDbEntity()
		{
			// Null when the template id is 0 or no matching template can be turned into an object.
			McPtObject objectFromTemplate = GetPtObjectFromTemplate(_storeyObjectCategory, _templateId);
			if (objectFromTemplate == null)
			{
				return null;
			}

			return objectFromTemplate.DbEntity;
		}

		internal static Element GetTemplate(StoreyObjectCategory archTypeName, bool showDialog) { return GetTemplate(archTypeName, showDialog, 0); }
		internal static Element GetTemplate(StoreyObjectCategory archTypeName, bool showDialog, long templateId)
		{
			// Only the door, window and column categories map to a data type. Any other category
			// keeps 0 and returns null without touching the database. A templateId of 0 leaves the
			// filter without an id, so the first element of that type is taken.
			int dbType = 0;

			if (archTypeName == StoreyObjectCategory.Door)
				dbType = DbDataTypes.ObjDoor;
			else if (archTypeName == StoreyObjectCategory.Window)
				dbType = DbDataTypes.ObjWindow;
			else if (archTypeName == StoreyObjectCategory.Column)
				dbType = DbDataTypes.ObjColumn;

			Element template = null;
			if (dbType != 0)
			{
				ElementFilter filter = new ElementFilter() { DataType = dbType };
				if (templateId != 0) { filter.ID = templateId; }
				Connection connection = new Connection();
				// Any exception from the dialog or the query is caught, and the method returns
				// null.
				try
				{
					if (showDialog)
						template = connection.ShowElementBrowseDialog(filter).FirstOrDefault();
					else
						template = connection.GetElements(filter).FirstOrDefault();
				}
				catch (Exception)
				{
					template = null;
				}
			}

			return template;
		}
		static McPtObject GetPtObjectFromTemplate(StoreyObjectCategory archObjectType, long templateId)
		{
			//если шаблон был передан как null, следовательно был соданн объект по умолчанию
			if (templateId == 0)
				return null;

			Element templ = GetTemplate(archObjectType, false, templateId);
			return GetPtObjectFromTemplate(templ);
		}
		static McPtObject GetPtObjectFromTemplate(Element template)
		{
			if (template == null)
				return null;

			// The element's data type chooses the object class, and an unlisted type gives null.
			// Otherwise the new object gets the template's id through SetTemplate.
			McPtObject result;
			int dataType = template.DataType;
			if (dataType == DbDataTypes.ObjWindow)
				result = new McPTWindow();
			else if (dataType == DbDataTypes.ObjDoor)
				result = new McPTDoor();
			else if (dataType == DbDataTypes.ObjWallModifier)
				result = new McPTWallModifier();
			else if (dataType == DbDataTypes.ObjColumn)
				result = new McPTColumn();
			else if (dataType == DbDataTypes.ObjWall)
				result = new McPTWall();
			else
				result = null;

			if (result == null)
				return null;

			result.SetTemplate(template.ID, true);

			return result;
		}
	}
}
