/*
 * Describes one model element referenced by a viewpoint: its IFC Guid, originating system and
 * authoring tool id, plus colour, selection and visibility, all kept as strings with no parsing or
 * validation.
 */
using System;

namespace BcfElementClasses
{
/// <summary>
/// Пользовательский компонент точки зрения в файле bcfzip
/// </summary>
	[Serializable]
	public class CustomComponent
	{		
		/// <summary>
		/// No Equals override exists, so the component collections in CustomViewpoint compare
		/// instances by reference when their setters run SequenceEqual.
		/// </summary>
		private string m_originatingSystem;
		private string m_authoringToolId;
		private string m_color;
		private string m_ifcGuid;
		private string m_selected;
		private string m_visible;

		public string OriginatingSystem
		{
			get { return m_originatingSystem; }
			
			set
			{ 
				if (m_originatingSystem != value)
				{ m_originatingSystem = value; }
			}
		}

		public string AuthoringToolId
		{
			get { return m_authoringToolId; }
			
			set
			{ 
				if (m_authoringToolId != value)
				{ m_authoringToolId = value; }
			}
		}

		public string Color
		{
			get { return m_color; }
			
			set
			{ 
				if (m_color != value)
				{ m_color = value; }
			}
		}

		public string IfcGuid
		{
			get { return m_ifcGuid; }
			
			set
			{ 
				if (m_ifcGuid != value)
				{ m_ifcGuid = value; }
			}
		}

		public string Selected
		{
			get { return m_selected; }
			
			set
			{ 
				if (m_selected != value)
				{ m_selected = value; }
			}
		}

		public string Visible
		{
			get { return m_visible; }
			
			set
			{ 
				if (m_visible != value)
				{ m_visible = value; }
			}
		}
	}
}
