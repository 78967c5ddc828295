/*
 * Holds a tracing template's id, name and checked flag; the default constructor gives 0, an empty
 * name and unchecked.
 */
namespace CalvoNia
{
	public class McTracingTemplateData
	{
		public long			uidTemplate;
		public string		sTemplateName;
		public bool			bChecked;

		public McTracingTemplateData()
			: this(0L, string.Empty, false)
		{
		}
		public McTracingTemplateData(long uid, string name, bool checkState)
		{
			uidTemplate		= uid;
			sTemplateName	= name;
			bChecked		= checkState;
		}
	};
}
